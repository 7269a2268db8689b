using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The upgrade shop panel: lists the upgrades that can be shown and buys them with orbs and donate
/// orbs.
/// </summary>
public class Shop : MonoBehaviour
{
    bool opened = false;
    public GameObject UIShopBg;
    public GameObject UIShopContent, UIShopItemPrefab;
    public Vector2 AfterOffset = new Vector2(0f, 10f);
    Vector2 StartOffset;
    List<GameObject> SpawnedPrefabs = new List<GameObject>();

    void Start()
    {
        StartOffset = UIShopItemPrefab.GetComponent<RectTransform>().localPosition;
        UIShopItemPrefab.SetActive(false);
        Set(false);
    }

    /// <summary>
    /// Opening closes the world map and the quest panel, so only one panel is open at a time.
    /// </summary>
    public void Set(bool _open)
    {
        opened = _open;
        if (opened)
        {
            GetComponent<GlobalWorld>().Close();
            GetComponent<QuestSystem>().Close();
        }
        UIShopBg.SetActive(opened);
        UpdateUI();
    }

    void UpdateUI()
    {
        for (int i = 0; i < SpawnedPrefabs.Count; i++)
        {
            if (SpawnedPrefabs[i] != null)
            {
                Destroy(SpawnedPrefabs[i]);
            }
        }
        SpawnedPrefabs.Clear();
        UpgradeSystem up = GetComponent<UpgradeSystem>();
        int number = 0;
        foreach (Upgrade u in up.TheUpgrades)
        {
            if (!u.drawinshop || !up.CheckReq(u.req_name, u.req_minlvl))
                continue;
            GameObject _obj = Instantiate(UIShopItemPrefab, UIShopContent.transform);
            _obj.SetActive(true);
            // Buy reads the upgrade back from the object name.
            _obj.name = u.name[0];
            _obj.transform.Find("Name").gameObject.GetComponent<RegLang>().UpdateLang(u.name);
            _obj.transform.Find("Info").gameObject.GetComponent<RegLang>().UpdateLang(u.info);
            _obj.transform.Find("Level").gameObject.GetComponent<TextMeshProUGUI>().text = u.cur_level + "/" + u.max_levels;
            _obj.transform.Find("Price").gameObject.GetComponent<TextMeshProUGUI>().text = up.GetBuyPrice(u.name[0]) + "";
            _obj.transform.Find("DonatePrice").gameObject.GetComponent<TextMeshProUGUI>().text = up.GetDonatePrice(u.name[0]) + "";
            _obj.GetComponent<RectTransform>().localPosition = new Vector3(StartOffset.x, StartOffset.y - (_obj.GetComponent<RectTransform>().sizeDelta.y + AfterOffset.y) * number);
            SpawnedPrefabs.Add(_obj);
            number++;
        }
        UIShopContent.GetComponent<RectTransform>().offsetMax = new Vector2(UIShopContent.GetComponent<RectTransform>().offsetMax.x, 0);
        UIShopContent.GetComponent<RectTransform>().offsetMin = new Vector2(UIShopContent.GetComponent<RectTransform>().offsetMin.x, -Mathf.Max(200f, (UIShopItemPrefab.GetComponent<RectTransform>().sizeDelta.y + AfterOffset.y) * number));
    }

    /// <summary>
    /// Both prices are read before the upgrade changes them; nothing is taken when the orbs fall
    /// short or the upgrade is at its max level.
    /// </summary>
    public void Buy(GameObject _author)
    {
        UpgradeSystem up = GetComponent<UpgradeSystem>();
        Inventory inv = GetComponent<Inventory>();
        int price = up.GetBuyPrice(_author.name);
        int donateprice = up.GetDonatePrice(_author.name);
        if (inv.orbs >= price && inv.donateorbs >= donateprice && up.AddUpgrade(_author.name))
        {
            inv.delorb(price);
            inv.deldonorb(donateprice);
        }
        UpdateUI();
    }
}
