/*
 * Spawns a networked asteroid field around the player and recycles asteroids that drift out of it.
 * Start places asteroidCount asteroids at random points inside a sphere sized by the trigger
 * collider's radius. OnTriggerExit catches asteroids leaving that collider and moves them back
 * inside, into a band near the outer edge in front of the player. The field stays full this way
 * without spawning new objects.
 */
using System;
using Photon.Pun;
using UnityEngine;
using Random = UnityEngine.Random;

public class AsteroidFieldGenerator : MonoBehaviourPunCallbacks {
    public GameObject player;
    public SphereCollider asteroidFieldCollider;
    public int asteroidCount = 256;

    private GameObject[] _asteroidArray;

    private float _radius;
    private float _noAsteroidRadius;

    private void Start() {
        _radius = asteroidFieldCollider.radius;
        // Inner limit of the band that recycled asteroids land in. For example, a radius of 2000
        // gives a band from 1500 to 2000 units from the player.
        _noAsteroidRadius = _radius - 500;

        _asteroidArray = new GameObject[asteroidCount];

        var fieldCenter = player.transform.position;

        for (var i = 0; i < asteroidCount; i++) {
                var pos = fieldCenter + Random.insideUnitSphere * _radius;
                // Instantiates the prefab by its Resources name through Photon, in interest group
                // 0.
                _asteroidArray[i] = PhotonNetwork.Instantiate(GetRandomAsteroidPrefabName(), pos, Quaternion.identity,0);
                // Back-links the asteroid so that OnTriggerExit can tell generated asteroids from
                // other colliders.
                _asteroidArray[i].GetComponent<Asteroid>().asteroidFieldGenerator = this;
        }
    }

    private void OnTriggerExit(Collider other) {
        //Smart teleport
        var asteroidScript = other.GetComponent<Asteroid>();
        // (bool)this is true for a live component, so this returns unless the object has an
        // Asteroid component whose generator is set.
        if (!asteroidScript || !(bool)asteroidScript.asteroidFieldGenerator == (bool)this) return;
        var fieldCenter = player.transform.position;
        var playerLookPos = fieldCenter + player.transform.forward * (_radius / 2);
        var newAsteroidPos = fieldCenter;

        // Rejection sampling. Candidates come from a ball of radius/2 centred radius/2 ahead of
        // the player, so they lie within radius of the player. The loop retries until a candidate
        // lands past _noAsteroidRadius, which puts it in the cap ahead of the player. It starts at
        // fieldCenter, distance 0, so it runs at least once whenever _noAsteroidRadius is
        // positive.
        while (Vector3.Distance(newAsteroidPos, fieldCenter) < _noAsteroidRadius || Vector3.Distance(newAsteroidPos, fieldCenter) > _radius) {
            newAsteroidPos = playerLookPos + Random.insideUnitSphere * (_radius / 2);
        }

        other.transform.position = newAsteroidPos;
    }

    private string GetRandomAsteroidPrefabName() {
        // The integer Range excludes its upper bound, so this yields 1, 2 or 3.
        var prefabNumber = Random.Range(1, 4);
        return "Asteroid " + prefabNumber;
    }
}
