/*
 * Shows or hides the upgrades screen and refreshes its rows. UpgradeHandler calls EarlyStart once
 * its upgrades exist, which pairs element i with upgrade i. Toggle refreshes every row each time
 * the screen is opened.
 */
using UnityEngine;

public class UpgradesUI : MonoBehaviour
{
    public UpgradeHandler upgradeHandler;
    public GameObject upgradeUiObject;
    public GameObject[] upgradeUIElements;
    public Player player;
    public bool isVisible;
    private bool debug;

    public void EarlyStart()
    {
        // Requires at least as many UI elements as upgrades, three with UpgradeHandler's setup.
        for (int i = 0; i < upgradeHandler.upgrades.Length; i++)
        {
            upgradeUIElements[i].GetComponent<UpgradeUIElement>().upgrade = upgradeHandler.upgrades[i];
        }
    }

    public void Toggle()
    {
        if (!isVisible)
        {
            isVisible = true;
            upgradeUiObject.SetActive(true);
            UpdateUI();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Does nothing when already hidden, so it is safe to call repeatedly.
    /// </summary>
    public void Hide()
    {
        if (isVisible)
        {
            isVisible = false;
            upgradeUiObject.SetActive(false);
        }
    }

    public void UpdateUI()
    {
        foreach (var uiElement in upgradeUIElements)
        {
            uiElement.GetComponent<UpgradeUIElement>().UpdateUI();
        }
    }
}
