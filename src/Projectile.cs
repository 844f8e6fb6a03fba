/*
 * Moves a fired shot and removes it after lifetime seconds or on its first collision. Start sets
 * the velocity once from forward * speed plus any velocity given to AddVelocity, so speed and
 * added velocity must be set before Start runs.
 */
using Photon.Pun;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float lifetime = 5.0f; // in seconds
    public float speed = 100;
    public int damage = 20;
    private Vector3 _addedVelocity;
    private Rigidbody _rb;

    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        _rb.velocity = transform.forward * speed + _addedVelocity;
    }

    void Update()
    {
        lifetime -= Time.deltaTime;
        if (lifetime <= 0)
        {
            Destroy(gameObject);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Accumulates; calls made after Start no longer change the motion.
    /// </summary>
    public void AddVelocity(Vector3 velocity)
    {
        _addedVelocity += velocity;
    }
}
