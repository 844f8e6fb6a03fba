/*
 * Delivery mission that runs between a start zone and an end zone placed near the player. Create
 * spawns both zones with a backdrop beside each and links the zones to this mission. Entering the
 * start zone calls Begin, which attaches the package to the player. Entering the end zone calls
 * End, which only takes effect after Begin and then grants Xp. Update removes each backdrop once
 * its phase is over and it is off screen.
 */
using System;

using UnityEngine;
using Random = System.Random;

public class DeliveryMission : Mission
{
    private GameObject _deliveredObject;
    private GameObject _missionStart;
    private GameObject _missionEnd;
    
    private MeshRenderer _startAsteroidMeshRenderer;
    private MeshRenderer _endAsteroidMeshRenderer;

    public DeliveryMission()
    {
        IsActive = false;
        Name = "Delivery Mission";
    }

    public override void Create()
    {
        // Start point is 0 to 200 units from the player on both x and z, at the player's height.
        var missionStartPos = new Vector3(
            UnityEngine.Random.Range(player.transform.position.x,
                player.transform.position.x + 200),
            player.transform.position.y,
            UnityEngine.Random.Range(player.transform.position.z,
                player.transform.position.z + 200)
        );
        // The instantiated object is cast to GameObject. Create assumes it has a startTriggerZone
        // component.
        startZone = Instantiate(Resources.Load("StartZone"), missionStartPos, Quaternion.identity) as GameObject;
        // The backdrop sits 20 units along x from its zone.
        var missionStartBgPos = new Vector3(
            missionStartPos.x+20,
            missionStartPos.y,
            missionStartPos.z
        );
        _missionStart = Instantiate(Resources.Load("MainMissionHandler"), missionStartBgPos, Quaternion.identity) as GameObject;


        // End point is 400 to 1000 units away on each axis. The start is at most 200 units away,
        // so the two are always at least 200 apart on x and on z.
        var missionEndPos = new Vector3(
            UnityEngine.Random.Range(player.transform.position.x+400,
                player.transform.position.x + 1000),
            player.transform.position.y,
            UnityEngine.Random.Range(player.transform.position.z+400,
                player.transform.position.z + 1000)
        );
        endZone = Instantiate(Resources.Load("EndZone"), missionEndPos, Quaternion.identity) as GameObject;
        var missionEndBgPos = new Vector3(
            missionEndPos.x+20,
            missionEndPos.y,
            missionEndPos.z
        );
        _missionEnd = Instantiate(Resources.Load("MainMissionHandler"), missionEndBgPos, Quaternion.identity) as GameObject;

        startZone.GetComponent<startTriggerZone>().mission = this;
        endZone.GetComponent<endTriggerZone>().mission = this;

        // The renderer is read from a fixed child path, the first child's first child. This
        // depends on the MainMissionHandler prefab's hierarchy.
        _startAsteroidMeshRenderer = _missionStart.transform.GetChild(0).transform.GetChild(0).GetComponent<MeshRenderer>();
        _endAsteroidMeshRenderer = _missionEnd.transform.GetChild(0).transform.GetChild(0).GetComponent<MeshRenderer>();
    }

    public override void Begin()
    {
        hasStarted = true;
        Destroy(startZone);
        // Parented to the player's transform, so the package moves with the ship until End
        // destroys it.
        _deliveredObject = Instantiate(Resources.Load("DeliveryMissionObject"), player.transform) as GameObject;
        Debug.Log("mission started");
        NotificationManager.Create(Name, "The package has been installed on the ship!");
    }

    public override void End()
    {
        // Reaching the end zone before the start zone does nothing.
        if (!hasStarted) return;
        hasFinished = true;
        IsActive = false;
        Destroy(endZone);
        Destroy(_deliveredObject);
        Debug.Log("mission finished");
        NotificationManager.Create(Name, "The package has been delivered!");
        Result();
    }

    public override void Result()
    {
        player.GetComponent<Player>().Xp += Xp;
    }


    public void Update()
    {
        // _missionStart is null until Create runs. The short-circuit keeps the renderer from being
        // read before then, and the check stops repeat destruction afterwards.
        if (_missionStart && hasStarted && !_startAsteroidMeshRenderer.isVisible)
        {
            Destroy(_missionStart);
        }

        if (_missionEnd && hasFinished && !_endAsteroidMeshRenderer.isVisible)
        {
            Destroy(_missionEnd);
        }
    }
}
