/*
 * Marks a spawned asteroid and holds the generator that created it.
 */
using Photon.Pun;
using UnityEngine;

public class Asteroid : MonoBehaviour
{
    public AsteroidFieldGenerator asteroidFieldGenerator;
}
