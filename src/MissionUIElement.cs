/*
 * One row in the mission list, showing a mission's name and XP and accepting it on click.
 */
using TMPro;

public class MissionUIElement : UnityEngine.MonoBehaviour
{
    public MissionHandler missionHandler;
    public Mission mission;

    public TextMeshProUGUI missionNameUi;
    public TextMeshProUGUI missionXpUi;

    void Start()
    {
        // mission is assigned by MissionUI right after instantiation and before this Start runs.
        missionNameUi.text = mission.Name;
        missionXpUi.text = mission.Xp.ToString();
    }

    public void TakeMission()
    {
        missionHandler.AcceptMission(mission);
    }
}
