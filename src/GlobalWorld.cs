/*
 * Builds two locations of ten mining levels each, stores whether each level is researched or
 * completed in PlayerPrefs, and shows the unlocked levels as a grid of buttons in a menu. Awake
 * reads the saved current Level and builds both locations. Start then scales the generator's
 * mining area for that level and passes it the item list with adjusted chances through
 * AfterGWInit. Level buttons are named with their level id, which Research and GoToTheNewLevel
 * parse back from the object they receive. Inventory calls the two Pickup methods when a crystal
 * part is collected. Choosing a level saves it and reloads the scene, so the whole setup runs
 * again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using TMPro;

public class GlobalWorld : MonoBehaviour
{
    /// <summary>
    /// Whether the level menu is shown; Open flips it and Close forces it off.
    /// </summary>
    bool opened = false;
    public GameObject UIBgMenu;
    public GameObject UIBgContent;
    public GameObject UILoc1;
    public GameObject UILoc2;
    public GameObject UILevelPrefab;

    /// <summary>
    /// Buttons created by UpdateUI; GOClear destroys them before every rebuild so old buttons do
    /// not pile up.
    /// </summary>
    List<GameObject> SpawnedPrefabs = new List<GameObject>();

    /// <summary>
    /// LevelOffset is the prefab's own local position, read in Start; every button is placed
    /// relative to it.
    /// </summary>
    Vector2 LocOffset, LevelOffset;
    public Vector2 LocAfterOffset, LevelAfterOffset;

    public List<Location> Locations = new List<Location>();//все локации
    [System.NonSerialized] public List<theitem> ItemList = new List<theitem>();//дубликат предметов

    /// <summary>
    /// Passed to each new TheLevel and used in its PlayerPrefs keys; it runs 0–9 for location 1,
    /// then jumps to 100, so location 2 uses 100–109.
    /// </summary>
    int totallevelscounter = 0; //счетчик всех уровней
    public int Level = 0;//текущий уровень
    void Awake ()
    {
        // With no saved value Level stays 0, which is the counter given to the first level of
        // location 1.
        Level = PlayerPrefs.GetInt("GW_Level", Level);
        // InitFirstLoc must run first, because it leaves the counter at 100 for InitDoubleLoc to
        // continue from.
        InitFirstLoc();
        InitDoubleLoc();
    }

    void Start()
    {
        // This must be read before Close, because Close calls UpdateUI, which places buttons from
        // LevelOffset; the prefab is then hidden so only clones show.
        LevelOffset = UILevelPrefab.GetComponent<RectTransform>().localPosition;
        UILevelPrefab.SetActive(false);
        Close();
        TheLevel t = SearchById(Level);
        if (t != null)
        { 
            // The int cast truncates, e.g. 40 blocks × 1.33 gives 53.2, which becomes 53.
            GetComponent<Registry>().Gen.GetComponent<TheGenerator>().MiningWidthBlocks = (int)(GetComponent<Registry>().Gen.GetComponent<TheGenerator>().MiningWidthBlocks * t.miningareamult);
            GetComponent<Registry>().Gen.GetComponent<TheGenerator>().MiningHeightBlocks = (int)(GetComponent<Registry>().Gen.GetComponent<TheGenerator>().MiningHeightBlocks * t.miningareamult);
        }

        // The generator receives the same list objects after their chances and hp multipliers have
        // been changed in place.
        GetComponent<Registry>().Gen.GetComponent<TheGenerator>().AfterGWInit(ProccessGenerateLevelChances(ItemList));
    }

    /// <summary>
    /// Reads the saved flags for the current counter, e.g. key "GW_Level_3_IsRes"; a missing key
    /// gives 0, so the level starts neither researched nor completed. Research and the Pickup
    /// methods write these keys with the level id, so the two must match.
    /// </summary>
    TheLevel GenerateLayerLevel(float _mp, List<string> _s, List<float> _i, List<float> _hpmult, List<bool> _b, float _minezonemult, float totalhp = 1f)
    {
        bool r = PlayerPrefs.GetInt("GW_Level_"+totallevelscounter+"_IsRes", 0) == 1;
        bool c = PlayerPrefs.GetInt("GW_Level_"+totallevelscounter+"_IsComp", 0) == 1;
        return new TheLevel(totallevelscounter, r, c, _mp, _s, _i, _hpmult,_b, _minezonemult, totalhp);
    }

    void InitFirstLoc()//локация 1
    {
        List<TheLevel> Levels = new List<TheLevel>();
        // Each level gets nine parallel entries (name, chance multiplier, hp multiplier, whether
        // to show in the menu info) in the same order.
        for (int z=0; z<10; z++)
        {
            List<string> name = new List<string>();
            List<float> chance = new List<float>();
            List<float> totalhpmult = new List<float>();
            List<bool> showinfo = new List<bool>();
            int i = z+1;
            //уголь
            name.Add("coal");
            // Coal rises over the first four levels: z=0 gives 1+1×1.7=2.7, z=3 gives 7.8, and
            // from z=4 it is 1.
            chance.Add(z >= 0 && z < 4 ? 1 + i * 1.7f : 1);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //железо
            name.Add("ironore");
            chance.Add(z >= 0 && z < 9 ? 1 + i *  1.7f : 1);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //серебро
            name.Add("silverore");
            // Silver gives 0.76 at z=0, 0.8 at z=1 (z>1 fails), i×1.15 for z=2–7 (z=2 gives 3.45),
            // and 0.8 again for z=8–9.
            chance.Add(z == 0 ? 0.76f : z > 1 && z < 8 ?  i *  1.15f : 0.8f);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //сапфирит
            name.Add("sapphire");
            chance.Add(z == 0 ? 0.7f : z > 4 && z <= 10 ? (i-3) *  1f : 0.8f);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //рубин
            name.Add("ruby");
            chance.Add(z == 0 ? 0.6f : z > 6 && z <= 10 ? 0.7f +i *  0.35f : 0.8f);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //алмаз
            name.Add("diamond");
            chance.Add(z == 0 ? 0.5f : z > 8 && z <= 10 ? 1f +i *  0.25f : 1);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //уран
            name.Add("uran");
            chance.Add(z == 0 ? 0.5f : z > 6 && z <= 10 ? 1f +i *  0.25f : 1);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //чернь камень
            name.Add("blackstone");
            // Blackstone grows linearly: 0 at the first level, 36 at the last.
            chance.Add(4*z);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //земля
            name.Add("dirt");
            chance.Add(1);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //Создаем локацию
            Levels.Add(GenerateLayerLevel(z > 5 ? 2 : 1, name, chance, totalhpmult, showinfo, 1f+z*0.11f, 1f+z*0.25f));
            totallevelscounter ++;
        }
        // Location 2 therefore starts at counter 100, whatever the loop count above.
        totallevelscounter = 100;
        Locations.Add(new Location(Levels));
    }
    void InitDoubleLoc()//локация 2
    {
        List<TheLevel> Levels = new List<TheLevel>();
        for (int d=0; d<10; d++)
        {
            List<string> name = new List<string>();
            List<float> chance = new List<float>();
            List<float> totalhpmult = new List<float>();
            List<bool> showinfo = new List<bool>();
            int i = d+1;
            //уголь
            name.Add("coal");
            chance.Add(d >= 0 && d < 4 ? 1 + i * 1.7f : 1);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //железная руда
            name.Add("ironore");
            chance.Add(d >= 0 && d < 9 ? 1 + i *  1.1f : 1);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //серебряная руда
            name.Add("silverore");
            chance.Add(d >= 0 && d < 9 ? 1.6f + i *  1.45f : 1);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //сапфирит
            name.Add("sapphire");
            chance.Add(d == 0 ? 1.2f : d > 1 && d <= 10 ? i *  1f : 1.65f);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //рубин
            name.Add("ruby");
            chance.Add(d == 0 ? 1.2f : d > 2 && d <= 10 ? 0.8f +i *  0.4f : 1.55f);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //алмаз
            name.Add("diamond");
            chance.Add(d == 0 ? 0.5f : d > 8 && d <= 10 ? 1f +i *  0.25f : 1);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //уран
            name.Add("uran");
            chance.Add(d == 0 ? 1f : d > 5 && d <= 10 ? 1f +i *  0.3f : 1.5f);
            showinfo.Add(true);
            totalhpmult.Add(1f);
            //чернь камень
            name.Add("blackstone");
            chance.Add(5*d);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //земля
            name.Add("dirt");
            chance.Add(1);
            showinfo.Add(false);
            totalhpmult.Add(1f);
            //Создаем локацию
            Levels.Add(GenerateLayerLevel(d > 5 ? 4 : 3, name, chance, totalhpmult, showinfo, 1f + d*0.15f, 1f+d*0.35f));
            totallevelscounter ++;
        }
        Locations.Add(new Location(Levels));
    }

    void GOClear()//очищение объектов
    {
        for (int i=0; i<SpawnedPrefabs.Count; i++)
        {
            // Entries can already be destroyed elsewhere, so nulls are skipped before the list is
            // emptied.
            if (SpawnedPrefabs[i] != null)
            {
                Destroy(SpawnedPrefabs[i]);
            }
        }
        SpawnedPrefabs.Clear();
    }
    //В UI отображать инфо о минерале
    string[] UIGetMineralChances(int _id)
    {
        // Returned unchanged, two empty strings, when the id is unknown or the level has no
        // blocks.
        string[] a ={string.Empty,string.Empty};
        TheLevel tl =  SearchById(_id);
        Registry r = GetComponent<Registry>();
        if (tl != null && tl.blockname.Count > 0)
        {
            string a1 = string.Empty;
            string a2 = string.Empty;
            for (int i=0; i<tl.blockname.Count; i++)
            {
                theitem item = r.Try(tl.blockname[i]);
                // g compared with item.chance is effectively the level's multiplier, e.g. 3.45 is
                // above 2× but not 4×, so it is rated "+".
                float g = tl.blockmult[i] * item.chance;
                string str = g > item.chance*15f ? "+++++" :
                        g > item.chance * 10f ? "++++" : 
                        g > item.chance*7f ? "+++" : 
                        g > item.chance * 4f ? "++" : 
                        g > item.chance * 2f ? "+" : "-";
                if (tl.showinfo[i])
                {
                    // Only flagged ores that differ clearly from their base chance are listed,
                    // above 2× or below 0.5×; a multiplier of 1 is hidden. A base chance of 0
                    // fails both tests.
                    if (g > item.chance * 2f || g <item.chance * 0.5f)
                    {
                        a1 += item.Obj.GetComponent<RegLang>().EngName + "("+str+")\n";
                        a2 += item.Obj.GetComponent<RegLang>().RusName + "("+str+")\n";
                    }
                }
            }
            // English text first, Russian second, the same order as the other UpdateLang arrays
            // here.
            a = new[] {a1, a2};
        }
        return a;
    }
    //Вернуть gameobject со стилизацией под levelid
    GameObject SpawnUIObjectWithStyle(int _level, TheLevel id, Vector2 xy)
    {
        GameObject go = Instantiate(UILevelPrefab, UIBgContent.transform);
        go.SetActive(true);
        // The name carries the level id so that Research and GoToTheNewLevel can find the level
        // with int.Parse.
        go.name = id.id+"";
        go.GetComponent<RectTransform>().localPosition = new Vector3(LevelOffset.x+xy.x, LevelOffset.y+xy.y,0);
        go.transform.Find("level").gameObject.GetComponent<RegLang>().UpdateLang(new[] { "level:"+_level, "Уровень:"+_level});
        if (id.isresearched)
        {
            go.transform.Find("Info").gameObject.GetComponent<RegLang>().UpdateLang(UIGetMineralChances(id.id));
            go.transform.Find("Info").gameObject.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Left;
            go.transform.Find("res").gameObject.SetActive(false);
        }
        else
        {
            go.transform.Find("Info").gameObject.GetComponent<RegLang>().UpdateLang(new[] {"???", "???"});
            // Unresearched levels show "???" and the research price computed by
            // GetResearchTotalMoney.
            go.transform.Find("res").Find("price").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty+GetResearchTotalMoney(id.id);
        }
        return go;
    }

    void UpdateUI()//Обновление инфо
    {
        GOClear();
        int maxsize = 0;
        int level = 0;
        // The quest system is notified before the buttons are rebuilt.
        GetComponent<QuestSystem>().LevelUpdateInfoEvent();
        if (Locations.Count > 0)
        {
            for (int k = 0; k < Locations.Count; k++)
            {
                level = 0;
                // Every location after the first unlocks only when the last level of location 0 is
                // completed.
                if (k == 0 || Locations[0].Levels[Locations[0].Levels.Count - 1].iscompleted)
                {
                    for (int i = 0; i < Locations[k].Levels.Count; i++)
                    {
                        // Inside a location, a level appears only if it is the first or the one
                        // before it is completed, so progress reveals levels one at a time.
                        if (i == 0 || Locations[k].Levels[i - 1].iscompleted)
                        {
                            level++;
                            // Column k moves right by prefab width plus LevelAfterOffset.x; row i
                            // moves down by prefab height and shifts by LevelAfterOffset.y per
                            // row.
                            SpawnedPrefabs.Add(SpawnUIObjectWithStyle(i + 1, Locations[k].Levels[i],
                                new Vector2((UILevelPrefab.GetComponent<RectTransform>().sizeDelta.x + LevelAfterOffset.x) * k,
                                    -UILevelPrefab.GetComponent<RectTransform>().sizeDelta.y * i + LevelAfterOffset.y * i)));
                        }
                    }
                }
                if (level > maxsize)
                {
                    maxsize = level;
                }
            }
        }

        // The second location's label stays "???" until location 1 is finished.
        if (!Locations[0].Levels[Locations[0].Levels.Count-1].iscompleted)
        {
            UILoc2.transform.Find("text").GetComponent<RegLang>().UpdateLang(new[] {"???", "???"});
        }
        else
        {
            UILoc2.transform.Find("text").GetComponent<RegLang>().UpdateLang(new[] {"Restricted area", "Запрещенная зона"});
        }

        UIBgContent.GetComponent<RectTransform>().offsetMax = new Vector2(UIBgContent.GetComponent<RectTransform>().offsetMax.x,0f);

        // Content height grows with the longest visible column, e.g. height 100,
        // LevelAfterOffset.y 10 and 3 rows give 500+90×3=770, so offsetMin.y is −770; it is never
        // less than 200.
        UIBgContent.GetComponent<RectTransform>().offsetMin = new Vector2(UIBgContent.GetComponent<RectTransform>().offsetMin.x, -Mathf.Max(200,500 + (UILevelPrefab.GetComponent<RectTransform>().sizeDelta.y-LevelAfterOffset.y) * maxsize));//высота
    }

    /// <summary>
    /// Changes the passed items themselves and returns the same list; if the current Level has no
    /// match, nothing changes.
    /// </summary>
    List<theitem> ProccessGenerateLevelChances(List<theitem> items)//возвращает список предметов с измененным шансом
    {
        //добавляем шанс добычи
        TheLevel l = SearchById(Level);
        if (l != null)
        {
            if (items.Count > 0)
            {
                foreach (theitem i in items)
                {
                    // Every item gets the level's hp multiplier, even ones the level does not
                    // list.
                    i.Obj.GetComponent<TheMiningBlock>().hpmult = l.totalmult;
                    for (int m = 0; m < l.blockname.Count; m++)
                    {
                        if (i.name == l.blockname[m])
                        {
                            // Listed items get the level's full multiplier once researched and
                            // half of it before, e.g. 4 becomes ×2.
                            i.chance *= l.isresearched ? l.blockmult[m] : l.blockmult[m]/2f;
                        }
                    }
                }
            }
        }
        return items;
    }

    public void Open()
    {
        // Open acts as a toggle, so pressing the same button again closes the menu.
        opened = !opened;
        ChangeState();
    }
    public void Close()
    {
        opened = false;
        ChangeState();
    }
    void ChangeState()
    {
        if (opened)
        {
            // The shop and quest panels are hidden only when opening, so two panels are never open
            // together.
            GetComponent<Shop>().Set(false);
            GetComponent<QuestSystem>().Close();
        }
        UIBgMenu.SetActive(opened);
        // The buttons are rebuilt on every open and close.
        UpdateUI();
    }

    public void Research(GameObject _author)
    {
        TheLevel t = SearchById(int.Parse(_author.name));
        if (t != null)
        {
            // Research needs the level unresearched and enough orbs, e.g. a cost of 10 with 9 orbs
            // does nothing.
            if (!t.isresearched && GetComponent<Inventory>().orbs >= GetResearchTotalMoney(t.id))
            {
                GetComponent<Inventory>().delorb(GetResearchTotalMoney(t.id));
                t.isresearched = true;
                // Saved under the key GenerateLayerLevel reads, so the state is restored when the
                // scene loads again.
                PlayerPrefs.SetInt("GW_Level_"+t.id+"_IsRes", 1);
                UpdateUI();
            }
        }
    }

    public void GoToTheNewLevel(GameObject _author)
    {
        TheLevel t = SearchById(int.Parse(_author.name));
        if (t != null)
        {
            Level = t.id;
            PlayerPrefs.SetInt("GW_Level", Level);
            Scene scene = SceneManager.GetActiveScene();
            // Reloading the active scene runs Awake and Start again with the new Level, so the
            // generator is rebuilt for it.
            SceneManager.LoadScene(scene.buildIndex);
        }
    }

    int GetResearchTotalMoney(int _id)
    {
        int final = 0;
        TheLevel t = SearchById(_id);
        if (t != null)
        {
            // (int) truncates the cost; an unknown id costs 0.
            final = (int)(5f * t.researchmult);
        }
        return final;
    }
    /// <summary>
    /// Linear search through all locations; returns the first level with the id, or null.
    /// </summary>
    TheLevel SearchById(int _id)
    {
        foreach (Location i in Locations)
        {
            foreach(TheLevel j in i.Levels)
            {
                if (j.id == _id)
                {
                    return j;
                }
            }
        }
        return null;
    }
    //Уровень пройден??
    public bool IsCompleatedLevel()
    {
        // An unknown Level counts as not completed.
        var t = SearchById(Level);
        if (t != null)
        {
            return t.iscompleted;
        }
        return false;
    }
    //Уровень исследован?
    public bool IsResearchedLevel()
    {
        var t = SearchById(Level);
        if (t != null)
        {
            return t.isresearched;
        }
        return false;
    }

    public void PickupBlueCrystall()
    {
        // Called from Inventory.AddItem right after the crystal part was stored, so one part is
        // removed again.
        GetComponent<Inventory>().DelItem("crystallpart");//удаляем синий кристал
        TheLevel t = SearchById(Level);
        if (t != null)
        {
            t.iscompleted = true;//уровень завершен
            PlayerPrefs.SetInt("GW_Level_"+Level+"_IsComp", 1);//пишем в сохранение
        }
    }

    public void PickupGreenCrystall()
    {
        GetComponent<Inventory>().DelItem("rescrystallpart");//удаляем зеленый кристал
        TheLevel t = SearchById(Level);
        if (t != null)
        {
            t.isresearched = true;//Локация исследована
            PlayerPrefs.SetInt("GW_Level_"+Level+"_IsRes", 1);//пишем в сохранение
        }
    }
}
