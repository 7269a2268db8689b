using System.Collections;
using UnityEngine;

/// <summary>
/// Passes recyclable items from the ship's inventory to the nearest quantum generator in range.
/// </summary>
public class TransferSystem : MonoBehaviour
{
    public float range = 2f;
    public float speed = 2f;//предметов в секунду
    [Header("Buffs")]
    public float transferbonusrange;
    public float transferbonusspeed;
    [System.NonSerialized]
    public bool InTransfer;
    [System.NonSerialized]
    public GameObject TransferObj;
    float transfercounter;

    void Start()
    {
        StartCoroutine(TransferTick());
    }

    /// <summary>
    /// Every 0.1 s picks the nearest active "TransferTarget" within range + bonus, then passes
    /// (speed + bonus) items a second, carrying fractions to the next tick.
    /// </summary>
    IEnumerator TransferTick()
    {
        yield return new WaitForSeconds(0.1f);
        TransferObj = null;
        float nearest = range + transferbonusrange;
        foreach (GameObject t in GameObject.FindGameObjectsWithTag("TransferTarget"))
        {
            float dist = Vector3.Distance(transform.position, t.transform.position);
            if (dist <= nearest)
            {
                nearest = dist;
                TransferObj = t;
            }
        }
        InTransfer = TransferObj != null;
        if (InTransfer)
        {
            transfercounter += (speed + transferbonusspeed) * 0.1f;
            while (transfercounter >= 1f)
            {
                if (!PassItem())
                {
                    transfercounter = 0f;
                    break;
                }
                transfercounter -= 1f;
            }
        }
        StartCoroutine(TransferTick());
    }

    /// <summary>
    /// Passes the first stored item whose registry entry can be recycled; crystal parts cannot.
    /// </summary>
    bool PassItem()
    {
        Inventory inv = GetComponent<Inventory>();
        for (int i = 0; i < inv.item_name.Count; i++)
        {
            if (inv.item_count[i] > 0 && GetComponent<Registry>().Try(inv.item_name[i]).recyle)
            {
                string itemname = inv.item_name[i];
                inv.DelItem(itemname);
                TransferObj.GetComponent<WorkingGenerator>().AddBio(itemname);
                GetComponent<QuestSystem>().TransferToGenEvent(itemname);
                return true;
            }
        }
        return false;
    }
}
