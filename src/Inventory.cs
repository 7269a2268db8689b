/*
 * Holds the player's items as two parallel lists of names and counts, with a size limit, plus two
 * orb currencies shown in text fields. Start loads counts from PlayerPrefs for each registry item
 * marked to save, and TheSave writes them back when the object is destroyed or the app pauses.
 * AddItem checks space, tells the quest system, stores the item, and turns crystal parts into
 * level progress in GlobalWorld and an orb reward.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;


/// <summary>
/// This script is used to manage the player inventory.
/// </summary>
public class Inventory : MonoBehaviour
{
	private Registry worlditems;//список предметов из реестра
    public GameObject[] Orbobj;
    public GameObject[] DonateOrbs;
    /// <summary>
    /// Spent by GlobalWorld.Research through delorb; loaded in Start and saved in TheSave.
    /// </summary>
    public int orbs;
    public int donateorbs;
	public int total_Inventory_size;// current inventory size after all upgrades
	public int Inventory_size = 100;// total player inventory size in items
	public GameObject Inventory_status_FilledImage;//connect to player inventory filled panel (img component in some prefab)
	
	/// <summary>
	/// item_name and item_count share indexes; entry i of one belongs to entry i of the other.
	/// </summary>
	public List<string> item_name = new List<string>();//inventory items
    public List<int> item_count = new List<int>();// inventory item pscs count
    public int last_calc_count;

    /// <summary>
    /// Each orb change refreshes every linked text field right away.
    /// </summary>
    public void addorb(int _c)
    {
        orbs+=_c;
        UpdateGUIItems();
    }
    public void delorb(int _c)
    {
        orbs-=_c;
        UpdateGUIItems();
    }
    public void adddonateorb(int _c)
    {
        donateorbs+=_c;
        UpdateGUIItems();
    }
    public void deldonorb(int _c)
    {
        donateorbs-=_c;
        UpdateGUIItems();
    }

    void UpdateGUIItems()
    {
        foreach (GameObject t in Orbobj)
        {
            t.GetComponent<TextMeshProUGUI>().text = orbs+"";
        }
        foreach (GameObject t in DonateOrbs)
        {
            t.GetComponent<TextMeshProUGUI>().text = donateorbs+"";
        }
    }

    /// <summary>
    /// Sums all counts, caches the sum and updates the fill bar; the bar's fraction is the sum over
    /// the current capacity, e.g. 50 of 100 gives 0.5.
    /// </summary>
    public int CalcCount()
    {
        int c = 0;

        foreach (int t in item_count)
            c += t;

        last_calc_count = c;//записываем

        if (Inventory_status_FilledImage)//update inventory filled gui element
        {
            Inventory_status_FilledImage.GetComponent<Image>().fillAmount = (float)last_calc_count / total_Inventory_size;
        }

        return c;
    }

    public bool IWandAdd(int count = 1)
    {
        // The new total must stay strictly below capacity: with 98 of 100, adding 1 passes but
        // adding 2 fails, so at most 99 items fit.
        if (CalcCount()+count < total_Inventory_size)
        {
            return true;
        } 
        return false;
    }

    public void AddItem(string itemname, int count = 1)
    {
        // When full, the item is dropped without a signal to the caller.
        if (!IWandAdd(count))
        {
            return;
        }
        bool notFound = true;
        // The quest event fires before the item is stored.
        GetComponent<QuestSystem>().PickupBlockEvent(itemname);
        for (int i = 0; i < item_name.Count; i++)//ищем 
        {
            if (item_name[i] ==  itemname)
            {
                // Every entry with a matching name is increased, so duplicate names would each
                // receive the count.
                item_count[i] += count;
                notFound = false;
            }
        }
        if (notFound)//если не нашли
        {
            item_name.Add(itemname);
            item_count.Add(count);
        }
        CalcCount();

        // Crystal parts are stored first, so the Pickup methods can then remove one again.
        if (itemname == ("crystallpart"))
        {
            GetComponent<GlobalWorld>().PickupBlueCrystall();
            // Random.Range with ints excludes its maximum, so this gives 25–74 orbs and the green
            // crystal 25–49.
            addorb(Random.Range(25,75));
        }

        if (itemname == ("rescrystallpart"))
        {
            GetComponent<GlobalWorld>().PickupGreenCrystall();
            addorb(Random.Range(25,50));
        }
    }

    public bool DelItem(string _itemname, int count = 1)
    {
        // Only the first matching entry is used; a count that reaches 0 stays in the lists, and
        // too few or a missing name returns false.
        for (int i = 0; i < item_name.Count; i++)
        {
            if (item_name[i] ==  _itemname)
            {
                if (item_count[i] >= count)
                {
                    item_count[i] -= count;
                    CalcCount();
                    return true;
                }

                return false;
            }
        }
        return false;
    }

    // Use this for initialization
    void Start ()
    {
        worlditems = GetComponent<Registry>();
        orbs = PlayerPrefs.GetInt("Main_Player_Orbs", 0);
        donateorbs = PlayerPrefs.GetInt("Main_Player_DonateOrbs", 0);

        // Capacity is reset to the base size on every start.
        total_Inventory_size = Inventory_size;
		for (int i = 0; i < worlditems.WorldItems.Count; i++)
        {// поиск всех реестровых данных по предметам
            // Only registry items flagged save are loaded; a missing key loads 0.
            if (worlditems.WorldItems[i].save)
            {
                if (!item_name.Contains(worlditems.WorldItems[i].name))
                {
                    
                    item_name.Add(worlditems.WorldItems[i].name);
                    item_count.Add(PlayerPrefs.GetInt("Resource_Player_"+worlditems.WorldItems[i].name, 0));
                } else
                {
                    // Names already present from the Inspector keep their slot and get the saved
                    // count.
                    item_count[item_name.IndexOf(worlditems.WorldItems[i].name)] = PlayerPrefs.GetInt("Resource_Player_"+worlditems.WorldItems[i].name, 0);
                }
            }
        }
        CalcCount();
        UpdateGUIItems();
    }
	
    void TheSave()
    {
        // Registry, PlayerForce and Skills save before the orbs and items, and PlayerPrefs.Save
        // writes everything at the end.
        GetComponent<Registry>().TheSave();
        GetComponent<PlayerForce>().TheSave();
        GetComponent<Skills>().TheSave();
        PlayerPrefs.SetInt("Main_Player_Orbs", orbs);
        PlayerPrefs.SetInt("Main_Player_DonateOrbs", donateorbs);
        for (int i = 0; i < item_name.Count; i++)
        {
            // Only items the registry marks save are written, matching what Start loads.
            if(GetComponent<Registry>().Try(item_name[i]).save)
                PlayerPrefs.SetInt("Resource_Player_"+item_name[i], item_count[i]);
        }
        PlayerPrefs.Save();
    }
    void OnDestroy()
    {
        TheSave();
    }
    /// <summary>
    /// Saving on pause covers mobile apps being closed from the background, where OnDestroy may not
    /// run.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause)
        {
            TheSave();
        }
    }

    void Update ()
    {

    }
}
