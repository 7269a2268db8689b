/*
 * Tracks quests made of sequential parts and reports them in English and Russian. Each part has a
 * type: 0 collects blocks, 1 completes a level, 2 goes to a level and 3 transfers blocks to the
 * quantum generator, matching the labels in GetInfoByType. A quest's ActiveElement is -1 before it
 * unlocks, the index of its current part while active, and 999 once finished. UpdateQuestStates
 * unlocks quests, the event methods change the current part's counts, and UpdateQuestParts checks
 * them, advances, pays rewards and queues QuestMessages. Status and the current part's counts
 * persist in PlayerPrefs under keys built from the quest's unique name, read by AddTheQuest and
 * written by TheSave.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class questengine
{
    /// <summary>
    /// Queue of notifications; status 0 marks a finished part and status 1 a finished quest.
    /// </summary>
    public List <QuestMessage> QuestMessages = new List<QuestMessage>();

    /// <summary>
    /// Returns {English, Russian} lists of the targets still needed. Entries with a count of 0 are
    /// skipped, and ", " goes only between the shown entries.
    /// </summary>
    string[] DisplayBlock(QuestPart _qpart, Registry Register)
    {
        string st = "";
        string st2 = "";
        for (int a = 0; a < _qpart.PartTarget_count.Count; a++)
        {
            if (_qpart.PartTarget_count[a] > 0)
            {
                // Each name is resolved through the registry to its object, whose RegLang
                // component supplies both language names.
                theitem _regitem = Register.Try(_qpart.PartTarget_Name[a]);
                st += ((st != "")?", ":"") + _regitem.Obj.GetComponent<RegLang>().EngName + "(" + _qpart.PartTarget_count[a] + ")";
                st2 += ((st2 != "")?", ":"") + _regitem.Obj.GetComponent<RegLang>().RusName + "(" + _qpart.PartTarget_count[a] + ")";
            }
        }
        return new string[] { st, st2 };
    }
    string[] DisplayLevel(QuestPart _qpart)
    {
        string st = "";
        string st2 = "";
        // For level parts PartTarget_Name[0] is the zero-based level and [1] the location;
        // location "0" is shown as Continent and any other as Restricted area, and the level is
        // shown one higher.
        string _typestringEng = (_qpart.PartTarget_Name[1] == "0") ? "Continent" : "Restricted area";
        string _typestringRus = (_qpart.PartTarget_Name[1] == "0") ? "Континент" : "Запрещенная зона";

        st = (int.Parse(_qpart.PartTarget_Name[0]) + 1) + " Level (" + _typestringEng + ")";
        st2 = (int.Parse(_qpart.PartTarget_Name[0]) + 1) + " Уровень (" + _typestringRus + ")";
        return new string[] { st, st2 };
    }
    public string[] GetPartTypeInfo(QuestPart _qpart, Registry Register)
    {
        if(_qpart.type == 0 || _qpart.type == 3)
        {
            return DisplayBlock(_qpart, Register);
        }else
        if (_qpart.type == 1  || _qpart.type == 2)
        {
            return DisplayLevel(_qpart);
        }
        // Types other than 0 to 3 have no display text.
        return null;
    }

    public void UpdateQuestParts(List<Quest> Quests, Inventory PlayerInv)
    {
        List<Quest> ActiQuests = GetActiveQuests(Quests);
        if (ActiQuests.Count > 0)
        {
            foreach (Quest ThisQuest in ActiQuests)
            {
                bool _done = true;

                // Block parts are done once no count is above zero, so a count at zero or below
                // counts as collected.
                if (ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 0 || ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 3)
                {
                    foreach (int _pc in ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count)
                    {
                        if (_pc > 0)
                        {
                            _done = false;
                        }
                    }
                }
                else 
                if (ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 1 || ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 2)
                {

                    foreach (int _ca in ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count)
                    {
                        if (_ca != 1)
                        {
                            _done = false;
                        }
                    }
                }

                if (_done)
                {
                    // The saved counts belong to the part just finished, so they are deleted
                    // before advancing and are not loaded into the next part.
                    ClearTheSave(ThisQuest.UniqQuestName);
                    ThisQuest.ActiveElement++;
                    AddQuestMessage(0, ThisQuest);
                    // Advancing past the last part finishes the quest: the 999 status drops it
                    // from GetActiveQuests and makes IsQuestCompleated true, and the orb rewards
                    // are paid once.
                    if (ThisQuest.ActiveElement >= ThisQuest.QuestParts.Count)
                    {
                        AddQuestMessage(1, ThisQuest);
                        if(ThisQuest.superreward > 0)
                        {
                            GetSuperReward(ThisQuest.superreward);
                        }
                        ThisQuest.ActiveElement = 999;
                        PlayerInv.addorb(ThisQuest.reward);
                        PlayerInv.adddonateorb(ThisQuest.rewarddon);
                    }
                    // Status is saved on every advance so a reload resumes at the same part; a
                    // newly reached part is checked only on the next call.
                    PlayerPrefs.SetInt("QuestSystem_" + ThisQuest.UniqQuestName + "_Status", ThisQuest.ActiveElement);
                }

            }
        }
    }
    public void AddQuestMessage(int state, Quest _quest)
    {
        QuestMessages.Add(new QuestMessage(_quest, state));
    }


    public void PickupBlockEvent(string blockname, List<Quest> Quests, Inventory PlayerInv)
    {
        List<Quest> ActiQuests = GetActiveQuests(Quests);
        foreach (Quest ThisQuest in ActiQuests)
        {
            if(ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 0)
            {
                for (int c = 0; c < ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count.Count; c++)
                {
                    // Only the first active quest and entry that still needs this block takes it,
                    // and one item leaves the inventory per pickup, since the method returns at
                    // once.
                    if(ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[c] == blockname && ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[c] > 0)
                    {
                        ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[c]--;
                        PlayerInv.DelItem(blockname, 1);
                        return;
                    }
                }

            }
        }
        
    }
    public void TransferToGenEvent(string blockname, List<Quest> Quests)
    {
        List<Quest> ActiQuests = GetActiveQuests(Quests);
        foreach (Quest ThisQuest in ActiQuests)
        {
            if (ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 3)
            {
                for (int c = 0; c < ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count.Count; c++)
                {
                    if (ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[c] == blockname)
                    {
                        // Every matching entry in every active transfer quest is decremented once
                        // per call.
                        ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[c]--;
                    }
                }

            }
        }
        
    }
    public void LevelUpdateInfoEvent(List<Quest> Quests, List<Location> Locations, int _curlevel)
    {
        List<Quest> ActiQuests = GetActiveQuests(Quests);
        foreach (Quest ThisQuest in ActiQuests)
        {
            if (ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 2)
            {
                // The target level id is the level plus the location times 100; for example names
                // "4" and "1" give 104. Go-to parts complete as soon as the current level equals
                // it.
                if (_curlevel == (int.Parse(ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[0]) + int.Parse(ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[1]) * 100))
                {
                    ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[0] = 1;
                    ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[1] = 1;
                }
            }else
            if (ThisQuest.QuestParts[ThisQuest.ActiveElement].type == 1)
            {
                // Complete-level parts search only the location whose index equals
                // PartTarget_Name[1], for a completed level with the matching id.
                for (int a=0;a<Locations.Count;a++)
                {
                    if (a == int.Parse(ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[1]))
                    {
                        foreach (TheLevel _lvl in Locations[a].Levels)
                        {
                            if (_lvl.iscompleted && _lvl.id == (int.Parse(ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[0]) + int.Parse(ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_Name[1]) * 100))
                            {
                                ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[0] = 1;
                                ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[1] = 1;
                            }
                        }
                    }
                }
            }
        }
    }
    public void TheSave(List<Quest> Quests)
    {
        List<Quest> ActiQuests = GetActiveQuests(Quests);
        foreach (Quest ThisQuest in ActiQuests)
        {
            if(ThisQuest.QuestParts.Count >= ThisQuest.ActiveElement && ThisQuest.ActiveElement != -1 && ThisQuest.ActiveElement != 999)
            {
                // Up to 20 counts per part are saved under _Data_0 to _Data_19; indexes past the
                // list's length are skipped.
                for (int i = 0; i < 20; i++)
                {
                    if (ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count.Count > i)
                    {
                        PlayerPrefs.SetInt("QuestSystem_" + ThisQuest.UniqQuestName + "_Data_" + i,
                            ThisQuest.QuestParts[ThisQuest.ActiveElement].PartTarget_count[i]);
                    }
                }
            }
        }
        
    }
    
    /// <summary>
    /// Returns true when the first quest with this name is at 999, false when that quest is
    /// unfinished, and true when no quest has the name, so a requirement naming no listed quest
    /// never blocks.
    /// </summary>
    public bool IsQuestCompleated(string _Questname, List<Quest> Quests)
    {
        foreach (Quest ThisQuest in Quests)
        {
            if(ThisQuest.UniqQuestName == _Questname)
            {
                if (ThisQuest.ActiveElement == 999)
                {
                    return true;
                }
                else { return false; }
                    
            }
        }
        return true;
    }
    public void UpdateQuestStates(List<Quest> Quests)
    {
        foreach (Quest ThisQuest in Quests)
        {
            // Unlocking moves the quest to its first part and saves that status at once.
            if(ThisQuest.ActiveElement == -1 && IsQuestCompleated(ThisQuest.QuestReq,Quests))
            {
                ThisQuest.ActiveElement = 0;
                PlayerPrefs.SetInt("QuestSystem_" + ThisQuest.UniqQuestName + "_Status", ThisQuest.ActiveElement);
                
            }
        }
    }

    public List<Quest> GetActiveQuests(List<Quest> Totalquests)
    {
        // Works on a copy so removals leave the caller's list intact; stepping a back after
        // RemoveAt keeps the shifted next element from being skipped. Example: statuses [-1, 999,
        // 0] return only the third quest.
        List<Quest> ActiveQuest = new List<Quest>(Totalquests);
        for (int a = 0; a < ActiveQuest.Count; a++)
        {
            if (ActiveQuest[a].ActiveElement == -1 || ActiveQuest[a].ActiveElement == 999)
            {
                ActiveQuest.RemoveAt(a);
                a--;
            }
        }
        return ActiveQuest;
    }
    public void ClearTheSave(string Qname)
    {
        for (int i = 0; i < 20; i++)
        {
            PlayerPrefs.DeleteKey("QuestSystem_" + Qname + "_Data_" + i);
        }
    }
    /// <summary>
    /// SetNames and SetIds copy arrays into new lists for building QuestPart targets.
    /// </summary>
    public List<string> SetNames(string[] _st)
    {
        List<string> newlist = new List<string>();
        newlist.AddRange(_st);
        return newlist;
    }
    public List<int> SetIds(int[] _ids)
    {
        List<int> newlist = new List<int>();
        newlist.AddRange(_ids);
        return newlist;
    }
    public void fastload(int ActiveElement,string QN,List<QuestPart> QuestParts)
    {
        // Counts are loaded only for an active quest whose saved part index exists; a saved count
        // replaces the default, and a missing key keeps it.
        if (ActiveElement != -1 && ActiveElement != 999 && QuestParts.Count > ActiveElement)
        {
            for (int i = 0; i < 20; i++)
            {
                if (QuestParts[ActiveElement].PartTarget_count.Count > i)
                {
                    QuestParts[ActiveElement].PartTarget_count[i] = PlayerPrefs.GetInt("QuestSystem_" + QN + "_Data_" + i,
                                            QuestParts[ActiveElement].PartTarget_count[i]);
                }
            }
        }
    }
    public Quest AddTheQuest(List<QuestPart> _QPart, string _QuestSerialName, string[] _QuestName, int reward, string reqquest = "", int donreward = 0,int superrewardid = 0)
    {
        // A missing status key gives -1, so a quest with no save stays locked until
        // UpdateQuestStates sees its requirement met.
        int _savedata = PlayerPrefs.GetInt("QuestSystem_" + _QuestSerialName + "_Status", -1);
        fastload(_savedata, _QuestSerialName,_QPart);
        
        // The parts move into a new list and the caller's list is cleared so it can be filled
        // again for the next quest; the QuestPart objects themselves are shared, not copied.
        List<QuestPart> _splitedQpart = new List<QuestPart>(_QPart);
        _QPart.Clear();
        return new Quest(_savedata, reqquest, _QuestSerialName, _QuestName, _splitedQpart, reward, donreward,superrewardid);
    }
    public string[] GetQuestLangNames(string eng,string rus)
    {
        return new string[] { eng, rus };
    }


    public string[] GetInfoByType(int QuestTypeInfo)
    {
        // Unknown types give two empty strings.
        string[] _stdescr = new string[] { "", "" };
        if (QuestTypeInfo == 0) { _stdescr = new string[] { "Left pickup:", "Осталось собрать:" }; }
        if (QuestTypeInfo == 1) { _stdescr = new string[] { "Complete:", "Завершить:" }; }
        if (QuestTypeInfo == 2) { _stdescr = new string[] { "Go to:", "Перейти на:" }; }
        if (QuestTypeInfo == 3) { _stdescr = new string[] { "Transfer to quant generator:", "Передайте в квантовый генератор:" }; }
        return _stdescr;
    }

    public void GetSuperReward(int _id)
    {
        switch (_id)
        {
        }
    }
}

public class QuestPart
{
    public int type;
    public List<string> PartTarget_Name;
    /// <summary>
    /// Parallel to PartTarget_Name: for block parts the number still needed of each name, for level
    /// parts flags that become 1 when reached.
    /// </summary>
    public List<int> PartTarget_count;
    public List<QuestPart> Part_orig;
    public QuestPart(int _type, List<string> _name, List<int> _count)
    {
        type = _type;
        PartTarget_Name = _name;
        PartTarget_count = _count;
    }
}

public class Quest
{
    public string QuestReq;
    public string UniqQuestName;
    public string[] QuestName;
    public List<QuestPart> QuestParts;
    /// <summary>
    /// -1 before unlock, the current part index while active, 999 after completion.
    /// </summary>
    public int ActiveElement = -1;
    public int reward;
    public int rewarddon;
    public int superreward;
    public Quest(int _ActiveElement, string _QuestReq, string _UQName, string[] _QuestName, List<QuestPart> _part, int _rew, int _donrew,int _superreward)
    {
        QuestReq = _QuestReq;
        UniqQuestName = _UQName;
        ActiveElement = _ActiveElement;
        QuestName = _QuestName;
        QuestParts = _part;
        reward = _rew;
        rewarddon = _donrew;
        superreward = _superreward;
    }
    
}

public class QuestMessage
{
    public Quest quest;
    public int status;
    public QuestMessage(Quest _quest, int _status)
    {
        quest = _quest;
        status = _status;
    }
}
