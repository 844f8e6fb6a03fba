/*
 * Turret that locks onto the first tagged player within LockDistance, turns toward it and fires
 * projectiles at a fixed interval. Update picks or drops the target by distance. LateUpdate aims
 * and fires, so shooting always uses the target decided in the same frame.
 */
using Photon.Pun;
using UnityEngine;

public class AutomaticTurret : MonoBehaviourPunCallbacks
{
    public GameObject Spawn;
    public float ShootSpeed;
    public GameObject body;
    public GameObject projectilePrefab;

    private GameObject[] _players;
    private GameObject _target;
    private float _timer;
    public float LockDistance = 375f;

    private void Start() {
        _timer = 0;
        _players = new GameObject[] { };
    }

    private void Update() {
        // The first frames only wait until at least one Player-tagged object exists. After that,
        // targets are found by a fresh tag search.
        if (_players.Length == 0) { // Auto target
            _players = GameObject.FindGameObjectsWithTag("Player");
            return;
        }
        if (_target == null) {
            var objs = GameObject.FindGameObjectsWithTag("Player");
            foreach (var obj in objs) {
                // Takes the first player in search order within range, not the nearest one.
                if (Vector3.Distance(body.transform.position, obj.transform.position) < LockDistance) {
                    _target = obj;
                    Debug.Log(name +" has found a target");
                    break;

                }
            }
        }

        // Drops the lock as soon as the target moves beyond LockDistance, so a new search runs
        // next frame.
        if (_target != null && Vector3.Distance(body.transform.position,_target.transform.position) > LockDistance) {
            _target = null;
            Debug.Log(name + " has lost a target");
        }
    }

    private void LateUpdate() {
        if (_target != null) { transform.LookAt(_target.transform); }

        // The timer keeps counting while there is no target. A turret idle for longer than
        // ShootSpeed therefore fires on the first frame after it locks on.
        _timer += Time.deltaTime;
        if (_target != null && _timer > ShootSpeed)
        {
            // The projectile is loaded by name from Resources and aimed along the body's rotation.
            Instantiate (
                Resources.Load("Projectile"),
                Spawn.transform.position,
                body.transform.rotation);
                
            _timer = 0;
        }
    }
}
