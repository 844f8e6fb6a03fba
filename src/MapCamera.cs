/*
 * Raises or lowers its own transform with the scroll wheel, only while the map camera is active.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
    public Camera mapCamera;

    // Update is called once per frame
    void Update()
    {
        if (!mapCamera.gameObject.activeInHierarchy)
            return;
        float dir = Input.GetAxis("Mouse ScrollWheel");
        // Each scroll unit moves 100 units on y. For example, a delta of 0.1 gives 10 units.
        if (dir != 0)
            transform.position += dir * new Vector3(0, 100f, 0);
    }
}
