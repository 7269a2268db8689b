// The example host's scenes and prefabs: what the Unity editor would hold, built in code on the
// engine stand-in. Art is a blank placeholder.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the editor would hold. Register makes the shared drop prefab and one prefab
/// for each block, then hands Engine two scene builders that run on each load. Each builder sets
/// the components' public fields directly and registers buttons and sliders with the host, whose
/// press, hold and slider commands find them by object name. A scene that loads again builds fresh
/// objects and registers them once more.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Block puts every block on this layer, and BuildGame turns it into PlayerMove's mask, 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    public const int BlockLayer = 8;

    // Registry's 13 items: name, map letter, English, Russian, health.
    public static readonly (string name, char letter, string eng, string rus, float health)[] Blocks =
    {
        ("dirt", 'd', "Dirt", "Земля", 60f), ("stone", 's', "Stone", "Камень", 100f),
        ("blackstone", 'k', "Black stone", "Чёрный камень", 200f), ("coal", 'c', "Coal", "Уголь", 120f),
        ("glowcrystal", 'g', "Glow crystal", "Светящийся кристалл", 120f), ("ironore", 'i', "Iron ore", "Железная руда", 150f),
        ("silverore", 'v', "Silver ore", "Серебряная руда", 180f), ("uran", 'u', "Uranium", "Уран", 200f),
        ("sapphire", 'p', "Sapphire", "Сапфир", 250f), ("ruby", 'r', "Ruby", "Рубин", 300f),
        ("diamond", 'D', "Diamond", "Алмаз", 400f), ("crystallpart", 'B', "Blue crystal part", "Часть синего кристалла", 100f),
        ("rescrystallpart", 'G', "Green crystal part", "Часть зелёного кристалла", 100f),
    };

    /// <summary>Registers the block prefabs in Resources and the two scenes.</summary>
    public static void Register(Host host)
    {
        // One drop prefab is shared by every block as droppedprefab; its "droppedObj" tag is what
        // Host.Map draws as '*'.
        GameObject drop = new GameObject("Drop", typeof(Rigidbody2D), typeof(SpriteRenderer));
        drop.tag = "droppedObj";
        drop.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        Engine.Prefab(drop);
        // Each block prefab gets a collider, a sprite, the block layer, both names and its health,
        // and is stored under "Blocks/<name>"; for example "Blocks/diamond" has maxhealth 400.
        foreach (var b in Blocks)
        {
            GameObject block = Block(b.name);
            Lang(block, b.eng, b.rus);
            TheMiningBlock mining = block.AddComponent<TheMiningBlock>();
            mining.maxhealth = b.health;
            mining.droppedprefab = drop;
            // Only the glow crystal gets a child Light.
            if (b.name == "glowcrystal") new GameObject("Glow", typeof(Light)).transform.SetParent(block.transform, false);
            Engine.AddResource("Blocks/" + b.name, block);
        }
        // The menu is added first, so Host's LoadScene(0) opens it. Each builder runs on every
        // load, so its objects and host registrations are made afresh each time.
        Engine.AddScene("Menu", () => BuildMenu(host));
        Engine.AddScene("GameScene", () => BuildGame(host));
    }

    /// <summary>
    /// Shared by the block prefabs and the generator's bedrock: each gets a box collider, a sprite,
    /// the block layer and half scale.
    /// </summary>
    static GameObject Block(string name)
    {
        GameObject block = new GameObject(name, typeof(BoxCollider2D), typeof(SpriteRenderer));
        block.layer = BlockLayer;
        block.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        return block;
    }

    static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        // UI children always get a RectTransform first, which Shop and the layout code read
        // through GetComponent<RectTransform>.
        var all = new List<Type> { typeof(RectTransform) };
        all.AddRange(types);
        GameObject go = new GameObject(name, all.ToArray());
        // With worldPositionStays false, the child keeps the local position, rotation and scale it
        // was created with.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// RegLang holds both names; the object is returned so the helpers below can chain.
    /// </summary>
    static GameObject Lang(GameObject go, string eng, string rus)
    {
        RegLang lang = go.AddComponent<RegLang>();
        lang.EngName = eng;
        lang.RusName = rus;
        return go;
    }

    /// <summary>
    /// A label is a UI object with TextMeshProUGUI text and a RegLang that holds both names.
    /// </summary>
    static GameObject Label(GameObject parent, string name, string eng, string rus) =>
        Lang(Child(parent, name, typeof(TextMeshProUGUI)), eng, rus);

    /// <summary>
    /// A number has no RegLang, because game code writes its text directly, as Shop does for Price
    /// and Level.
    /// </summary>
    static GameObject Number(GameObject parent, string name) => Child(parent, name, typeof(TextMeshProUGUI));

    static GameObject Bar(GameObject parent, string name) => Child(parent, name, typeof(Image));

    /// <summary>
    /// The host passes true on press and false on release; only true runs click, so releasing does
    /// nothing.
    /// </summary>
    static GameObject Button(Host host, GameObject parent, string name, string eng, string rus, Action click)
    {
        GameObject go = Label(parent, name, eng, rus);
        host.AddButton(go, down => { if (down) click(); });
        return go;
    }

    /// <summary>
    /// The action gets both states: "hold Up" passes true to move.UP and "release Up" passes false.
    /// </summary>
    static GameObject HoldButton(Host host, GameObject parent, string name, string eng, string rus, Action<bool> hold)
    {
        GameObject go = Label(parent, name, eng, rus);
        host.AddButton(go, hold);
        return go;
    }

    // Build index 0: the main menu, kept across scenes by TheMain.
    static void BuildMenu(Host host)
    {
        GameObject root = Child(null, "TheMainMenu");
        TheMain main = root.AddComponent<TheMain>();
        GameObject pause = Child(root, "PauseMenu");
        Label(pause, "Title", "Main menu", "Главное меню");
        // The object names are what Host's press command matches: "press Play" calls main.Play.
        Button(host, pause, "Play", "Play", "Играть", main.Play);
        Button(host, pause, "Continue", "Continue", "Продолжить", main.CloseMenu);
        Button(host, pause, "Options", "Options", "Настройки", main.OpenOptions);
        Button(host, pause, "ClearSaves", "Clear saves", "Стереть сохранения", main.CLEARSAVES);
        Button(host, pause, "Exit", "Exit", "Выход", main.Exit);
        GameObject options = Child(root, "OptionsMenu");
        Label(options, "SoundLabel", "Sound", "Звук");
        GameObject sound = Child(options, "SoundSlider", typeof(Slider));
        // Each slider callback gets its own slider object; Host has already set that slider's
        // value.
        host.AddSlider(sound, () => main.SoundChange(sound));
        Label(options, "MusicLabel", "Music", "Музыка");
        GameObject music = Child(options, "MusicSlider", typeof(Slider));
        host.AddSlider(music, () => main.MusicChange(music));
        Label(options, "LanguageLabel", "Language: English", "Язык: русский");
        Button(host, options, "PrevLang", "< Language", "< Язык", main.prevLang);
        Button(host, options, "NextLang", "Language >", "Язык >", main.nextLang);
        Button(host, options, "CloseOptions", "Back", "Назад", main.CloseOptions);
        main.PauseMenu = pause;
        main.Options = options;
        // The Menu button sits under the root, outside both panels, so hiding a panel does not
        // hide it.
        main.CloseMenuButton = Button(host, root, "Menu", "Menu", "Меню", main.OpenMenu);
        main.BlackScreen = Child(root, "BlackScreen");
        main.MusicObj = Child(root, "MusicObj", typeof(AudioSource));
        main.SoundObj = Child(root, "SoundObj", typeof(AudioSource));
        // These clip names are what Screen prints on its music line.
        main.Musics = new[] { new AudioClip("Deep theme", 95f), new AudioClip("Crystal caves", 120f), new AudioClip("Quantum hum", 80f) };
        main.themusicmult = 0.5f;
    }

    // Build index 1: the ship, the generator, the start area, the drill, the camera and the UI.
    static void BuildGame(Host host)
    {
        GameObject menu = new GameObject("Menu");
        // Backs the HUD's Pause and Resume buttons.
        Menu pauseMenu = menu.AddComponent<Menu>();

        // The drill comes before the ship, so the ship's upgrades reach its magnet after the
        // magnet's own Start.
        GameObject drill = new GameObject("Drill", typeof(BoxCollider2D), typeof(Rigidbody2D));
        drill.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.9f);
        new GameObject("DrillSprite", typeof(SpriteRenderer)).transform.SetParent(drill.transform, false);
        GameObject effect = new GameObject("DrillEffect", typeof(ParticleSystem));
        effect.transform.SetParent(drill.transform, false);
        GameObject rocket = new GameObject("DrillRocket", typeof(SpriteRenderer));
        rocket.transform.SetParent(drill.transform, false);
        // The rocket sprite starts hidden; DrillMover gets a reference to it below.
        rocket.SetActive(false);
        DrillMover mover = drill.AddComponent<DrillMover>();
        ItemMagnet drillMagnet = drill.AddComponent<ItemMagnet>();
        // The drill's magnet starts at range 0; Skills.UpdateUpgrades later sets its range and
        // speed from the RocketMagnet buffs through UpdateStats.
        drillMagnet.range = 0f;

        GameObject player = new GameObject("Player");
        Registry registry = player.AddComponent<Registry>();
        GlobalWorld world = player.AddComponent<GlobalWorld>();
        Inventory inventory = player.AddComponent<Inventory>();
        PlayerForce force = player.AddComponent<PlayerForce>();
        ItemMagnet magnet = player.AddComponent<ItemMagnet>();
        player.AddComponent<TransferSystem>();
        Skills skills = player.AddComponent<Skills>();
        QuestSystem quests = player.AddComponent<QuestSystem>();
        Shop shop = player.AddComponent<Shop>();
        // Skills.UpdateUpgrades reaches the drill through PlayerMove.MyDrill and its DrillMover
        // and ItemMagnet, so those links are set below, before any frame runs.
        PlayerMove move = player.AddComponent<PlayerMove>();
        player.AddComponent<UpgradeSystem>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        player.AddComponent<SpriteRenderer>();
        magnet.Player = player;
        drillMagnet.Player = player;
        mover.Player = player;
        mover.DrillEffect = effect;
        mover.DrillRocket = rocket;
        move.MyDrill = drill;
        // PlayerMove takes a layer mask, not a layer number.
        move.BlockLayer = 1 << BlockLayer;
        move.speed = 2f;
        GameObject light = new GameObject("ShipLight", typeof(Light));
        light.transform.SetParent(player.transform, false);
        // Skills shows this light only while the "PlayerLight" buff is above 0.
        skills.PlayerLight = light;
        GameObject flame = new GameObject("EngineFlame", typeof(SpriteRenderer));
        flame.transform.SetParent(player.transform, false);
        force.UIFlyingObjectParticle = flame;

        GameObject generator = new GameObject("Generator");
        TheGenerator gen = generator.AddComponent<TheGenerator>();
        // Registry holds the generator object here.
        registry.Gen = generator;
        GameObject bedrock = Block("BedRock");
        gen.BedRock = Engine.Prefab(bedrock);
        gen.CannotMinesizeBlocks = 3f;
        gen.BedrockTOPSize = 3f;
        gen.MiningWidthBlocks = 10f;
        gen.MiningHeightBlocks = 20f;

        GameObject area = new GameObject("StartArea");
        AfterGenPusher pusher = area.AddComponent<AfterGenPusher>();
        pusher.BlocksSize = new Vector2(6f, 3f);
        // The generator gets the start area through this field.
        gen.AfterGenPusher = area;
        new GameObject("SpawnPositione").transform.SetParent(area.transform, false);
        // The spawn point sits at local (1, -0.5) inside the start area.
        area.transform.Find("SpawnPositione").localPosition = new Vector3(1f, -0.5f, 0f);
        GameObject quantum = new GameObject("Quantum generator");
        // TransferSystem looks for this tag. FindGameObjectsWithTag skips inactive objects, so the
        // black hole is a target only once it is shown.
        quantum.tag = "TransferTarget";
        quantum.transform.SetParent(area.transform, false);
        GameObject glow = new GameObject("Sprite", typeof(SpriteRenderer));
        glow.transform.SetParent(quantum.transform, false);
        // Host.Map draws a WorkingGenerator as 'Q', or as 'O' when it is named "The Black Hole!",
        // so this name matters.
        quantum.AddComponent<WorkingGenerator>().SpriteObj = glow;
        GameObject hole = new GameObject("The Black Hole!", typeof(SpriteRenderer));
        hole.tag = "TransferTarget";
        hole.transform.SetParent(area.transform, false);
        hole.transform.localPosition = new Vector3(2.5f, 0f, 0f);
        hole.AddComponent<WorkingGenerator>();
        hole.AddComponent<ItemMagnet>().range = 1.5f;
        // Skills.UpdateUpgrades turns the black hole on when the "blackhole" buff is above 0.
        hole.SetActive(false);
        skills.BlackHoleObj = hole;

        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(3f, -2f, -10f);
        MoveCamera follow = camera.AddComponent<MoveCamera>();
        follow.Player = player;
        follow.minx = 3f;
        // The camera starts at exactly this minimum x and y.
        follow.miny = -2f;

        GameObject canvas = Child(null, "Canvas");
        GameObject hud = Child(canvas, "HUD");
        // Inventory takes arrays, each holding a single number object here.
        inventory.Orbobj = new[] { Number(hud, "Orbs") };
        inventory.DonateOrbs = new[] { Number(hud, "DonateOrbs") };
        inventory.Inventory_status_FilledImage = Bar(hud, "InventoryBar");
        force.UIEnergyFillImage = Bar(hud, "EnergyBar");
        force.UIExtraEnergy = Bar(hud, "ReserveBar");
        force.UIExtraCount = Number(hud, "ReserveCount");
        Button(host, hud, "WorldMap", "World map", "Карта мира", world.Open);
        Button(host, hud, "Quests", "Quests", "Задания", quests.Open);
        // Shop.Set(true) first closes the world map and the quest panel.
        Button(host, hud, "Shop", "Shop", "Магазин", () => shop.Set(true));
        Button(host, hud, "Pause", "Pause", "Пауза", pauseMenu.OpenMenu);
        Button(host, hud, "Resume", "Resume", "Продолжить", pauseMenu.CloseMenu);
        HoldButton(host, hud, "Up", "Up", "Вверх", move.UP);
        HoldButton(host, hud, "Down", "Down", "Вниз", move.DOWN);
        HoldButton(host, hud, "Left", "Left", "Влево", move.LEFT);
        HoldButton(host, hud, "Right", "Right", "Вправо", move.RIGHT);
        HoldButton(host, hud, "Drill", "Drill", "Бурить", mover.UseDrill);
        Button(host, hud, "Throw", "Throw drill", "Бросить бур", mover.ThrowDrill);
        Button(host, hud, "Reserve", "Reserve energy", "Запас энергии", force.UseExtraEnergy);

        GameObject map = Child(canvas, "WorldMap");
        world.UIBgMenu = map;
        world.UIBgContent = Child(map, "Content");
        world.UILoc1 = Label(map, "Location1", "Continent", "Континент");
        world.UILoc2 = Child(map, "Location2");
        Label(world.UILoc2, "text", "???", "???");
        world.LevelAfterOffset = new Vector2(20f, -10f);
        // Template for world map levels. Host's research and go commands look for active items by
        // name among Content's children, and research checks the "res" child.
        GameObject level = Child(world.UIBgContent, "LevelItem");
        level.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 120f);
        Label(level, "level", "level:", "Уровень:");
        Label(level, "Info", "???", "???");
        GameObject res = Child(level, "res");
        Number(res, "price");
        Label(res, "Research", "Research", "Исследовать");
        Label(level, "Go", "Go", "Перейти");
        world.UILevelPrefab = level;
        Button(host, map, "CloseMap", "Close", "Закрыть", world.Close);

        GameObject questPanel = Child(canvas, "QuestPanel");
        quests.MainBg = questPanel;
        quests.UIQuestContent = Child(questPanel, "Content");
        GameObject quest = Child(quests.UIQuestContent, "QuestItem");
        quest.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 80f);
        // The quest name text is one level deeper, at UIQuestName/Text.
        Label(Child(quest, "UIQuestName"), "Text", "", "");
        Label(quest, "UIQustInfo", "", "");
        Label(quest, "UIQuestTargets", "", "");
        quests.UIQuestItemPrefab = quest;
        Button(host, questPanel, "CloseQuests", "Close", "Закрыть", quests.Close);
        GameObject notice = Child(canvas, "QuestNotice");
        notice.GetComponent<RectTransform>().anchoredPosition = new Vector2(-350f, 200f);
        Label(notice, "QuestName", "", "");
        quests.UISubComplete = Label(notice, "Complete", "Quest completed!", "Задание выполнено!");
        quests.UISubUpdate = Label(notice, "Update", "Quest updated", "Задание обновлено");
        // Both notices start hidden.
        quests.UISubComplete.SetActive(false);
        quests.UISubUpdate.SetActive(false);
        quests.UIQuestMessageObject = notice;

        GameObject shopPanel = Child(canvas, "ShopPanel");
        shop.UIShopBg = shopPanel;
        shop.UIShopContent = Child(shopPanel, "Content");
        // Shop.Start reads this template's position as the start offset and hides it. UpdateUI
        // clones it once per shown upgrade and looks up the children below by name. Its Buy label
        // is not a registered button, because Host's buy command calls Shop.Buy directly.
        GameObject item = Child(shop.UIShopContent, "ShopItem");
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 100f);
        Label(item, "Name", "", "");
        Label(item, "Info", "", "");
        Number(item, "Level");
        Number(item, "Price");
        Number(item, "DonatePrice");
        Label(item, "Buy", "Buy", "Купить");
        shop.UIShopItemPrefab = item;
        // Closes through Set(false), which also redraws the list.
        Button(host, shopPanel, "CloseShop", "Close", "Закрыть", () => shop.Set(false));
    }
}
