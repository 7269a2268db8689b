/*
 * Builds a fixed list of quests at start, keeps their progress in step with game events, and shows
 * the active quests as a stacked list of UI entries, along with a sliding notice for quest
 * messages. Game code calls PickupBlockEvent, TransferToGenEvent or LevelUpdateInfoEvent, which
 * pass the event and the quest list to the questengine instance. UpdateUI then refreshes parts and
 * states, destroys the old entries and spawns one entry for each active quest. A coroutine polls
 * the messages queued in QuestEngine.QuestMessages every 0.1 seconds and shows them one at a time,
 * while Update slides the notice in, holds it and slides it out through QMessage_State. The
 * canadd_message flag links the two: the poll takes a new message only after the notice is back at
 * its hidden position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestSystem : MonoBehaviour {
    /// <summary>
    /// Holds the entries spawned by StylizedSpawn; ClearPrefabs destroys them and empties the list
    /// before each rebuild in UpdateUI.
    /// </summary>
    public List<GameObject> ActivePrefabs = new List<GameObject>();
    public List<Quest> Quests = new List<Quest>();
    public GameObject MainBg;
    /// <summary>
    /// Panel visibility: Open toggles it, Close forces it to false, and ChangeState applies it to
    /// MainBg.
    /// </summary>
    private bool opened;
    public GameObject UIQuestContent, UIQuestItemPrefab;
    /// <summary>
    /// Not serialized, so an Inspector value never replaces it; Start overwrites this default with
    /// the template entry's localPosition, which then marks the slot of the first entry.
    /// </summary>
    [System.NonSerialized]
    public Vector2 StartOffset = new Vector2(100f, -100f);
    /// <summary>
    /// Only y is read: it is the vertical gap added after each entry, both when StylizedSpawn
    /// places entries and when UpdateUI sizes the content.
    /// </summary>
    public Vector2 AfterOffset = new Vector2(0f, 10f);
    private questengine QuestEngine = new questengine();
    /// <summary>
    /// Both components are x positions of the notice's anchoredPosition: x is where it rests when
    /// hidden (state 0 slides down to it), and y is where it stops when shown (state 1 slides up to
    /// it).
    /// </summary>
    public Vector2 questinfo_dis_enabled_os = new Vector2(-350f, 300f);
    public GameObject UIQuestMessageObject;
    public float displaymessagetime = 3f;
    /// <summary>
    /// Notice animation state read by Update: 0 is sliding out or hidden, 1 is sliding in, 2 is
    /// holding. The message coroutine sets it to 1.
    /// </summary>
    public int QMessage_State;
    public GameObject UISubComplete, UISubUpdate;
    /// <summary>
    /// Seconds the notice has spent holding in state 2; reset to zero when the hold ends.
    /// </summary>
    private float totalwaittime;
    private Registry Register;
    /// <summary>
    /// Starts true so the first queued message can show at once. It is false while a notice is on
    /// screen and becomes true again only when state 0 has moved the notice back to its hidden x.
    /// </summary>
    private bool canadd_message = true;
    /// <summary>
    /// Each QuestPart takes a type number, a set of names and a matching set of numbers from
    /// SetNames and SetIds. Type 1 parts, marked Levels, pass numeric strings and a two-element
    /// zero array.
    /// </summary>
    public void InitQuests() {
        // The same _Parts list is passed to every AddTheQuest call and appended to between calls.
        // This method never clears or replaces it, so moving a line changes what the list holds at
        // each call.
        List<QuestPart> _Parts = new List<QuestPart> {
            new QuestPart(3, QuestEngine.SetNames(new string[]{ "stone" }), QuestEngine.SetIds(new int[]{ 1000 })),
            new QuestPart(0, QuestEngine.SetNames(new string[]{ "coal", "dirt" }), QuestEngine.SetIds(new int[]{ 100, 500 })),
        };
        // The string after the localized names is another quest id from this method; here
        // "Quest_Progression" is named before that quest is added. The trailing 1 matches the only
        // id GetSuperReward acts on.
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_BlackHoleInformation", QuestEngine.GetQuestLangNames("Black Hole creation information", "Информация создания черной дыры "), 250, "Quest_Progression", 20, 1));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[] { "stone", "coal"}), QuestEngine.SetIds(new int[] { 50, 5})));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[] { "dirt", "blackstone"}), QuestEngine.SetIds(new int[] { 50, 25})));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "3", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        // The only quest here called without the extra id string and the count that follows it.
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_Start", QuestEngine.GetQuestLangNames("Beginning!", "Начало!"), 10));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "5", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[] { "ironore", "silverore" }), QuestEngine.SetIds(new int[] { 15, 5 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[] { "blackstone" }), QuestEngine.SetIds(new int[] { 25 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[] { "coal" }), QuestEngine.SetIds(new int[] { 20 })));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "7", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_Progression", QuestEngine.GetQuestLangNames("Progressing", "Продвижение"), 20, "Quest_Start", 3));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "stone" }), QuestEngine.SetIds(new int[]{ 2000 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_Compressing", QuestEngine.GetQuestLangNames("Compression technology", "Технология сжатия"), 50, "Quest_Progression", 3));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "7", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "sapphire", "uran" }), QuestEngine.SetIds(new int[]{ 10, 5 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "blackstone" }), QuestEngine.SetIds(new int[]{ 25 })));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "ironore" }), QuestEngine.SetIds(new int[]{ 30 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_SmallChanges", QuestEngine.GetQuestLangNames("Small changes", "Маленькие изменения"), 45, "Quest_Progression", 3));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[] { "stone" }), QuestEngine.SetIds(new int[] { 300 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[] { "blackstone" }), QuestEngine.SetIds(new int[] { 100 })));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[] { "silverore" }), QuestEngine.SetIds(new int[] { 30 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_CanMore", QuestEngine.GetQuestLangNames("Can more?", "Больше?"), 40, "Quest_SmallChanges", 2));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "9", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "diamond" }), QuestEngine.SetIds(new int[]{ 1 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "ruby" }), QuestEngine.SetIds(new int[]{ 3 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "coal" }), QuestEngine.SetIds(new int[]{ 100 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_SomethingBigger", QuestEngine.GetQuestLangNames("Something bigger", "Что-то большее"), 50, "Quest_SmallChanges", 3));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "9", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "diamond", "sapphire", "ruby" }), QuestEngine.SetIds(new int[]{ 5, 25, 10 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "stone", "dirt" }), QuestEngine.SetIds(new int[]{ 2500, 250 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_RocketSite", QuestEngine.GetQuestLangNames("Rocket site", "Ракетная площадка"), 75, "Quest_Compressing", 4));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "9", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "diamond", "sapphire", "ruby" }), QuestEngine.SetIds(new int[]{ 5, 25, 10 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "stone", "dirt" }), QuestEngine.SetIds(new int[]{ 2500, 250 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "coal", "uran" }), QuestEngine.SetIds(new int[]{ 200, 50 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_RocketFuel", QuestEngine.GetQuestLangNames("Rocket fuel", "Ракетное топливо"), 100, "Quest_RocketSite", 8));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "5", "1" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "ironore", "silverore", "blackstone" }), QuestEngine.SetIds(new int[]{ 100, 75, 200 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "stone" }), QuestEngine.SetIds(new int[]{ 5000 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "uran", "ruby" }), QuestEngine.SetIds(new int[]{ 50, 25 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_TheRocket", QuestEngine.GetQuestLangNames("The rocket", "Ракета"), 250, "Quest_RocketFuel", 15));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "9", "1" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "uran", "coal", "glowcrystal", "ruby" }), QuestEngine.SetIds(new int[]{ 200, 1000, 500, 100 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "diamond" }), QuestEngine.SetIds(new int[]{ 50 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_TheEnd", QuestEngine.GetQuestLangNames("The end", "Конец"), 500, "Quest_TheRocket", 25));
        //Добыча
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "5", "0" }), QuestEngine.SetIds(new int[2])));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "ironore" }), QuestEngine.SetIds(new int[]{ 25 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "silverore" }), QuestEngine.SetIds(new int[]{ 20 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "uran" }), QuestEngine.SetIds(new int[]{ 15 })));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "stone" }), QuestEngine.SetIds(new int[]{ 100 })));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "5", "0" }), QuestEngine.SetIds(new int[2])));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_Mining", QuestEngine.GetQuestLangNames("Mining", "Горное дело"), 40, "", 2));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "ironore", "silverore" }), QuestEngine.SetIds(new int[]{ 50, 20 })));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "stone" }), QuestEngine.SetIds(new int[]{ 200 })));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "blackstone" }), QuestEngine.SetIds(new int[]{ 200 })));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "sapphire" }), QuestEngine.SetIds(new int[]{ 5 })));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "7", "0" }), QuestEngine.SetIds(new int[2])));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_MoreMining", QuestEngine.GetQuestLangNames("More mining", "Больше добычи"), 50, "Quest_Mining", 3));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "glowcrystal" }), QuestEngine.SetIds(new int[]{ 100 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_TheLight", QuestEngine.GetQuestLangNames("Let there be light!", "Да будет свет!"), 70, "", 3));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "glowcrystal" }), QuestEngine.SetIds(new int[]{ 50 })));
        // Reuses the display names of Quest_TheLight, so both entries show the same title and get
        // the same GameObject name in StylizedSpawn; only the id strings tell them apart.
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_MoreLight", QuestEngine.GetQuestLangNames("Let there be light!", "Да будет свет!"), 100, "Quest_TheLight", 5));
        _Parts.Add(new QuestPart(1, QuestEngine.SetNames(new string[] { "9", "0" }), QuestEngine.SetIds(new int[2]))); //Levels
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "diamond", "uran", "glowcrystal" }), QuestEngine.SetIds(new int[]{ 10, 25, 250 })));
        _Parts.Add(new QuestPart(0, QuestEngine.SetNames(new string[]{ "stone" }), QuestEngine.SetIds(new int[]{ 500 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_NuclearReactor", QuestEngine.GetQuestLangNames("Nuclear reactor", "Ядерный реактор"), 150, "Quest_Mining", 5));
        //Неизвестная субстанция
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "blackstone" }), QuestEngine.SetIds(new int[]{ 500 })));
        // The id "Quest_UnknownSubstation" is referenced by exactly that spelling in the next
        // quest, so the two must change together.
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_UnknownSubstation", QuestEngine.GetQuestLangNames("Unknown substance", "Неизвестная субстанция"), 100, "Quest_Start", 5));
        _Parts.Add(new QuestPart(3, QuestEngine.SetNames(new string[]{ "blackstone", "uran", "diamond" }), QuestEngine.SetIds(new int[]{ 200, 100, 20 })));
        Quests.Add(QuestEngine.AddTheQuest(_Parts, "Quest_EnergizedNuclear", QuestEngine.GetQuestLangNames("What if?", "Что если?"), 200, "Quest_UnknownSubstation", 10));
    }
    /// <summary>
    /// Spawns one list entry for a quest at slot number, counting from 0 at the top. The text
    /// fields are filled from the quest's current part, QuestParts[ActiveElement].
    /// </summary>
    public void StylizedSpawn(Quest _Quest, int number) {
        GameObject _obj = Instantiate(UIQuestItemPrefab, UIQuestContent.transform);
        // Start deactivates the template, and clones of an inactive object start inactive, so each
        // clone has to be switched on.
        _obj.SetActive(true);
        _obj.name = _Quest.QuestName[0];
        // Child lookups go by exact hierarchy names, including "UIQustInfo"; if a child is
        // renamed, Find returns null and this line throws.
        _obj.transform.Find("UIQuestName").Find("Text").gameObject.GetComponent<RegLang>().UpdateLang(_Quest.QuestName);
        _obj.transform.Find("UIQustInfo").gameObject.GetComponent<RegLang>().UpdateLang(QuestEngine.GetInfoByType(_Quest.QuestParts[_Quest.ActiveElement].type));
        _obj.transform.Find("UIQuestTargets").gameObject.GetComponent<RegLang>().UpdateLang(QuestEngine.GetPartTypeInfo(_Quest.QuestParts[_Quest.ActiveElement], Register));
        ActivePrefabs.Add(_obj);
        // The offset grows by one entry height plus one gap per slot. Example: height 80,
        // AfterOffset.y 10 and number 2 give 160 + 20 = 180, so y = StartOffset.y - 180.
        float _limity = _obj.GetComponent<RectTransform>().sizeDelta.y * number;
        _limity += AfterOffset.y * number;
        _obj.GetComponent<RectTransform>().localPosition = new Vector3(StartOffset.x, StartOffset.y - _limity);
    }
    /// <summary>
    /// Passes the picked-up block name and the Inventory component to the engine, then rebuilds the
    /// list whether or not the panel is open.
    /// </summary>
    public void PickupBlockEvent(string blockname) {
        QuestEngine.PickupBlockEvent(blockname, Quests, GetComponent<Inventory>());
        UpdateUI();
    }
    /// <summary>
    /// Gives the engine the world's Locations and current Level. UpdateUI calls this first so that
    /// level parts are current before quest states are computed.
    /// </summary>
    public void LevelUpdateInfoEvent() {
        QuestEngine.LevelUpdateInfoEvent(this.Quests, GetComponent<GlobalWorld>().Locations, GetComponent<GlobalWorld>().Level);
    }
    public void TransferToGenEvent(string blockname) {
        QuestEngine.TransferToGenEvent(blockname, this.Quests);
        UpdateUI();
    }
    /// <summary>
    /// Order matters: level info comes first, then part progress from the Inventory, then quest
    /// states, and only then the active quest list that decides which entries exist.
    /// </summary>
    public void UpdateUI() {
        LevelUpdateInfoEvent();
        QuestEngine.UpdateQuestParts(this.Quests, GetComponent<Inventory>());
        QuestEngine.UpdateQuestStates(this.Quests);
        ClearPrefabs();
        int number = 0;
        List<Quest> ActiveQuests = QuestEngine.GetActiveQuests(Quests);
        // With no active quests, the old entries are still removed, but the content size stays as
        // it was.
        if(ActiveQuests.Count > 0) {
            foreach (Quest _Quest in ActiveQuests) {
                StylizedSpawn(_Quest, number);
                number++;
            }
            // Keeps the top edge at its anchor with offset 0, then places the bottom edge _y below
            // its own anchor.
            UIQuestContent.GetComponent<RectTransform>().offsetMax = new Vector2(UIQuestContent.GetComponent<RectTransform>().offsetMax.x, 0);
            // Content height is one entry plus one gap per quest, and never less than 200.
            // Example: 80 + 10 = 90, so three quests give 270 and one quest gives 200.
            float _y = Mathf.Max(200f, (UIQuestItemPrefab.GetComponent<RectTransform>().sizeDelta.y + AfterOffset.y) * number);
            UIQuestContent.GetComponent<RectTransform>().offsetMin = new Vector2(UIQuestContent.GetComponent<RectTransform>().offsetMin.x, -_y);
        }
    }
    public void OnDestroy() {
        QuestEngine.TheSave(Quests);
    }
    public void OnApplicationPause(bool pause) {
        if(pause) { 
            QuestEngine.TheSave(Quests); //Destroy выполняется после, так что вынужден дублировать
        }
    }
    /// <summary>
    /// Forces the panel shut; ChangeState still rebuilds the list.
    /// </summary>
    public void Close() {
        opened = false;
        ChangeState();
    }
    /// <summary>
    /// Moves the notice along x at 550 units per second, scaled by frame time. Steps are not
    /// clamped, so the notice can stop a little past its target x.
    /// </summary>
    void Update() {
        Vector2 _pos = UIQuestMessageObject.GetComponent<RectTransform>().anchoredPosition;
        if(QMessage_State == 0) { //Не активно
            if(_pos.x > questinfo_dis_enabled_os.x) {
                UIQuestMessageObject.GetComponent<RectTransform>().anchoredPosition = _pos - new Vector2(550f*Time.deltaTime, 0);
            }else {
                canadd_message = true;
            }
        }else if(QMessage_State == 1) {//На вход
            if(_pos.x < questinfo_dis_enabled_os.y) {
                UIQuestMessageObject.GetComponent<RectTransform>().anchoredPosition = _pos + new Vector2(550f*Time.deltaTime, 0);
                canadd_message = false;
            }else {
                QMessage_State = 2;
            }
        }else if(QMessage_State == 2) { //Стоим на месте
            // The hold timer advances while the notice sits at or past the shown x. State 1 hands
            // over as soon as x reaches that value.
            if(_pos.x >= questinfo_dis_enabled_os.y) {
                totalwaittime += Time.deltaTime;
            }
            // Example: with displaymessagetime 3, the notice holds for about three seconds before
            // state 0 slides it out, and the timer is cleared for the next message.
            if(totalwaittime > displaymessagetime) {
                QMessage_State = 0;
                totalwaittime = 0;
            }
        }
    }
    /// <summary>
    /// Order matters. Register is set before Close, whose UpdateUI spawns entries that read it.
    /// StartOffset is read from the template before the template is hidden. Quests must exist
    /// before the first UpdateUI.
    /// </summary>
    void Start() {
        Register = GetComponent<Registry>();
        StartOffset = UIQuestItemPrefab.GetComponent<RectTransform>().localPosition;
        InitQuests();
        Close();
        // The template is hidden after the first rebuild so it never shows as an entry itself; its
        // clones activate themselves in StylizedSpawn.
        UIQuestItemPrefab.SetActive(false);
        LevelUpdateInfoEvent();
        // Starts the message poll, which keeps running for the life of the component.
        StartCoroutine(CheckOutputQuestMessage());
    }
    /// <summary>
    /// Each run waits 0.1 seconds, starts the next run, then checks once, so the check repeats
    /// every 0.1 seconds. Only the oldest message is handled per check and removed afterwards, so
    /// messages show first in, first out.
    /// </summary>
    IEnumerator CheckOutputQuestMessage() {
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(CheckOutputQuestMessage());
        if(canadd_message) {
            if(QuestEngine.QuestMessages.Count > 0) {
                QMessage_State = 1;
                canadd_message = false;
                UIQuestMessageObject.transform.Find("QuestName").gameObject.GetComponent<RegLang>().UpdateLang(QuestEngine.QuestMessages[0].quest.QuestName);
                // Both sub-banners are hidden first: status 0 shows the update banner, status 1
                // shows the complete banner, and any other status shows neither.
                UISubComplete.SetActive(false);
                UISubUpdate.SetActive(false);
                if(QuestEngine.QuestMessages[0].status == 0) {
                    UISubUpdate.SetActive(true); //состояние обновления
                    Debug.Log("SHOW UPDATE");
                }
                if(QuestEngine.QuestMessages[0].status == 1) {
                    UISubComplete.SetActive(true);
                    Debug.Log("COMPLETE UPDATE");
                    // The reward is granted when the completion message is taken from the queue,
                    // not when the engine queued it, so a message waiting behind others delays its
                    // reward.
                    GetSuperReward(QuestEngine.QuestMessages[0].quest.superreward);
                }
                QuestEngine.QuestMessages.RemoveAt(0);
            }
        }
    }
    /// <summary>
    /// Only id 1 has an effect, adding the "Black hole info" upgrade through UpgradeSystem; any
    /// other id is ignored.
    /// </summary>
    public void GetSuperReward(int _id) {
        if(_id == 1) {
            GetComponent<UpgradeSystem>().AddUpgrade("Black hole info");
            Debug.Log("BLACK HOLE INFO GETTED");
        }
    }
    /// <summary>
    /// Toggles rather than only opening, so a second call closes the panel.
    /// </summary>
    public void Open() {
        opened = !opened;
        ChangeState();
    }
    /// <summary>
    /// Opening first closes the Shop and the GlobalWorld panel, while closing touches neither.
    /// Either way, MainBg follows opened and the list is rebuilt.
    /// </summary>
    private void ChangeState() {
        if(opened) {
            GetComponent<Shop>().Set(false);
            GetComponent<GlobalWorld>().Close();
        }
        MainBg.SetActive(opened);
        UpdateUI();
    }
    private void ClearPrefabs() { // Отчищает объекты заданий
        for(int i = 0; i < ActivePrefabs.Count; i++) {
            // Skips entries that were already destroyed elsewhere, which Unity compares equal to
            // null. Destroy takes effect at the end of the frame, while the list is emptied at
            // once.
            if(ActivePrefabs[i] != null) {
                Destroy(ActivePrefabs[i]);
            }
        }
        ActivePrefabs.Clear();
    }
}
