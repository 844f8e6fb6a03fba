/*
 * A three-stage stat upgrade bought with the player's XP. activeStage starts at 0, and each Apply
 * that can pay the next stage's cost moves up one stage, deducts that cost and writes that stage's
 * value onto the player. The Speed, Damage and Health types set acceleration, damage and health.
 */
using UnityEngine;

public enum UpgradeType {Speed, Damage, Health}

public class Upgrade : MonoBehaviour
{
    public UpgradeType type;
    public int[] values;
    public int[] costs;
    /// <summary>
    /// Stage index from 0 to 2; stage 0 is the starting value and is never charged.
    /// </summary>
    public int activeStage;

    public Player player;

    public void Init(UpgradeType type, int[] values, int[] costs, Player player)
    {
        this.type = type;
        this.values = values;
        this.costs = costs;
        this.player = player;
    }

    public void Apply()
    {
        // With the Speed table, stage 0 to 1 needs 800 XP, deducts it and sets acceleration to
        // 2000.
        if (activeStage < 2 && player.Xp >= costs[activeStage + 1])
        {
            activeStage++;
            player.Xp -= costs[activeStage];
            switch (type)
            {
                case UpgradeType.Speed:
                {
                    player.acceleration = values[activeStage];
                    break;
                }
                case UpgradeType.Damage:
                {
                    player.damage = values[activeStage];
                    break;
                }
                case UpgradeType.Health:
                {
                    // Health is replaced by the stage value, not added to it.
                    player.health = values[activeStage];
                    break;
                }
            }
        }
    }
}
