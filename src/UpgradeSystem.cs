/*
 * Holds every purchasable upgrade, keyed by the first entry of each upgrade's name array, with
 * levels persisted in PlayerPrefs under Upgrade_<name>_level. Start builds the list through
 * InitTheUpgrades, which reads each saved level, and then calls tellall. tellall turns the summed
 * buffs of owned levels into stat values on sibling components and on generators tagged
 * TransferTarget. AddUpgrade raises a level through SetUpgradeLevel, which clamps the level, saves
 * it and calls tellall again. The price methods and CheckReq answer queries from the current
 * levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

public class UpgradeSystem : MonoBehaviour
{
    /// <summary>
    /// Filled only in Start, so lookups made earlier find nothing.
    /// </summary>
    public List<Upgrade> TheUpgrades = new List<Upgrade>();

    /// <summary>
    /// Returns whether the upgrade named _name has reached minlevel, counting an equal level as
    /// reached. An empty name passes, and so does an unknown one after logging, so an unmatched
    /// requirement never blocks. For example, CheckReq("Generator rotors", 5) is false at level 4
    /// and true from level 5.
    /// </summary>
    public bool CheckReq(string _name, int minlevel)
    {
        if (_name == String.Empty) return true;

        Upgrade u = GetUpgrade(_name);
        if (u == null)
        {
            Debug.LogError("Crash = no upgrade");
            return true;
        }

        foreach (var upgrade in TheUpgrades)
        {
            if (upgrade.name[0] == _name)
            {
                if (upgrade.cur_level >= minlevel)
                {
                    return true;
                }
                else return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts the upgrade at the level saved under Upgrade_ plus the first name plus _level, or at
    /// 0, without clamping to _max_levels. The arguments reach Upgrade in a different order from
    /// this signature: the donate orbs price moves ahead of the price multiplier, and the buff list
    /// follows the donate multiplier.
    /// </summary>
    void AddUniquieUpgrade(string[] _name,string[] _info, int _max_levels , int _orbs_price  , float _price_mult, int _category,
                    List<TheBuff> _bf = null,int _donateorbs_price = 0,int _startdonatepaylvl = -1,float _donatemp = 0, bool _drawinshop = true, string _reqn = "", int _reqlv = 0)
    {
        TheUpgrades.Add(new Upgrade(_name, _info, PlayerPrefs.GetInt("Upgrade_" + _name[0] + "_level", 0),  
            _max_levels, _orbs_price,_donateorbs_price, _price_mult, _category,_startdonatepaylvl,_donatemp,_bf,_drawinshop,_reqn,_reqlv));
    }
    
    /// <summary>
    /// For every upgrade above level 0 that has a buff list, adds count × level × levelmp for each
    /// buff whose name matches exactly, and returns 0 for unknown names. Example: Generator rotors
    /// at level 4 gives 1 × 4 × 0.5 = 2 genmatterspeed, and Quantum rotors at level 1 adds 5 × 1 ×
    /// 5 = 25, for a total of 27.
    /// </summary>
    public float GetTotalBuff(string name)
    {
        float result = 0;
        for (int i = 0; i < TheUpgrades.Count; i++)
        {
            // The null check covers upgrades whose Buffs is null; Energy crystal is added with no
            // buff list.
            if (TheUpgrades[i].cur_level > 0 && TheUpgrades[i].Buffs != null)
            {
                foreach (var bf in TheUpgrades[i].Buffs)
                {
                    if (bf.name == name)
                    {
                        result += bf.count * (TheUpgrades[i].cur_level * bf.levelmp);
                    }
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// Matches only name[0], the English entry in InitTheUpgrades, and returns the first match, so
    /// first names must be unique.
    /// </summary>
    public Upgrade GetUpgrade(string _name)
    {
        foreach (var upgrade in TheUpgrades)
        {
            if (upgrade.name[0] == _name)
            {
                return upgrade;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds each total from its base value, so repeated calls don't stack bonuses. Every
    /// component here is fetched with GetComponent and must sit on this GameObject. Each
    /// GetTotalBuff call walks all upgrades.
    /// </summary>
    void tellall()
    {
        GetComponent<Skills>().UpdateUpgrades();
        
        // Generators are found by tag on each call, so one spawned later gets no update until
        // tellall runs again; each tagged object must carry WorkingGenerator.
        GameObject[] GenProcces = GameObject.FindGameObjectsWithTag("TransferTarget");
        foreach (var i in GenProcces)
        {
            i.GetComponent<WorkingGenerator>().UpdateBuffs(GetTotalBuff("genmatterspeed"),GetTotalBuff("genproduce"));
        }
        GetComponent<TransferSystem>().transferbonusrange = GetTotalBuff("transferrange");
        GetComponent<TransferSystem>().transferbonusspeed = GetTotalBuff("transferspeed");
        GetComponent<PlayerForce>().genregenbuff = GetTotalBuff("transferregen");
        GetComponent<PlayerForce>().regenbuff = GetTotalBuff("shipenergyregen") + GetTotalBuff("passiveregen");
        GetComponent<PlayerForce>().total_maxenergy = GetComponent<PlayerForce>().maxenergy + (GetTotalBuff("shipenergy"));
        GetComponent<PlayerMove>().speedbonus = GetTotalBuff("speed");
        GetComponent<ItemMagnet>().UpdateStats((int)GetTotalBuff("itemmagnet"), GetTotalBuff("itemmagnetrange"),GetTotalBuff("itemmagnetspeed"));
        // The bonus is truncated: Ship capacity alone at level 2 gives 3 × 2 × 1.2 = 7.2, so 7
        // slots are added.
        GetComponent<Inventory>().total_Inventory_size = GetComponent<Inventory>().Inventory_size +((int)GetTotalBuff("shipinventory"));
    }

    /// <summary>
    /// Clamps the level to max_levels, so a request for 20 on a 15-level upgrade stores 15, while
    /// negative levels pass through unchanged. The save key matches the one AddUniquieUpgrade
    /// reads, because name is the first entry that GetUpgrade matched.
    /// </summary>
    void SetUpgradeLevel(string name, int level)
    {
        if (GetUpgrade(name) == null)
        {
            Debug.LogError("ERROR = NO UPGRADE WITH THIS NAME - " + name);
            return;
        }

        int uplevel = Mathf.Min(GetUpgrade(name).max_levels, level);
        GetUpgrade(name).cur_level = uplevel;
        PlayerPrefs.SetInt("Upgrade_"+name+"_level", uplevel);
        
        tellall();
    }

    /// <summary>
    /// Returns -1 for an unknown name, and the price grows linearly with the base price as its
    /// floor. With orbs_price 8 and multiplier 1.79, levels 0, 1 and 3 cost 8, 14 (from 14.32) and
    /// 42 (from 42.96).
    /// </summary>
    public int GetBuyPrice(string name)
    {
        Upgrade u = GetUpgrade(name);

        if (u == null) return -1;

        if (name == "Energy crystal")
        {
            return u.orbs_price;
        }
        
        return (int) (u.orbs_price * Mathf.Max(1,u.price_multiplier * u.cur_level));
    }
    
    /// <summary>
    /// Returns -1 for an unknown name and 0 while the level is below donateorbs_startprice. With
    /// price 1, start level 5 and multiplier 1.15, level 4 gives 0 and level 5 gives 5.75,
    /// truncated to 5.
    /// </summary>
    public int GetDonatePrice(string name)
    {
        Upgrade u = GetUpgrade(name);

        if (u == null) return -1;

        if (name == "Energy crystal")
        {
            return u.donateorbs_price;
        }
        
        return (int) ((u.cur_level >= u.donateorbs_startprice) ? u.donateorbs_price * Mathf.Max(1,u.donateorbs_multiplier * u.cur_level) : 0);
    }

    /// <summary>
    /// Returns false for an unknown name or one already at max_levels, and makes no price or
    /// CheckReq test. Energy crystal changes no level: it adds one to Extraenergy, refuses once
    /// that reaches 10, and saves the count.
    /// </summary>
    public bool AddUpgrade(string name)
    {
        if (GetUpgrade(name) != null)
        {
            if (name == "Energy crystal")
            {
                if (GetComponent<PlayerForce>().Extraenergy >= 10) return false;
                GetComponent<PlayerForce>().Extraenergy += 1;
                PlayerPrefs.SetInt("Player_ExtraEnergy", GetComponent<PlayerForce>().Extraenergy);
                return true;
            }
            else
            {
                if (GetUpgrade(name).cur_level < GetUpgrade(name).max_levels)
                {
                    SetUpgradeLevel(name, GetUpgrade(name).cur_level+1);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reuses one scratch list t for buffs. Each call passes a copy made with new
    /// List&lt;TheBuff&gt;(t), so the next Clear doesn't empty buffs already handed over.
    /// Requirement names must exactly match some upgrade's first name.
    /// </summary>
    void InitTheUpgrades()
    {
        List<TheBuff> t = new List<TheBuff>();
        t.Clear();
        t.Add(new TheBuff("genmatterspeed",1f,0.5f));
        AddUniquieUpgrade(new []{"Generator rotors","Роторы генератора"},new []{"Increases the rate of splitting matter.", "Увеличивает Скорость ращепления материи."}, 10,8,1.79f,0,new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("genmatterspeed",5f,5f));
        // Registered with orbs price 0, so GetBuyPrice returns 0, and with donate price 50. It
        // names Generator rotors at level 5 as its requirement.
        AddUniquieUpgrade(new []{"Quantum rotors","Квантовые роторы"},new []{"Increases the rate of splitting matter.", "Увеличивает Скорость ращепления материи."}, 1,0,0,0,new List<TheBuff>(t),50,0,1f,true,"Generator rotors",5);
        
        
        t.Clear();
        t.Add(new TheBuff("transferrange",0.5f,1.15f));
        AddUniquieUpgrade(new []{"Quantum generator range","Радиус квантового генератора"}, new []{"Increase the quantum generator range.", "Увеличивает радиус работы квантового генератора."},15,5,3.36f,0,new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("transferrange",5f,2f));
        AddUniquieUpgrade(new []{"Quantum generator range tower","Станция передачи генератора"}, new []{"Increase the quantum generator range.", "Увеличивает радиус работы квантового генератора."},3,0,1,0,new List<TheBuff>(t),10,0,2f,true,"Quantum generator range",10);
        
        t.Clear();
        t.Add(new TheBuff("transferregen",1.1f,0.5f));
        AddUniquieUpgrade(new []{"Charging station","Подзарядочная станция"}, new []{"Passive recharge nearby ship.","Пассивно заряжает корабль поблизости."}, 10,15,1.8f,0,new List<TheBuff>(t));
        
        t.Clear();
        // Each buff counts separately, so level 1 adds 2 transferregen, 2.5 transferrange and 0.45
        // genproduce.
        t.Add(new TheBuff("transferregen",2f,1f));
        t.Add(new TheBuff("transferrange",2.5f,1f));
        t.Add(new TheBuff("genproduce",1.5f,0.3f));
        AddUniquieUpgrade(new []{"Advanced quantum generator","Улучшеный квантовый генератор"}, new []{"Improves the generator and unlocks new quantum generator enhancements.",
            "Улучшает генератор и открывает новые улучшения квантового генератора."}, 1,100,1,0,new List<TheBuff>(t),5,0,1f,true,"Generator rotors",3);

        //Enhance Transfer Station
        
        t.Clear();
        t.Add(new TheBuff("genproduce",1.1f,0.5f));
        AddUniquieUpgrade(new []{"Improved item recycling","Улучшенная схема переработки предметов"}, 
            new []{"Increases the amount of matter per biomass.","Увеличивает количество материи за биомассу."}, 15,40,1.44f,0,new List<TheBuff>(t),0,0,0,true,"Advanced quantum generator",1);
        
        //Enhance
        
        t.Clear();
        t.Add(new TheBuff("speed", 0.3f,0.5f));
        AddUniquieUpgrade(new []{"Flying speed","Скорость полета"}, new []{"Increases the flying speed.","Увеличивает скорость полета."},15,10,1.35f,1, new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("itemmagnetrange",1f,1f));
        AddUniquieUpgrade(new []{"Item magnet range","Радиус магнита предметов"}, new []{"Increases the radius on which the magnet works on items.","Увеличивает радиус на который работает магнит для предметов."},10,10,1.75f,1, new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("itemmagnetspeed",1f,1f));
        AddUniquieUpgrade(new []{"Item magnet force","Сила магнита предметов"}, new []{"Increases the force on which the magnet works on items.","Увеличивает силу на который работает магнит для предметов."},10,8,1.47f,1, new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("itemmagnet",1f,1f));
        AddUniquieUpgrade(new []{"Add a new magnet","Добавить новый магнит"}, new []{"Add the new item magnet.","Добавляет новый магнит на корабль."},5,25,1.5f,1, new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("transferspeed",1.1f,0.4f));
        AddUniquieUpgrade(new []{"Matter transfer","Передача материи"}, new []{"Increases matter transfer speed.","Увеличивает скорость передачи материи."},15,20,1.32f,1, new List<TheBuff>(t));
        
        t.Clear();
        t.Add(new TheBuff("transferspeed",5f,5f));
        AddUniquieUpgrade(new []{"Quantum transfer","Квантовая передача"}, new []{"Increases matter transfer speed.","Увеличивает скорость передачи материи."},1,0,1f,1, new List<TheBuff>(t),50,0,1,true,"Matter transfer",5);
        
        t.Clear();
        t.Add(new TheBuff("shipenergyregen", 1f,0.1f));
        // Overrides the donate defaults with price 1 from level 5 and multiplier 1.15, the case
        // worked through in GetDonatePrice.
        AddUniquieUpgrade(new []{"Energy generator","Генератор энергии"}, new []{"Passively generates energy to your ship.","Пассивно генерирует энергию вашему кораблю."},15,10,1.32f,1, new List<TheBuff>(t),1,5,1.15f);
        
        t.Clear();
        t.Add(new TheBuff("shipenergy", 2f,1.2f));
        AddUniquieUpgrade(new []{"Ship battery","Батарея корабля"}, new []{"increase maximum energy.","Увеличивает размер батареи."},15,6,1.16f,1, new List<TheBuff>(t),1,12,1.15f);
        
        t.Clear();
        t.Add(new TheBuff("shipinventory", 3f,1.2f));
        AddUniquieUpgrade(new []{"Ship capacity","Вместимость корабля"}, new []{"Increase inventory capacity.","Увеличивает вместимость инвентаря."},15,8,1.24f,1, new List<TheBuff>(t),3,10,0.3f);

        t.Clear();
        t.Add(new TheBuff("itemmagnetrange",2f,1));
        t.Add(new TheBuff("itemmagnetspeed",2f,1));
        t.Add(new TheBuff("itemmagnet",2f,1));
        AddUniquieUpgrade(new []{"New quantum-magnetic system","Новая система квантового магнита"},new []{"New quanum-magnet system, improve the all stats of item magnets.","Новая система квантового магнита, улучшает все характеристики имеющихся магнитов.",}, 3,25,2.3f,1, new List<TheBuff>(t),10,0,1f,true,"Add a new magnet",5);
        
        t.Clear();
        t.Add(new TheBuff("shipinventory", 25f,1.5f));
        AddUniquieUpgrade(new []{"Items quantum storage","Квантовое хранилище предметов"},new []{"Add a quantum storage.","Добавляет квантовое хранилище."}, 5,25,1,1, new List<TheBuff>(t),10,1,1.5f,true,"Ship capacity",2);
        
        t.Clear();
        t.Add(new TheBuff("passiveregen", 3f,1f));
        t.Add(new TheBuff("shipenergy", 15f,1));
        // At its maximum of 2 levels it adds 15 × 2 × 1 = 30 shipenergy to total_maxenergy.
        AddUniquieUpgrade(new []{"Quantum-energy generator","Генератор квантовой энергии"},new []{"Add quantum energetic generator to your ship.","Добавляет новый квантово энергетический генератор вашему корабля."}, 2,0,0,1,
            new List<TheBuff>(t),10,0,1.5f);
        
        t.Clear();
        // Has an empty buff list and _drawinshop false. Each following black hole entry names the
        // previous one at level 1 as its requirement.
        AddUniquieUpgrade(new []{"Black hole info","Информация о черной дыре"}, new []{"black hole info","Информация черной дыры."}, 1, 100,1,1,
            new List<TheBuff>(t),5,0,1,false);
        
        t.Clear();
        AddUniquieUpgrade(new []{"Black hole teory","Теория черной дыры"}, new []{"Black hole theory","Теория черной дыры."}, 1, 100,1,1,
            new List<TheBuff>(t),5,0,1,true,"Black hole info",1);
        
        t.Clear();
        AddUniquieUpgrade(new []{"Black hole experiment","Эксперимент черной дыры"}, new []{"Do a black hole experiment.","Провести эксперимент черной дыры."}, 1, 250,1,1,
            new List<TheBuff>(t),10,0,1,true,"Black hole teory",1);
        
        t.Clear();
        t.Add(new TheBuff("blackhole", 1,1));
        AddUniquieUpgrade(new []{"The Black Hole!","Черная дыра!"}, new []{"?????","?????"}, 1, 0,1,1,
            new List<TheBuff>(t),100,0,1,true,"Black hole experiment",1);
        
        t.Clear();
        t.Add(new TheBuff("blackhole2", 1,1));
        AddUniquieUpgrade(new []{"The Advanced Black Hole!","Улучшенная черная дыра!"}, new []{"?????","?????"}, 1, 0,1,1,
            new List<TheBuff>(t),100,0,1,true,"The Black Hole!",1);

        //DRILL
        t.Clear();
        t.Add(new TheBuff("drilldamage",1.15f,0.5f));
        AddUniquieUpgrade(new []{"Drill core","Ядро бура"}, new []{"Increase damage.","Увеличивает урон."}, 15,20,1.32f,2,
            new List<TheBuff>(t));
        
        
        t.Clear();
        t.Add(new TheBuff("drilldamage",2f,1));
        AddUniquieUpgrade(new []{"Diamond drill","Алмазный бур"}, new []{"Increase damage.","Увеличивает урон."}, 1, 0,1,2,new List<TheBuff>(t),15,0,1,true,"Drill core",5);
        
        t.Clear();
        t.Add(new TheBuff("drilldamage",10f,1));
        AddUniquieUpgrade(new []{"Ardite drill","Ардитовый бур"}, new []{"Increase damage.","Увеличивает урон."}, 1, 0,1,2,new List<TheBuff>(t),50,0,1,true,"Diamond drill",1);

        t.Clear();
        t.Add(new TheBuff("drillenergy",0.6f,1.1f));
        AddUniquieUpgrade(new []{"Drill energy","Энергия бура"}, new []{"Decrease drill energy consuming.","Уменьшить потребление энергии при бурении."}, 15,20,1.32f,2,
            new List<TheBuff>(t));

        t.Clear();
        // Drill energy also supplies drillenergy, and the two sum; this level adds 0.4 × 1 × 0.4 =
        // 0.16.
        t.Add(new TheBuff("drillnoenergydmg",1f,1));
        t.Add(new TheBuff("drillenergy",0.4f,0.4f));
        AddUniquieUpgrade(new []{"Pulsating energy","Пульсирующая энергия"}, new []{"Allow using drill and produce energy.","Позволяет использовать бур и генерировать энергию."}, 1, 20,1,2,new List<TheBuff>(t),5,0,1);
        
        //ROCKET
        
        t.Clear();
        // Carries no buffs and is named as the requirement by every rocket upgrade and by Drill
        // magnet.
        AddUniquieUpgrade(new []{"Rocket system","Ракетная система"}, new []{"Add the rocket system, for usage with drill.","Добавление ракетной системы для буровой установки."}, 1,50,1f,2,
            new List<TheBuff>(t),10,0,0f);
        
        t.Clear();
        t.Add(new TheBuff("Rocket_SpeedBuff",1f,0.6f));
        AddUniquieUpgrade(new []{"Rocket speed","Скорость ракеты"}, new []{"Increase the rocket speed.","Увеличивает скорость ракеты."}, 10,10,1.15f,2,
            new List<TheBuff>(t),1,5,1.05f,true,"Rocket system",1);
        
        t.Clear();
        t.Add(new TheBuff("Rocket_DmgBuff",1f,0.5f));
        AddUniquieUpgrade(new []{"Rocket power","Сила ракеты"}, new []{"Increase the rocket power.","Увеличивает силу ракеты."}, 5,10,1.15f,2,
            new List<TheBuff>(t),1,5,1.05f,true,"Rocket system",1);

        t.Clear();
        t.Add(new TheBuff("Rocket_PerSecUsageBuff",0.1f,0.1f));
        AddUniquieUpgrade(new []{"Rocket energy","Энергия ракеты"}, new []{"Decrease rocket energy consuming.","Уменьшает потребление энергии для ракеты."}, 5,10,1.15f,2,
            new List<TheBuff>(t),1,5,1.00f,true,"Rocket system",1);
        
        t.Clear();
        t.Add(new TheBuff("Rocket_LaunchCostBuff",0.5f,0.25f));
        AddUniquieUpgrade(new []{"Rocket start consuming","Энергия запуска ракеты"}, new []{"Decrease rocket launch energy consuming.","Уменьшает потребление энергии требуемой для запуска ракеты."}, 10,10,1.15f,2,
            new List<TheBuff>(t),1,5,1.05f,true,"Rocket system",1);

        t.Clear();
        // At level 10, RocketMagnet_MaxRange reaches 1 × 10 × 2 = 20.
        t.Add(new TheBuff("RocketMagnet_MaxRange",1f,2f));
        t.Add(new TheBuff("RocketMagnet_Speed",0.2f,0.4f));
        t.Add(new TheBuff("RocketMagnet_PerSecUsage",0.1f,0.15f));
        AddUniquieUpgrade(new []{"Drill magnet","Магнит для бура"}, new []{"Upgrade all magnet stats for drill.","Улучшает все характеристики магнита для бура."}, 10,5,1.22f,2,
            new List<TheBuff>(t),3,2,0.5f,true,"Rocket system",1);
        
        //LIGHTNING
        
        t.Clear();
        t.Add(new TheBuff("PlayerLight", 1f,1));
        AddUniquieUpgrade(new []{"Advanced lightning system.","Улучшеные осветительная система."},new []{"Add on ship new lightning.","Добавляет осветительные приборы."}
            , 1, 0,1,3, new List<TheBuff>(t),25,0,1);
        
        t.Clear();
        // AddUpgrade and both price methods special-case this exact name, so it must stay equal to
        // their literal.
        AddUniquieUpgrade(new []{"Energy crystal","Энергетический кристалл"}, new []{"Can be used to get extra energy","Можно использовать что-бы получить экстра энергию"}, 5, 5,1,3);
        
    }

    /// <summary>
    /// InitTheUpgrades must come first because tellall reads TheUpgrades; running in Start lets
    /// every sibling's Awake finish first.
    /// </summary>
    void Start()
    {
        InitTheUpgrades();
        tellall();
    }

    void Update()
    {
        
    }
}
