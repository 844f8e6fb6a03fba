/*
 * Gives the rigidbody a random spin whose angular speed is at most tumble.
 */
using System;
using UnityEngine;

public class RandomRotator : MonoBehaviour
{
	[SerializeField]
	private float tumble;

	private void Start()
	{
		GetComponent<Rigidbody>().angularVelocity = UnityEngine.Random.insideUnitSphere * tumble;
	}
}
