/*
 * Start zone. When the player enters, it begins the mission, and it removes itself once the
 * mission has started and it is off screen.
 */
using Photon.Pun;
using UnityEngine;

public class startTriggerZone : MonoBehaviour
{
    public Mission mission;
    public MeshRenderer meshRenderer;

    private void OnTriggerEnter(Collider other)
    {
        // Works for the player
        try
        {
            // Matches the player through the collider's grandparent. Shallower hierarchies throw
            // NullReferenceException, which is swallowed.
            if ((other.gameObject.transform.parent.gameObject.transform.parent.gameObject).GetInstanceID() ==
                mission.player.GetInstanceID())
            {
                mission.Begin();
            }
        }
        catch (System.NullReferenceException) { }
    }

    private void Update()
    {
        //Suicide if lag has occured
        if (mission.hasStarted && !meshRenderer.isVisible){
            Destroy(gameObject);
        }

    }
}
