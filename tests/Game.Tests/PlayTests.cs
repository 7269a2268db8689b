using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level 0 with seed 7: the grid's cell 0 is at (1.5, -1.5); the start area clears x 1.5..4 and
/// y -1.5..-2.5; the ship spawns at (2.5, -2) facing right; dirt lies at (4.5, -2), (5, -2) and
/// (5.5, -2); the row at y -3 is full.
/// </summary>
public class PlayTests : TestGame
{
    static GameObject BlockAt(float x, float y) => Engine.SceneObjects.FirstOrDefault(g =>
        g.GetComponent<TheMiningBlock>() && Vector2.Distance(g.transform.position, new Vector2(x, y)) < 0.01f);

    static GameObject[] Named(string name) => Engine.SceneObjects.Where(g => g.name == name).ToArray();

    static DrillMover Drill => Get<PlayerMove>().MyDrill.GetComponent<DrillMover>();

    static GameObject Drop(string name, Vector2 at)
    {
        var prefab = ((GameObject)Resources.Load("Blocks/stone")).GetComponent<TheMiningBlock>().droppedprefab;
        var drop = Object.Instantiate(prefab, at, Quaternion.identity);
        drop.name = name;
        return drop;
    }

    void Hold(string what, float seconds)
    {
        Game.Run("hold " + what);
        Seconds(seconds);
        Game.Run("release " + what);
    }

    string Screen(string path) => Game.Screen().Split('\n').First(l => l.StartsWith(path + ":")).Trim();

    [Fact]
    public void LevelGeneration_FrameGridCrystalStartAreaAndSpawn()
    {
        Play();
        Assert.Equal(3 * 15, Named("TopLine").Length);
        Assert.Equal(20 * 2, Named("LeftLine").Length);
        Assert.Equal(20 * 2, Named("RightLine").Length);
        Assert.Equal(3 * 15, Named("The-Ending").Length);
        Assert.All(Named("LeftLine"), g => Assert.InRange(g.transform.position.x, 0.5f, 1f));
        Assert.All(Named("RightLine"), g => Assert.InRange(g.transform.position.x, 7f, 7.5f));
        Assert.All(Named("The-Ending"), g => Assert.InRange(g.transform.position.y, -12.5f, -11.5f));

        // 11 x 20 cells less the 6 x 3 start area, each a block or an empty placeholder.
        var blocks = Engine.SceneObjects.Where(g => g.GetComponent<TheMiningBlock>()).ToArray();
        Assert.Equal(11 * 20 - 18, blocks.Length + Named("SpawnBlock").Length);
        Assert.DoesNotContain(blocks, b => b.transform.position.x <= 4f && b.transform.position.y >= -2.5f);
        Assert.Single(Named("crystallpart"));

        // Chances: registry base x the level's multiplier, halved while level 0 is not researched.
        var items = Get<GlobalWorld>().ItemList;
        Assert.Equal(0.05f * ((1 + 1 * 1.7f) / 2f), items.Single(i => i.name == "coal").chance, 5);
        Assert.Equal(30f * 1f / 2f, items.Single(i => i.name == "dirt").chance, 5);
        Assert.Equal(0f, items.Single(i => i.name == "blackstone").chance);
        Assert.Equal(90f, items.Single(i => i.name == "stone").chance);
        Assert.DoesNotContain(items, i => i.name.Contains("crystallpart"));

        Vector2 spawn = GameObject.Find("SpawnPositione").transform.position;
        Assert.Equal(new Vector2(2.5f, -2f), spawn);
        Assert.Equal(spawn, (Vector2)Player.transform.position);
        Assert.Equal(spawn, Get<PlayerMove>().targetmove);
    }

    [Fact]
    public void ResearchedCompletedLevel_FullMultipliersAndNoCrystalParts()
    {
        PlayerPrefs.SetInt("GW_Level_0_IsRes", 1);
        PlayerPrefs.SetInt("GW_Level_0_IsComp", 1);
        Play();
        Assert.Equal(0.05f * (1 + 1 * 1.7f), Get<GlobalWorld>().ItemList.Single(i => i.name == "coal").chance, 5);
        Assert.Empty(Named("crystallpart"));
        Assert.Empty(Named("rescrystallpart"));
    }

    [Fact]
    public void Flying_HalfCellSteps_BlockedByBlocks_DrillFacesWay_CameraInBounds()
    {
        Play();
        var move = Get<PlayerMove>();
        Transform cam = GameObject.Find("Main Camera").transform;

        // One frame of D queues exactly one half-cell step.
        Game.Run("hold D"); Game.Frames(1); Game.Run("release D");
        Assert.Equal(new Vector2(3f, -2f), move.targetmove);
        Seconds(0.5f);
        Assert.True(Vector2.Distance(new Vector2(3f, -2f), Player.transform.position) <= 0.01f);
        // Two keys in the same frame still take one step.
        Game.Run("hold D"); Game.Run("hold W"); Game.Frames(1); Game.Run("release W"); Game.Run("release D");
        Assert.Equal(new Vector2(3.5f, -2f), move.targetmove);

        // Held on: stops in front of the dirt at (4.5, -2); camera follows on x.
        Hold("D", 1.5f);
        Assert.Equal(new Vector2(4f, -2f), move.targetmove);
        Assert.Equal(new Vector3(1, 0, 0), Drill.offset);
        Assert.Equal(90f, Drill.rotangle);
        Seconds(2f);
        Assert.InRange(cam.position.x, 3.9f, 4.01f);

        // The on-screen arrow: up one step to the top row, then the bedrock stops it; the camera
        // stays at miny.
        Hold("Up", 1f);
        Assert.Equal(new Vector2(4f, -1.5f), move.targetmove);
        Assert.Equal(new Vector3(0, 1, 0), Drill.offset);
        Assert.Equal(180f, Drill.rotangle);
        Seconds(1f);
        Assert.Equal(-2f, cam.position.y);

        // Left arrow back to the wall of the start area, then the camera stops at minx.
        Hold("Left", 2f);
        Assert.Equal(new Vector2(1.5f, -1.5f), move.targetmove);
        Assert.Equal(new Vector3(-1, 0, 0), Drill.offset);
        Assert.Equal(270f, Drill.rotangle);
        Seconds(2f);
        Assert.Equal(3f, cam.position.x);

        // Down with S is blocked by the full row at y -3; the drill still turns.
        Hold("S", 1f);
        Assert.Equal(new Vector2(1.5f, -2.5f), move.targetmove);
        Assert.Equal(new Vector3(0, -1, 0), Drill.offset);
        Assert.Equal(0f, Drill.rotangle);
    }

    [Fact]
    public void Drilling_BreaksBlockIntoDrop_DrainsEnergy()
    {
        Play();
        Hold("D", 1.5f);
        GameObject dirt = BlockAt(4.5f, -2f);
        var force = Get<PlayerForce>();
        Game.Run("hold Drill");
        Seconds(0.5f);
        Assert.InRange(dirt.GetComponent<TheMiningBlock>().health, 1f, 59f);
        Assert.InRange(force.energy, 99.3f, 99.7f);
        for (int i = 0; i < 200 && dirt; i++) Game.Frames(1);
        Assert.False(dirt);
        Assert.Contains(GameObject.FindGameObjectsWithTag("droppedObj"),
            d => d.name == "dirt" && Vector2.Distance(d.transform.position, new Vector2(4.5f, -2f)) < 0.4f);
        Assert.InRange(force.energy, 97f, 99f);
    }

    [Fact]
    public void Drill_NoDamageAboveItsTier_StopsAtOneSecondOfEnergy()
    {
        Play();
        var stone = Object.Instantiate((GameObject)Resources.Load("Blocks/stone"), new Vector3(4f, -2f, 0f), Quaternion.identity);
        var block = stone.GetComponent<TheMiningBlock>();
        block.min_mine_tier = Drill.Drill_Tier + 1;
        Game.Run("hold Drill");
        Seconds(0.5f);
        Assert.True(Drill.working);
        Assert.Equal(100f, block.health);
        Assert.True(Get<PlayerForce>().energy < 100f);

        block.min_mine_tier = Drill.Drill_Tier;
        Seconds(0.2f);
        float health = block.health;
        Assert.InRange(health, 80f, 99f);

        Get<PlayerForce>().energy = Drill.totalenergypersec;
        Seconds(0.3f);
        Assert.False(Drill.working);
        Assert.Equal(health, block.health);
    }

    [Fact]
    public void Magnet_PullsDropIntoInventory_ShowsBarAndOrbs_RefusesWhenFull()
    {
        Play();
        var inv = Get<Inventory>();
        // Away from the quantum generator, which would take recyclable items.
        Hold("D", 1.5f);
        GameObject drop = Drop("coal", new Vector2(3.5f, -2.5f));
        Seconds(3f);
        Assert.False(drop);
        Assert.Equal(1, inv.item_count[inv.item_name.IndexOf("coal")]);
        inv.addorb(12);
        Assert.Equal("Canvas/HUD/Orbs: 12", Screen("Canvas/HUD/Orbs"));

        // The inventory holds at most size - 1: of three drops only two more fit.
        inv.AddItem("stone", 96);
        GameObject[] drops = { Drop("dirt", new Vector2(3.5f, -2.5f)), Drop("dirt", new Vector2(3f, -2.5f)), Drop("dirt", new Vector2(4f, -2.5f)) };
        Seconds(6f);
        Assert.Equal(99, inv.CalcCount());
        Assert.Equal(2, inv.item_count[inv.item_name.IndexOf("dirt")]);
        GameObject left = Assert.Single(drops, d => d);
        Assert.True(left.GetComponent<Rigidbody2D>().simulated);
        // The bar is refreshed as each item is added.
        Assert.Equal("Canvas/HUD/InventoryBar: [99%]", Screen("Canvas/HUD/InventoryBar"));
    }

    [Fact]
    public void Energy_RegenPause_ReserveCharge_OutputBonus_Bars()
    {
        PlayerPrefs.SetFloat("Player_extraenergycounter", 120f);
        Play();
        var force = Get<PlayerForce>();

        // breakregen pauses regeneration for 3 s.
        force.UseEnergy(50f, true);
        Seconds(1f);
        Assert.Equal("Canvas/HUD/EnergyBar: [50%]", Screen("Canvas/HUD/EnergyBar"));
        Seconds(1.9f);
        Assert.Equal(50f, force.energy);
        Seconds(1.1f);
        Assert.InRange(force.energy, 50.5f, 52f);
        // Without breakregen the regeneration goes on.
        force.UseEnergy(10f, false);
        float e = force.energy;
        Seconds(0.5f);
        Assert.True(force.energy > e);

        // A reserve charge needs a charge, energy under half and the 60 s cooldown.
        e = force.energy;
        Game.Run("press Reserve");
        Assert.InRange(force.energy, e, e + 0.1f);
        force.Extraenergy = 1;
        force.energy = 60f;
        Game.Run("press Reserve");
        Assert.InRange(force.energy, 60f, 60.1f);
        force.energy = 40f;
        Game.Run("press Reserve");
        Assert.Equal(100f, force.energy);
        Assert.Equal(0, force.Extraenergy);
        Assert.Equal(0, PlayerPrefs.GetInt("Player_ExtraEnergy", -1));
        force.Extraenergy = 1;
        force.energy = 40f;
        Game.Run("press Reserve");
        Assert.InRange(force.energy, 40f, 40.1f);
        Seconds(0.2f);
        Assert.Equal("Canvas/HUD/ReserveCount: 1", Screen("Canvas/HUD/ReserveCount"));
        Assert.Equal("Canvas/HUD/ReserveBar: [0%]", Screen("Canvas/HUD/ReserveBar"));

        force.energy = 10f; force.RecalcBonus();
        Assert.Equal(0.7f, force.outputbonus, 5);
        force.energy = 80f; force.RecalcBonus();
        Assert.Equal(80f / 85f, force.outputbonus, 5);
        force.energy = 500f; force.RecalcBonus();
        Assert.Equal(1.3f, force.outputbonus, 5);
    }

    [Fact]
    public void RocketDrill_ThrownMinesRecalledAndPickedUp()
    {
        Play();
        var force = Get<PlayerForce>();
        DrillMover drill = Drill;
        GameObject rocket = drill.DrillRocket;
        GameObject dirt = BlockAt(4.5f, -2f);

        Game.Run("press Throw");
        Assert.False(drill.welded);
        Assert.True(rocket.activeSelf);
        Assert.InRange(force.energy, 89.9f, 90f);
        Seconds(0.5f);
        // Stopped a tenth of a unit short of the dirt, mining it.
        Assert.InRange(drill.transform.position.x, 4.1f, 4.16f);
        Assert.True(dirt.GetComponent<TheMiningBlock>().health < 60f);
        for (int i = 0; i < 200 && dirt; i++) Game.Frames(1);
        Assert.False(dirt);
        Seconds(0.1f);
        Assert.True(drill.transform.position.x > 4.16f);

        Game.Run("press Throw");
        Assert.True(drill.canpickup);
        Assert.False(rocket.activeSelf);
        Assert.False(drill.working);
        Vector3 at = drill.transform.position;
        Seconds(0.5f);
        Assert.Equal(at, drill.transform.position);
        Assert.False(drill.welded);

        Hold("D", 1f);
        Assert.True(drill.welded);
        Seconds(1f);
        Assert.Equal(Player.transform.position + new Vector3(1, 0, 0), drill.transform.position);
    }

    [Fact]
    public void Throw_RefusedWithBlockInTheWay_RecalledWhenEnergyRunsOut()
    {
        // Rocket energy at level 100 brings the flight's cost from 2 to 1 a second; the working
        // drill takes 1 more.
        PlayerPrefs.SetInt("Upgrade_Rocket energy_level", 100);
        Play();
        var force = Get<PlayerForce>();
        Hold("D", 1.5f);
        Game.Run("press Throw");
        Assert.True(Drill.welded);
        Assert.Equal(100f, force.energy);

        Hold("A", 0.3f);
        Game.Run("press Throw");
        Assert.False(Drill.welded);
        Assert.InRange(force.energy, 89.9f, 90f);
        Seconds(1f);
        Assert.InRange(force.energy, 87.9f, 88.1f);
        force.energy = 1f;
        Seconds(0.1f);
        Assert.False(Drill.DrillRocket.activeSelf);
        Assert.True(Drill.canpickup);
    }
}
