/*
 * Builds the three upgrades at startup and links them to the player and the upgrades screen. Start
 * adds one Upgrade component per stat to this object with value and cost tables, then calls
 * EarlyStart, which needs the upgrades array already filled.
 */
using UnityEngine;

public class UpgradeHandler : MonoBehaviour
{
    public GameObject upgradeUiObj;
    private UpgradesUI _upgradesUi;
    public GameObject playerObj;
    private Player _player;
    public Upgrade[] upgrades;

    void Start()
    {
        _upgradesUi = upgradeUiObj.GetComponent<UpgradesUI>();
        _player = playerObj.GetComponent<Player>();
        _upgradesUi.player = _player;

        // Replaces any array assigned in the Inspector.
        upgrades = new Upgrade[3];
        upgrades[0] = gameObject.AddComponent<Upgrade>(); 
        // Each stage-0 value matches the Player field's default: acceleration 1000, damage 3,
        // health 100.
        upgrades[0].Init(UpgradeType.Speed, new int[] {1000, 2000, 3000}, new int[] {400, 800, 1300}, _player);
        upgrades[1] = gameObject.AddComponent<Upgrade>(); 
        upgrades[1].Init(UpgradeType.Damage, new int[] {3, 5, 10}, new int[] {500, 900, 1500}, _player);
        upgrades[2] = gameObject.AddComponent<Upgrade>(); 
        upgrades[2].Init(UpgradeType.Health, new int[] {100, 150, 300}, new int[] {600, 1000, 1800}, _player);
        _upgradesUi.EarlyStart();
    }
}
