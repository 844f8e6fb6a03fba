/*
 * Shows or hides the mission list and rebuilds one UI element per available mission. Rebuilding is
 * skipped while the list is hidden.
 */
using UnityEngine;

public class MissionUI : MonoBehaviour
{
    public MissionHandler missionHandler;
    public GameObject missionUiObject;
    public GameObject noMissionText;
    public GameObject grid;
    public bool isVisible = false;

    public void Toggle()
    {
        if (isVisible)
        {
            Hide();
            return;
        }
        isVisible = true;
        missionUiObject.SetActive(true);
        // Rebuilds on every show, so the list reflects missions generated while it was hidden.
        UpdateUI();
    }

    public void Hide()
    {
        isVisible = false;
        missionUiObject.SetActive(false);
    }

    public void UpdateUI()
    {
        if(!isVisible)
            return;
        // Destroy takes effect at the end of the frame, so child indices stay valid during this
        // loop.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        foreach (Mission mission in missionHandler.availableMissions)
        {
            // Each row is loaded from Resources and given its mission and handler before its Start
            // runs.
            var missionUi = Instantiate(Resources.Load("MissionUI_Mission"), grid.transform) as GameObject;
            missionUi.GetComponent<MissionUIElement>().missionHandler = missionHandler;
            missionUi.GetComponent<MissionUIElement>().mission = mission;
        }
    }

    void LateUpdate() {
        if (!isVisible) return;
        // Switches the empty-list text on or off only when its state needs to change.
        if (missionHandler.NumberOfAvailableMissions() == 0 && !noMissionText.activeInHierarchy)
        {
            noMissionText.SetActive(true);
        }
        if (missionHandler.NumberOfAvailableMissions() != 0 && noMissionText.activeInHierarchy)
        {
            noMissionText.SetActive(false);
        }
    }
}
