/*
 * Keeps a pool of available mission components, refills it every frame up to maxAvailableMissions,
 * and allows one accepted mission at a time. Missions are components added to
 * missionHandlerObject. Accepting one calls its Create and clears the pause. The active mission is
 * released once it reports hasFinished.
 */
using System.Collections.Generic;
using UnityEngine;

public enum MissionTypes {Delivery, Destruction}

public class MissionHandler : MonoBehaviour
{
    public List<Mission> availableMissions = new List<Mission>();
    public int maxAvailableMissions = 5;
    public GameObject missionHandlerObject;
    public GameObject player;

    private Mission activeMission;
    public MissionUI missionUi;
    public MissionInfoBar missionInfoBar;

    void Update()
    {
        // Releasing the finished mission lets AcceptMission take a new one.
        if (activeMission && activeMission.hasFinished)
            activeMission = null;
        if (availableMissions.Count < maxAvailableMissions)
            GenerateAvailableMissions(maxAvailableMissions - availableMissions.Count);
    }

    public void GenerateAvailableMissions(int n)
    {
        System.Random random = new System.Random();
        for (int i = 0; i < n; i++)
        {
            // Picks uniformly from the MissionTypes values by their count.
            int type = random.Next(System.Enum.GetNames(typeof(MissionTypes)).Length);
            // The id is the list count before adding. The XP reward is 200 times 0, 1 or 2, so 0,
            // 200 or 400.
            availableMissions.Add(CreateMission((MissionTypes)type, availableMissions.Count, 200 * random.Next(3)));
        }
        missionUi.UpdateUI();
    }

    public Mission CreateMission(MissionTypes missionType, int id, int xp )
    {
        switch (missionType)
        {
            case MissionTypes.Delivery:
                // Each mission is a separate component on the shared handler object.
                var missionDelivery = missionHandlerObject.AddComponent<DeliveryMission>();
                missionDelivery.Id = id;
                missionDelivery.Xp = xp;
                missionDelivery.player = player;
                return missionDelivery;
            
            case MissionTypes.Destruction:
                var missionDest = missionHandlerObject.AddComponent<DestructionMission>();
                missionDest.Id = id;
                missionDest.Xp = xp;
                missionDest.player = player;
                missionDest.missionInfoBar = missionInfoBar;
                return missionDest;

            default:
                return null;
        }
    }

    public void AcceptMission(Mission mission)
    {
        // Does nothing while a mission is active.
        if (activeMission) return;
        activeMission = mission;
        availableMissions.Remove(mission);
        activeMission.IsActive = true;
        // Create spawns the mission's zones near the player's current position.
        activeMission.Create();
        missionUi.UpdateUI();
        missionUi.Hide();
        var playerScript = player.GetComponent<Player>();
        playerScript.paused = false;
    }

    /// <summary>
    /// Returns the first available mission with that id, or null if none matches.
    /// </summary>
    public Mission IdToMission(int id) {
        Mission mission = null;
        foreach (Mission m in availableMissions) {
            if (id == m.Id) {
                mission = m;
                break;
            }
        }
        return mission;
    }

    public int NumberOfAvailableMissions()
    {
        return availableMissions.Count;
    }

    public bool IsInMission()
    {
        // Converts through Unity's object bool, which is false for an unset or destroyed mission.
        return activeMission;
    }

    public Mission GetCurrentMission()
    {
        return activeMission;
    }
}
