/*
 * Builds the list of world item types in Awake, each with a spawn chance, a bio value, a
 * bonus-chance range and a prefab loaded from Resources. It sorts the list by chance and hands the
 * entries flagged autogenpush to the sibling GlobalWorld component. The global Level is read from
 * PlayerPrefs in Awake and written back only when TheSave is called. Try looks up an item by exact
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

[System.Serializable]
public class theitem
{
    public string name;
    public float chance;
    public float bio;
    public GameObject Obj;
    public bool autogenpush;
    public bool recyle;
    public bool save;
    public Vector2 MinMaxBonusChances;
    public float bonusratemult;
    public theitem(string _name, float _chance, float _bio, Vector2 _MinMaxBonusChances, float _bonusrate, bool _agpush = false, bool _recyle = true, bool _save = true, string _path = "Blocks/")
    {
        // The prefab path is _path plus the name, so "dirt" with the default path loads
        // Blocks/dirt. A missing asset only logs an error and leaves Obj null; the item is still
        // created.
        Obj = Resources.Load(_path + _name) as GameObject;
        if (!Obj)
        {
            Debug.LogError(_path + _name+" Not found!");
        }
        name = _name;
        chance = _chance;
        autogenpush = _agpush;
        bio = _bio;
        recyle = _recyle;
        save = _save;
        MinMaxBonusChances = _MinMaxBonusChances;
        bonusratemult = _bonusrate;
    }
}

public class Registry : MonoBehaviour
{
    public List<theitem> WorldItems = new List<theitem>();
    
    public GameObject Gen;
    void Awake()
    {
        if (!Gen)
        {
            Debug.LogError("NO GENERATOR OBJ");
        }
        
        Level = PlayerPrefs.GetInt("GLOBAL_LEVEL",0);
        
        WorldItems.Add(new theitem("dirt",30,4f,new Vector2(0,12),40F,true));
        WorldItems.Add(new theitem("stone",90,2f,new Vector2(11,40), 6F,true));
        WorldItems.Add(new theitem("blackstone",0.1f,25,new Vector2(40,110), 0.6f,true));
        WorldItems.Add(new theitem("coal",0.05f,50,new Vector2(11,60), 0.06f,true));
        WorldItems.Add(new theitem("glowcrystal",0.08f,90,new Vector2(20,80), 0.1f,true));
        WorldItems.Add(new theitem("ironore",0.033f,50f,new Vector2(25,75), 0.04f,true));
        WorldItems.Add(new theitem("silverore",0.022f,100,new Vector2(60,90), 0.05f,true));
        WorldItems.Add(new theitem("uran",0.03f,100,new Vector2(40,70), 0.06f,true));
        WorldItems.Add(new theitem("sapphire",0.03f,500f,new Vector2(50,95), 0.04f,true));
        WorldItems.Add(new theitem("ruby",0.015f,1999f,new Vector2(60,95), 0.02f,true));
        
        WorldItems.Add(new theitem("diamond",0.011f,2999, new Vector2(80,98),0.01f,true));
        
        WorldItems.Add(new theitem("crystallpart", 0.03f,0 ,new Vector2(0,0),2f, false,false,false));
        WorldItems.Add(new theitem("rescrystallpart", 0.03f,0 ,new Vector2(0,0),2f, false,false,false));
        
        // OrderBy is ascending and stable, so the rarest items come first (diamond at 0.011, then
        // ruby at 0.015). Ties such as uran and sapphire at 0.03 keep their insertion order.
        WorldItems = WorldItems.OrderBy(x => x.chance).ToList();
        
        List<theitem> gen_push = new List<theitem>();

        foreach (var i in WorldItems)
        {
            if(i.autogenpush) gen_push.Add(i);
        }

        // Only the eleven autogenpush entries reach GlobalWorld, in sorted order. The two crystal
        // part entries stay reachable through WorldItems and Try.
        GetComponent<GlobalWorld>().ItemList = gen_push;
    }
    
    public void TheSave()
    {
        PlayerPrefs.SetInt("GLOBAL_LEVEL",Level);
    }

    public int Level;

    void Start()
    {
        
    }

    /// <summary>
    /// Searches the sorted list linearly and returns the first exact, case-sensitive match. An
    /// unknown name logs an error and returns null, so callers must handle null.
    /// </summary>
    public theitem Try(string name)
    {
        foreach (var t in WorldItems)
        {
            if (t.name == name)
            {
                return t;
            }
        }
        
        Debug.LogError("Warning Block Error "+name);
        return null;
    }
}
