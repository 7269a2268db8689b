using UnityEngine;

/// <summary>
/// Rocket drill values before and after upgrades.
/// </summary>
[System.Serializable]
public class RocketSkill
{
    public float Rocket_LaunchCost = 10f;
    public float Rocket_PerSecUsage = 2f;
    public float Rocket_Speed = 3f;
    public float Rocket_DmgMult = 1f;
    public float Rocket_MagnetUsage = 2f;
    // Totals, set by Skills.UpdateUpgrades from the values above and the buffs.
    [System.NonSerialized] public float T_Rocket_LaunchCost;
    [System.NonSerialized] public float T_Rocket_PerSecUsage;
    [System.NonSerialized] public float T_Rocket_Speed;
    [System.NonSerialized] public float T_Rocket_DmgMult;
    [System.NonSerialized] public float Magnet_PerSecUsage;
}

/// <summary>
/// Counts the items the black hole has eaten.
/// </summary>
[System.Serializable]
public class BlackHoleSkill
{
    public int eaten;

    public void BHEat(bool _advanced)
    {
        eaten++;
    }
}

/// <summary>
/// Applies the rocket, drill, black hole and light upgrades. UpgradeSystem.tellall calls
/// UpdateUpgrades, which may come before Start, so the values live in field initializers.
/// </summary>
public class Skills : MonoBehaviour
{
    public RocketSkill ThrowRocket = new RocketSkill();
    public BlackHoleSkill BlackHole = new BlackHoleSkill();
    public GameObject BlackHoleObj;//"The Black Hole!" в сцене
    public GameObject PlayerLight;

    void Awake()
    {
        BlackHole.eaten = PlayerPrefs.GetInt("Skills_BlackHoleEaten", 0);
    }

    public void UpdateUpgrades()
    {
        UpgradeSystem up = GetComponent<UpgradeSystem>();
        ThrowRocket.T_Rocket_Speed = ThrowRocket.Rocket_Speed + up.GetTotalBuff("Rocket_SpeedBuff");
        ThrowRocket.T_Rocket_DmgMult = ThrowRocket.Rocket_DmgMult + up.GetTotalBuff("Rocket_DmgBuff");
        // Costs go down with a floor, as DrillMover.ReUpgrade floors drill energy.
        ThrowRocket.T_Rocket_PerSecUsage = Mathf.Max(0.1f, ThrowRocket.Rocket_PerSecUsage - up.GetTotalBuff("Rocket_PerSecUsageBuff"));
        ThrowRocket.T_Rocket_LaunchCost = Mathf.Max(1f, ThrowRocket.Rocket_LaunchCost - up.GetTotalBuff("Rocket_LaunchCostBuff"));
        ThrowRocket.Magnet_PerSecUsage = Mathf.Max(0.1f, ThrowRocket.Rocket_MagnetUsage - up.GetTotalBuff("RocketMagnet_PerSecUsage"));

        GameObject drill = GetComponent<PlayerMove>().MyDrill;
        drill.GetComponent<DrillMover>().ReUpgrade();
        drill.GetComponent<ItemMagnet>().UpdateStats(0, up.GetTotalBuff("RocketMagnet_MaxRange"), up.GetTotalBuff("RocketMagnet_Speed"));

        BlackHoleObj.SetActive(up.GetTotalBuff("blackhole") > 0);
        PlayerLight.SetActive(up.GetTotalBuff("PlayerLight") > 0);
    }

    public void TheSave()
    {
        PlayerPrefs.SetInt("Skills_BlackHoleEaten", BlackHole.eaten);
    }
}
