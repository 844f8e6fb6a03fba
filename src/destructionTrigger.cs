/*
 * Target of the destruction mission. Its HP starts at 1000 and drops when projectiles hit it. At
 * zero it removes the first child, swaps four building parts for Greenlight objects and ends the
 * mission. It destroys itself after the mission is finished and both renderers are off screen.
 */
using UnityEngine;

public class destructionTrigger : MonoBehaviour {

    public Mission mission;
    public int HP;
    private bool _finished;

    public MeshRenderer asteroidMeshRenderer;
    public MeshRenderer buildingMeshRenderer;

    public void Start() {
        HP = 1000;
    }

    public void OnCollisionEnter(Collision collision) {

        // Only Projectile-tagged objects with lifetime below 4.7 do damage, and only before
        // completion.
        if (!mission.hasFinished && !_finished && collision.gameObject.CompareTag("Projectile")) {
            if (collision.gameObject.GetComponent<Projectile>().lifetime < 4.7f) {
                HP -= collision.gameObject.GetComponent<Projectile>().damage;
            }
        }
        // Clamps HP to 0 for the info bar and sets _finished so End runs once.
        if (HP <= 0 && !_finished) {
            HP = 0;
            _finished = true;
            End();
        }

    }

    private void End() {
        //remove the grav trip
        var destructionZone = gameObject.transform.GetChild(0).gameObject;
        Destroy(destructionZone);

        //get buildings model gameobject
        var buildingParent = gameObject.transform.GetChild(3).gameObject;
        var buildingModel = buildingParent.transform.GetChild(0).gameObject;

        //hide buildings
        for (var childId = 0; childId < 4; childId++) {
            var targetObj = buildingModel.transform.GetChild(childId).gameObject;
            //instanciate greenlight prefab
            var glObj = Instantiate(Resources.Load("Greenlight"), targetObj.transform.position, targetObj.transform.rotation) as GameObject;
            
            //set it as child 
            glObj.transform.SetParent(buildingModel.transform);
            
            //Remove the building model
            Destroy(targetObj);
        }
        
        // Calls the mission's End, which sets hasFinished and grants the XP.
        mission.End();
    }

    private void Update()
    {
        //Suicide if lag has occured
        if (mission.hasFinished && !asteroidMeshRenderer.isVisible && !buildingMeshRenderer.isVisible) {
            Destroy(gameObject);
        }

    }
}
