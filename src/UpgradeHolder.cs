/*
 * Plain data holders for the upgrade shop: TheBuff is a named stat value with a per-level factor
 * and a flag, and Upgrade bundles level state, orb and donate-orb pricing, a category, a required
 * upgrade with its minimum level, and a list of buffs.
 */
using System.Collections.Generic;
using UnityEngine;


#region TheBuffs
public class TheBuff
{
    public string name;
    public float count;
    public float levelmp;
    public bool booledstat;


    public TheBuff(string _n, float _c, float _lvlmp, bool _bool = false)
    {
        name = _n;
        count = _c;
        levelmp = _lvlmp;
        booledstat = _bool;
    }
}
#endregion
#region TheUpgrade
public class Upgrade
{
    public string[] name; // Name 
    public string[] info; // info
    public int cur_level = 0;
    public int max_levels = 1;
    public int orbs_price;
    public float price_multiplier;
    public int cat = 0;

    public int donateorbs_startprice;
    public int donateorbs_price;
    public float donateorbs_multiplier;

    public int req_minlvl = 0;
    public string req_name = string.Empty;

    public bool drawinshop = true;

    public List<TheBuff> Buffs = new List<TheBuff>();

    /// <summary>
    /// The argument order differs from the fields: _donateorbs sets donateorbs_price, while
    /// _startdonatepay sets donateorbs_startprice. If _bfs is omitted, Buffs becomes null,
    /// replacing the empty list from its initializer.
    /// </summary>
    public Upgrade(string[] _name, string[] _info, int _level, int _maxlevels, int _orbs, int _donateorbs, float _pricemult, int _cat, int _startdonatepay, float _donatemultiplier, List<TheBuff> _bfs = null, bool _drawinshop = true,  string _reqn = "", int _reqlvl = 0)
    {
        name = _name;
        info = _info;
        cur_level = _level;
        max_levels = _maxlevels;
        orbs_price = _orbs;
        price_multiplier = _pricemult;
        cat = _cat;
        donateorbs_startprice = _startdonatepay;
        donateorbs_price = _donateorbs;
        donateorbs_multiplier = _donatemultiplier;
        req_name = _reqn;
        Buffs = _bfs;
        req_minlvl = _reqlvl;
        drawinshop = _drawinshop;
    }
}
#endregion
