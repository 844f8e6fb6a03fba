/*
 * Destruction mission. A start zone is placed near the player, and entering it spawns a target
 * asteroid that must be shot down. Create places the start zone and a backdrop. Begin removes the
 * start zone, spawns the target, links its destructionTrigger back to this mission and shows the
 * info bar with that trigger. The trigger calls End once its HP reaches zero, and End grants Xp.
 */
using System;

using UnityEngine;

public class DestructionMission : Mission
{
    private GameObject _missionAst;
    private GameObject _startship;
    
    private MeshRenderer _startAsteroidMeshRenderer;
    public MissionInfoBar missionInfoBar;

    public DestructionMission()
    {
        IsActive = false;
        Name = "Destruction Mission";
    }

    public override void Create()
    {
        // Same 0 to 200 unit placement on x and z as the delivery mission, at the player's height.
        var missionStartPos = new Vector3(
            UnityEngine.Random.Range(player.transform.position.x,
                player.transform.position.x + 200),
            player.transform.position.y,
            UnityEngine.Random.Range(player.transform.position.z,
                player.transform.position.z + 200)
        );
        startZone = Instantiate(Resources.Load("StartZone"), missionStartPos, Quaternion.identity) as GameObject;

        var missionStartBgPos = new Vector3(
            missionStartPos.x+20,
            missionStartPos.y,
            missionStartPos.z
        );
        _startship = Instantiate(Resources.Load("MainMissionHandler"), missionStartBgPos, Quaternion.identity) as GameObject;

        startZone.GetComponent<startTriggerZone>().mission = this;
        // The renderer is found through a fixed child path in the MainMissionHandler prefab and is
        // used by Update to check visibility.
        _startAsteroidMeshRenderer = _startship.transform.GetChild(0).transform.GetChild(0).GetComponent<MeshRenderer>();
    }

    public override void Begin()
    {
        hasStarted = true;
        Destroy(startZone);

        // The target is 0 to 600 units from the player's position at Begin time, on x and z.
        var missionEndBgPos = new Vector3(UnityEngine.Random.Range(player.transform.position.x, player.transform.position.x + 600),
            player.transform.position.y, UnityEngine.Random.Range(player.transform.position.z, player.transform.position.z + 600));
        endZone = Instantiate(Resources.Load("MainAsteroid"), missionEndBgPos, Quaternion.identity) as GameObject;
        Debug.Log("mission destruction started");
        
        var dt = endZone.GetComponent<destructionTrigger>();
        dt.mission = this;
        
        // The info bar reads HP from this trigger to drive its bar. Activating the bar starts its
        // fade-in.
        missionInfoBar.destructionTriggerObj = dt;
        missionInfoBar.gameObject.SetActive(true);
    }

    public override void End()
    {
        // Ignores End before Begin. End leaves endZone in place, because destructionTrigger
        // removes itself once it is off screen.
        if (!hasStarted) return;
        hasFinished = true;
        IsActive = false;
        Debug.Log("mission finished");
        Result();
    }

    public override void Result()
    {
        player.GetComponent<Player>().Xp += Xp;
    }
        
    public void Update()
    {
        // Destroys the backdrop only after the mission has begun and the backdrop is no longer
        // rendered, so it never vanishes in view.
        if (_startship && hasStarted && !_startAsteroidMeshRenderer.isVisible)
        {
            Destroy(_startship);
        }
    }
}
