/*
 * One row of the upgrades screen: a buy button, the next stage's cost and three stage markers.
 * Plus buys through Upgrade.Apply and refreshes the row, and UpdateUI restyles the markers and the
 * cost from the upgrade's current stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUIElement : MonoBehaviour
{
    public Text costText;
    public Button upgradeBtn;
    public Upgrade upgrade;
    public Image[] progressImgs = new Image[3];

    public void Plus()
    {
        // Apply also checks the next stage's cost, so a purchase happens only when both checks
        // pass.
        if (upgrade.activeStage < 2 && upgrade.player.Xp >= upgrade.costs[upgrade.activeStage])
        {
            upgrade.Apply();
            UpdateUI();
        }
    }

    public void ProgressColor(Image image, bool active)
    {
        if (active)
        {
            image.color = new Color(1, 1, 1, 1);
        }
        else
        {
            image.color = new Color(0.67f, 0.67f, 0.67f, 1);
        }
    }

    public void UpdateUI()
    {
        for (int i = 0; i < 3; i++)
        {
            // Stages up to and including the active one are lit; at stage 1 the first two markers
            // are white and the third grey.
            ProgressColor(progressImgs[i], i <= upgrade.activeStage);
        }
        if (upgrade.activeStage == 2)
        {
            upgradeBtn.gameObject.SetActive(false);
            costText.gameObject.SetActive(false);
        }
        else
        {
            upgradeBtn.gameObject.SetActive(true);
            costText.gameObject.SetActive(true);
            // For example, a Speed upgrade at stage 0 shows "800 EXP", tinted pink while the
            // player has less than 800 XP.
            costText.text = upgrade.costs[upgrade.activeStage + 1] + " EXP";

            costText.color = upgrade.player.Xp < upgrade.costs[upgrade.activeStage + 1]
                ? new Color(0.95f, 0.7f, 0.7f, 1)
                : new Color(1, 1, 1, 1);
        }
    }
}
