/*
 * Plain data holders: TheLevel carries a level's id, flags, multipliers and four lists, and
 * Location groups a list of levels. Both constructors store the lists they receive rather than
 * copying them, so callers that change those lists change the level too.
 */
using System.Collections.Generic;
using UnityEngine;

public class TheLevel
{
    public int id;
    public bool isresearched;
    public bool iscompleted;
    public float researchmult;
    public List<string> blockname;
    public List<float> blockmult;
    public List<float> hpmult;
    public List<bool> showinfo;
    public float totalmult; 
    public float miningareamult;

    /// <summary>
    /// totalmult is 1 when the caller leaves it out.
    /// </summary>
    public TheLevel(int _id,bool _isres,bool _iscomp,float _resmp,List<string> _bname,List<float> _bmult,List<float> _hpmult,List<bool> _binfo,float _miningareamult,float _totalmult=1f )
    {
        id=_id;
        isresearched=_isres;
        iscompleted=_iscomp;
        researchmult=_resmp;
        blockname=_bname;
        blockmult=_bmult;
        hpmult=_hpmult;
        showinfo=_binfo;
        totalmult=_totalmult;
        miningareamult=_miningareamult;
    }
}
public class Location
{
    public List<TheLevel> Levels;

    public Location(List<TheLevel>_lv)
    {
        Levels=_lv;
    }
    
}
