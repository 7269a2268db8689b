/*
 * Tests the game's progression by driving a Host, started by the TestGame base class, through text
 * commands such as press, buy, research, go, hold, release and seconds, then checking components
 * fetched from the Player object. Most tests write PlayerPrefs keys before Play, because the game
 * reads its saved state while the level builds. Each test instance has its own prefs file, and
 * Restart reboots on that same file, so a second Play sees what the first session saved. The UI
 * helpers return only active entries, so a null result means the map level or shop item is not
 * shown.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Crystal parts, the world map, quests, the quantum generator, the upgrade shop and the black
/// hole, played through the example host.
/// </summary>
public class ProgressTests : TestGame
{
    /// <summary>
    /// Searches only the direct children of content and returns the first active one with that
    /// name, or null. An inactive entry with a matching name therefore counts as absent.
    /// </summary>
    static GameObject Listed(GameObject content, string name)
    {
        foreach (Transform t in content.transform)
            if (t.gameObject.name == name && t.gameObject.activeInHierarchy) return t.gameObject;
        return null;
    }

    /// <summary>
    /// Throws if the named child is missing, so a renamed label fails the test instead of returning
    /// empty text.
    /// </summary>
    static string Text(GameObject item, string child) => item.transform.Find(child).GetComponent<TMP_Text>().text;
    static GameObject MapItem(string id) => Listed(Get<GlobalWorld>().UIBgContent, id);
    static GameObject ShopItem(string name) => Listed(Get<Shop>().UIShopContent, name);
    /// <summary>
    /// Single throws when no quest, or more than one quest, has that name.
    /// </summary>
    static Quest Quest(string name) => Get<QuestSystem>().Quests.Single(q => q.UniqQuestName == name);
    /// <summary>
    /// item_name and item_count are read as parallel lists. An item that is not in the inventory
    /// gives 0, not an error, so tests can check that a stack was fully taken.
    /// </summary>
    static int Count(string item) { Inventory inv = Get<Inventory>(); int i = inv.item_name.IndexOf(item); return i < 0 ? 0 : inv.item_count[i]; }

    /// <summary>
    /// The transform and PlayerMove.targetmove are set to the same point. The tests below use an
    /// offset of 7 units down to take the ship out of the generator's transfer range.
    /// </summary>
    static void MoveShip(Vector3 p)
    {
        Player.transform.position = p;
        Get<PlayerMove>().targetmove = p;
    }

    /// <summary>Closes and opens the world map again, so it lists the levels anew.</summary>
    void ReopenMap()
    {
        Game.Run("press WorldMap");
        Game.Run("press WorldMap");
        // One frame after reopening gives the list time to rebuild before MapItem reads it.
        Game.Frames(1);
    }

    [Fact]
    public void CrystalParts_CompleteAndResearchTheLevelForOrbs()
    {
        Play();
        Inventory inv = Get<Inventory>();
        GlobalWorld world = Get<GlobalWorld>();

        // The crystal part is used up on pickup. It pays 25 to 74 orbs and marks level 0 completed
        // under the GW_Level_0_IsComp key.
        inv.AddItem("crystallpart");
        Assert.InRange(inv.orbs, 25, 74);
        Assert.Equal(0, Count("crystallpart"));
        Assert.True(world.IsCompleatedLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("GW_Level_0_IsComp"));
        Assert.False(world.IsResearchedLevel());

        // The research reward is measured from this point so that the completion reward already in
        // orbs is left out.
        int before = inv.orbs;
        inv.AddItem("rescrystallpart");
        Assert.InRange(inv.orbs - before, 25, 49);
        Assert.Equal(0, Count("rescrystallpart"));
        Assert.True(world.IsResearchedLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("GW_Level_0_IsRes"));
    }

    [Fact]
    public void WorldMap_LevelsUnlockInOrder()
    {
        Play();
        Game.Run("press WorldMap");
        Game.Frames(1);
        Assert.NotNull(MapItem("0"));
        // At the start only level 0 is listed. Completing it below unlocks exactly one more level.
        Assert.Null(MapItem("1"));

        Get<Inventory>().AddItem("crystallpart");
        ReopenMap();
        Assert.NotNull(MapItem("1"));
        Assert.Null(MapItem("2"));
    }

    [Fact]
    public void WorldMap_SecondLocationOpensAfterLastLevelOfFirst()
    {
        // Saves levels 0 to 8 as completed and sets level 9 as current, so the next crystal part
        // finishes the last level of the first location.
        for (int i = 0; i < 9; i++) PlayerPrefs.SetInt("GW_Level_" + i + "_IsComp", 1);
        PlayerPrefs.SetInt("GW_Level", 9);
        Play();
        Game.Run("press WorldMap");
        Game.Frames(1);
        Assert.NotNull(MapItem("9"));
        // Level ids in the second location start at 100. Its label stays "???" until that first
        // level opens.
        Assert.Null(MapItem("100"));
        Assert.Equal("???", Text(Get<GlobalWorld>().UILoc2, "text"));

        Get<Inventory>().AddItem("crystallpart");
        ReopenMap();
        Assert.NotNull(MapItem("100"));
        Assert.Null(MapItem("101"));
        Assert.Equal("Restricted area", Text(Get<GlobalWorld>().UILoc2, "text"));
    }

    [Fact]
    public void WorldMap_ResearchShowsMineralsAndGoReloadsOnTheLevel()
    {
        // Starts with 100 orbs and level 0 completed, so level 1 is listed but not yet researched.
        // Its research price reads 5.
        PlayerPrefs.SetInt("Main_Player_Orbs", 100);
        PlayerPrefs.SetInt("GW_Level_0_IsComp", 1);
        Play();
        Game.Run("press WorldMap");
        Game.Frames(1);
        Assert.Equal("???", Text(MapItem("1"), "Info"));
        Assert.Equal("5", Text(MapItem("1").transform.Find("res").gameObject, "price"));

        Game.Run("research 1");
        Game.Frames(1);
        // Research costs 5 orbs (100 to 95), fills Info with the level's minerals and hides the
        // research button.
        Assert.Equal(95, Get<Inventory>().orbs);
        Assert.Contains("Iron ore(++)", Text(MapItem("1"), "Info"));
        Assert.False(MapItem("1").transform.Find("res").gameObject.activeSelf);

        GlobalWorld old = Get<GlobalWorld>();
        Game.Run("go 1");
        // Three frames, as in Play, let the reloaded level build. Get then returns the new
        // GlobalWorld rather than the old one.
        Game.Frames(3);
        Assert.False(ReferenceEquals(old, Get<GlobalWorld>()));
        Assert.Equal(1, Get<GlobalWorld>().Level);
        Assert.Equal(1, PlayerPrefs.GetInt("GW_Level"));
        Assert.True(Get<GlobalWorld>().IsResearchedLevel());
        // The research and the spent orbs both survive the reload.
        Assert.Equal(95, Get<Inventory>().orbs);
    }

    [Fact]
    public void Quests_PickupsCountDownShowNoticeAndAreSaved()
    {
        Play();
        Assert.Equal(0, Quest("Quest_Start").ActiveElement);
        // An ActiveElement of 0 means the first part is running, and -1 means the quest has not
        // started.
        Assert.Equal(-1, Quest("Quest_Progression").ActiveElement);

        Inventory inv = Get<Inventory>();
        inv.AddItem("stone");
        // One stone takes the first target of part 0 down to 49.
        Assert.Equal(49, Quest("Quest_Start").QuestParts[0].PartTarget_count[0]);
        for (int i = 1; i < 50; i++) inv.AddItem("stone");
        for (int i = 0; i < 5; i++) inv.AddItem("coal");
        // The other 49 stones and five coal finish part 0, so the quest moves to part 1.
        Assert.Equal(1, Quest("Quest_Start").ActiveElement);
        Seconds(1);
        Assert.True(Get<QuestSystem>().UISubUpdate.activeSelf);

        // Ten dirt take part 1's first target to 40. Restart quits, which saves the quest, so the
        // count is read back after the next Play.
        for (int i = 0; i < 10; i++) inv.AddItem("dirt");
        Restart();
        Play();
        Assert.Equal(1, Quest("Quest_Start").ActiveElement);
        Assert.Equal(40, Quest("Quest_Start").QuestParts[1].PartTarget_count[0]);
    }

    [Fact]
    public void Quests_LastPartGivesRewardAndUnlocksTheNext()
    {
        // Saved status 2 places Quest_Start on a later part. With GW_Level 3, one crystal part
        // finishes the quest.
        PlayerPrefs.SetInt("QuestSystem_Quest_Start_Status", 2);
        PlayerPrefs.SetInt("GW_Level", 3);
        Play();
        Get<Inventory>().AddItem("crystallpart");
        // Orbs are read after the crystal-part reward, so the +10 checked below is the quest
        // reward alone.
        int orbs = Get<Inventory>().orbs;
        Game.Run("press Quests");
        Assert.Equal(999, Quest("Quest_Start").ActiveElement);
        // 999 marks a finished quest and is also the value saved. Finishing Quest_Start starts
        // both follow-up quests at part 0.
        Assert.Equal(999, PlayerPrefs.GetInt("QuestSystem_Quest_Start_Status"));
        Assert.Equal(orbs + 10, Get<Inventory>().orbs);
        Assert.Equal(0, Quest("Quest_Progression").ActiveElement);
        Assert.Equal(0, Quest("Quest_UnknownSubstation").ActiveElement);
        // The "updated" notice comes first; the "completed" one follows once it has slid out.
        Seconds(7);
        Assert.True(Get<QuestSystem>().UISubComplete.activeSelf);
    }

    [Fact]
    public void QuestData_LastLevelAndGeneratorDeliveriesCount()
    {
        // Marks four quests finished, puts RocketSite at its first part and CanMore at part 2, and
        // saves two silver ore on the last level.
        foreach (string q in new[] { "Quest_Start", "Quest_Progression", "Quest_Compressing", "Quest_SmallChanges" })
            PlayerPrefs.SetInt("QuestSystem_" + q + "_Status", 999);
        PlayerPrefs.SetInt("QuestSystem_Quest_RocketSite_Status", 0);
        PlayerPrefs.SetInt("QuestSystem_Quest_CanMore_Status", 2);
        PlayerPrefs.SetInt("GW_Level", 9);
        PlayerPrefs.SetInt("Resource_Player_silverore", 2);
        Play();

        Get<Inventory>().AddItem("crystallpart");
        Game.Run("press Quests");
        // Completing level 9 moves RocketSite on to part 1.
        Assert.Equal(1, Quest("Quest_RocketSite").ActiveElement);

        // The ship starts within the generator's range. Within 1.5 seconds it hands over both
        // silver ore, and that delivery counts toward CanMore's third part.
        Seconds(1.5f);
        Assert.Equal(0, Count("silverore"));
        Assert.Equal(28, Quest("Quest_CanMore").QuestParts[2].PartTarget_count[0]);
    }

    [Fact]
    public void QuantumGenerator_TakesOnlyRecyclableItemsWithinRange()
    {
        // Four saved iron ore and 90 saved biomass give a known starting point for the biomass
        // total.
        PlayerPrefs.SetInt("Resource_Player_ironore", 4);
        PlayerPrefs.SetFloat("WG_Quantum generator_wbiomass", 90f);
        Play();
        Inventory inv = Get<Inventory>();
        // Picking a crystal part up removes it at once, so one is put in the inventory directly.
        inv.item_name.Add("crystallpart");
        inv.item_count.Add(2);
        TransferSystem transfer = Get<TransferSystem>();
        WorkingGenerator gen = GameObject.Find("Quantum generator").GetComponent<WorkingGenerator>();
        Vector3 spawn = Player.transform.position;

        // Seven units below spawn is out of range: after a second there is no transfer and nothing
        // has changed.
        MoveShip(spawn + new Vector3(0f, -7f, 0f));
        Seconds(1);
        Assert.False(transfer.InTransfer);
        Assert.Equal(4, Count("ironore"));
        Assert.Equal(90f, gen.biomass + gen.waitingbiomass);

        // Back at spawn the transfer starts. All the iron ore goes, while the crystal parts stay
        // because the generator does not take them.
        MoveShip(spawn);
        Seconds(3);
        Assert.True(transfer.InTransfer);
        Assert.Equal("Quantum generator", transfer.TransferObj.name);
        Assert.Equal(0, Count("ironore"));
        Assert.Equal(2, Count("crystallpart"));
        // 100 of the 200 + 90 biomass became one orb.
        Assert.Equal(190f, gen.biomass + gen.waitingbiomass, 3);
        // That one orb is the only orb earned in this test.
        Assert.Equal(1, inv.orbs);
    }

    [Fact]
    public void ChargingStation_AddsRegenOnlyWhileInTransfer()
    {
        // Charging station level 2 gives a genregenbuff of 1.1. Starting at 50 energy leaves room
        // for the energy to rise.
        PlayerPrefs.SetInt("Upgrade_Charging station_level", 2);
        PlayerPrefs.SetFloat("Player_CurEnergy", 50f);
        Play();
        PlayerForce force = Get<PlayerForce>();
        Assert.Equal(1.1f, force.genregenbuff, 3);
        Seconds(3.1f);
        Assert.True(Get<TransferSystem>().InTransfer);
        float e = force.energy;
        Seconds(1);
        // In transfer, energy rises by 2.1 in one second: 1 from base regen plus 1.1 from the
        // station.
        Assert.Equal(2.1f, force.energy - e, 1);

        MoveShip(Player.transform.position + new Vector3(0f, -7f, 0f));
        Seconds(0.5f);
        Assert.False(Get<TransferSystem>().InTransfer);
        e = force.energy;
        Seconds(1);
        // Out of range, only the base 1 per second is left, so the station's buff applies only
        // during transfer.
        Assert.Equal(1f, force.energy - e, 1);
    }

    [Fact]
    public void Shop_BuyingTakesOrbsAndBuffsReachTheirComponents()
    {
        PlayerPrefs.SetInt("Main_Player_Orbs", 100);
        Play();
        Game.Run("press Shop");
        // Flying speed starts at level 0 of 15 and costs 10.
        Assert.Equal("0/15", Text(ShopItem("Flying speed"), "Level"));
        Assert.Equal("10", Text(ShopItem("Flying speed"), "Price"));

        Game.Run("buy Flying speed");
        Game.Frames(1);
        Assert.Equal(90, Get<Inventory>().orbs);
        // One level gives a speedbonus of 0.15, and the next price goes up from 10 to 13.
        Assert.Equal(0.15f, Get<PlayerMove>().speedbonus, 3);
        Assert.Equal("1/15", Text(ShopItem("Flying speed"), "Level"));
        Assert.Equal("13", Text(ShopItem("Flying speed"), "Price"));

        Game.Run("buy Drill core");
        // Drill core costs 20 (90 to 70), and its bonus reaches the drill's DrillMover, not
        // PlayerMove.
        Assert.Equal(70, Get<Inventory>().orbs);
        Assert.Equal(0.575f, Get<PlayerMove>().MyDrill.GetComponent<DrillMover>().addbonusdmg, 3);

        // "Quantum-energy generator" costs donate orbs only; its passive regen reaches the ship.
        Get<Inventory>().adddonateorb(50);
        Game.Run("buy Quantum-energy generator");
        // After this purchase, regenbuff is 3 and total_maxenergy is 115.
        Assert.Equal(3f, Get<PlayerForce>().regenbuff, 3);
        Assert.Equal(115f, Get<PlayerForce>().total_maxenergy, 3);
    }

    [Fact]
    public void Shop_RefusesWhenShortOfOrbsOrAtMaxLevel()
    {
        // Five orbs cannot pay Flying speed's price of 10. Advanced lightning system is already at
        // its only level, so neither purchase goes through.
        PlayerPrefs.SetInt("Main_Player_Orbs", 5);
        PlayerPrefs.SetInt("Main_Player_DonateOrbs", 100);
        PlayerPrefs.SetInt("Upgrade_Advanced lightning system._level", 1);
        Play();
        Game.Run("press Shop");
        Game.Run("buy Flying speed");
        Game.Run("buy Advanced lightning system.");
        Game.Frames(1);
        Assert.Equal(5, Get<Inventory>().orbs);
        // The 100 donate orbs stay untouched as well, so the max-level refusal spends nothing.
        Assert.Equal(100, Get<Inventory>().donateorbs);
        Assert.Equal("0/15", Text(ShopItem("Flying speed"), "Level"));
        Assert.Equal("1/1", Text(ShopItem("Advanced lightning system."), "Level"));
        Assert.Equal(0f, Get<PlayerMove>().speedbonus);
    }

    [Fact]
    public void Shop_DonatePriceTakesBothCurrenciesFromItsStartLevel()
    {
        // Energy generator is saved at level 4, where its donate price is still 0.
        PlayerPrefs.SetInt("Main_Player_Orbs", 200);
        PlayerPrefs.SetInt("Main_Player_DonateOrbs", 10);
        PlayerPrefs.SetInt("Upgrade_Energy generator_level", 4);
        Play();
        Inventory inv = Get<Inventory>();
        Game.Run("press Shop");
        Assert.Equal("0", Text(ShopItem("Energy generator"), "DonatePrice"));

        Game.Run("buy Energy generator");
        Game.Frames(1);
        // Level 5 costs 52 orbs and no donate orbs. The next level asks 66 orbs and 5 donate orbs.
        Assert.Equal((148, 10), (inv.orbs, inv.donateorbs));
        Assert.Equal("66", Text(ShopItem("Energy generator"), "Price"));
        Assert.Equal("5", Text(ShopItem("Energy generator"), "DonatePrice"));

        Game.Run("buy Energy generator");
        // This purchase takes 66 orbs and 5 donate orbs, and level 6 gives a regenbuff of 0.6.
        Assert.Equal((82, 5), (inv.orbs, inv.donateorbs));
        Assert.Equal(0.6f, Get<PlayerForce>().regenbuff, 3);

        // Level 6 asks 6 donate orbs; with 5 left nothing is taken.
        Game.Run("buy Energy generator");
        Assert.Equal((82, 5), (inv.orbs, inv.donateorbs));
        // The refused purchase leaves the level at 6.
        Assert.Equal(6, Get<UpgradeSystem>().GetUpgrade("Energy generator").cur_level);
    }

    [Fact]
    public void Rocket_TotalsFollowBuffsDownToTheirFloors()
    {
        Play();
        UpgradeSystem up = Get<UpgradeSystem>();
        RocketSkill rocket = Get<Skills>().ThrowRocket;
        Game.Run("press Shop");
        // Rocket upgrades are hidden from the shop until Rocket system is owned.
        Assert.Null(ShopItem("Rocket speed"));

        foreach (string u in new[] { "Rocket speed", "Rocket power", "Rocket start consuming", "Rocket energy", "Drill magnet" })
            Assert.True(up.AddUpgrade(u));
        Assert.Equal(3.6f, rocket.T_Rocket_Speed, 3);
        Assert.Equal(1.5f, rocket.T_Rocket_DmgMult, 3);
        Assert.Equal(9.875f, rocket.T_Rocket_LaunchCost, 3);
        Assert.Equal(1.99f, rocket.T_Rocket_PerSecUsage, 3);
        Assert.Equal(1.985f, rocket.Magnet_PerSecUsage, 3);

        // Buying Rocket system makes the Rocket speed entry appear once the shop is reopened.
        up.AddUpgrade("Rocket system");
        Game.Run("press Shop");
        Game.Frames(1);
        Assert.NotNull(ShopItem("Rocket speed"));

        // Saved levels are read unclamped, which is the only way past the floors.
        foreach (string u in new[] { "Rocket start consuming", "Rocket energy", "Drill magnet" })
            PlayerPrefs.SetInt("Upgrade_" + u + "_level", 1000);
        Restart();
        Play();
        // Restart builds new objects, so the rocket is fetched again before its values are read.
        rocket = Get<Skills>().ThrowRocket;
        // At level 1000 the totals stop at their floors: 1 for launch cost and 0.1 for each
        // per-second usage.
        Assert.Equal(1f, rocket.T_Rocket_LaunchCost);
        Assert.Equal(0.1f, rocket.T_Rocket_PerSecUsage);
        Assert.Equal(0.1f, rocket.Magnet_PerSecUsage);
    }

    [Fact]
    public void BlackHole_AppearsOnceBoughtAndEatsDropsNearIt()
    {
        // With the experiment already saved, The Black Hole! can be bought. It costs all 100
        // donate orbs and activates the hidden hole.
        PlayerPrefs.SetInt("Upgrade_Black hole experiment_level", 1);
        PlayerPrefs.SetInt("Main_Player_DonateOrbs", 100);
        Play();
        GameObject hole = Get<Skills>().BlackHoleObj;
        Assert.False(hole.activeSelf);
        Game.Run("press Shop");
        Game.Run("buy The Black Hole!");
        Assert.True(hole.activeSelf);
        Assert.Equal(0, Get<Inventory>().donateorbs);

        // The stone block's dropped prefab is placed 0.5 units from the hole and named like a real
        // drop.
        GameObject prefab = ((GameObject)Resources.Load("Blocks/stone")).GetComponent<TheMiningBlock>().droppedprefab;
        GameObject drop = Object.Instantiate(prefab, hole.transform.position + new Vector3(0.5f, 0f, 0f), Quaternion.identity);
        drop.name = "stone";
        Seconds(2);
        // This compares with Unity's overloaded ==, which is true once the object has been
        // destroyed.
        Assert.True(drop == null);
        Assert.Equal(1, Get<Skills>().BlackHole.eaten);
        // One eaten drop grows the hole's scale to 1.01 and gives it 2 biomass, and nothing
        // reaches the inventory.
        Assert.Equal(1.01f, hole.transform.localScale.x, 3);
        WorkingGenerator gen = hole.GetComponent<WorkingGenerator>();
        Assert.Equal(2f, gen.biomass + gen.waitingbiomass, 3);
        Assert.Equal(0, Count("stone"));
    }

    [Fact]
    public void AdvancedBlackHole_PinsShipEnergyAboveMaxInTransfer()
    {
        // Both hole upgrades are saved and energy starts at 50, below the maximum.
        PlayerPrefs.SetInt("Upgrade_The Black Hole!_level", 1);
        PlayerPrefs.SetInt("Upgrade_The Advanced Black Hole!_level", 1);
        PlayerPrefs.SetFloat("Player_CurEnergy", 50f);
        Play();
        PlayerForce force = Get<PlayerForce>();
        Assert.True(GameObject.Find("The Black Hole!").activeSelf);
        Seconds(0.5f);
        // The first transfer is with the Quantum generator, which leaves energy below the maximum.
        Assert.Equal("Quantum generator", Get<TransferSystem>().TransferObj.name);
        Assert.True(force.energy < force.total_maxenergy);

        // After D is held for a second and released, the ship's transfer is with the black hole.
        Game.Run("hold D");
        Seconds(1);
        Game.Run("release D");
        Seconds(0.5f);
        Assert.Equal("The Black Hole!", Get<TransferSystem>().TransferObj.name);
        // While in that transfer, energy is held at exactly 5 above total_maxenergy.
        Assert.Equal(force.total_maxenergy + 5f, force.energy, 3);
    }
}
