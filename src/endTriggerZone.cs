/*
 * End zone. When the player enters, it ends the mission, and it removes itself once the mission is
 * finished and it is off screen.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class endTriggerZone : MonoBehaviour
{
    public Mission mission;
    public MeshRenderer meshRenderer;

    private void OnTriggerEnter(Collider other)
    {
        // Works for the player
        try
        {
            // Compares the collider's grandparent with the player. Colliders without two parent
            // levels throw NullReferenceException, which is caught and ignored.
            if ((other.gameObject.transform.parent.gameObject.transform.parent.gameObject).GetInstanceID() ==
                mission.player.GetInstanceID())
            {
                mission.End();
            }
        }
        catch (System.NullReferenceException) { }
    }

    private void Update()
    {
        //Suicide if lag has occured
        if (mission.hasFinished && !meshRenderer.isVisible){
            Destroy(gameObject);
        }

    }
}
