/*
 * Keeps the player's energy pool and a stock of extra-energy charges, regenerating energy each
 * frame and turning the current level into outputbonus, the multiplier PlayerMove applies to
 * speed. Other code drains energy through UseEnergy, which can also restart the regen delay, and
 * refills it through UseExtraEnergy. A self-restarting coroutine ticks every 0.1 s to advance the
 * extra-energy cooldown, recompute the bonus and refresh the UI, while Update handles regen and
 * the energy bar. Current energy and the cooldown reach PlayerPrefs only when TheSave is called;
 * the charge count is written as soon as a charge is spent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Jobs;



public class PlayerForce : MonoBehaviour
{
    [Header("Extra Energy")]
    public GameObject UIExtraEnergy;
    public GameObject UIExtraCount;
    /// <summary>
    /// Count of stored extra-energy charges, loaded from and written to PlayerPrefs.
    /// </summary>
    public int Extraenergy = 0;
    /// <summary>
    /// Seconds since the last charge was spent, advanced by 0.1 per coroutine tick; a charge needs
    /// it above 60, and the UI fill shows it as a fraction of 60.
    /// </summary>
    float extraenergycounter = 0f;
    public float maxenergy = 100f;
    public float energy;
    public float energyregenrate = 1f;
    public float backtoregencounter = 3f;
    [Header("Player Force")]
    public GameObject UIFlyingObjectParticle;
    public GameObject UIEnergyFillImage;
    [Header("Engine Force")]
    public float minimalside = -0.3f;
    public float maximalside = 0.3f;
    public float EngineBonus = 15f;
    public float outputbonus = 1;
    public float total_maxenergy = 100f;
    float regencounter;
    public float maxenergybuff;
    public float regenbuff;
    public float genregenbuff;

    private void Start()
    {
        // Full energy is the fallback when no saved value exists. The coroutine waits 0.1 s before
        // its first tick, so the saved values below are loaded before it runs.
        energy = total_maxenergy;
        StartCoroutine(_sec());
        Extraenergy = PlayerPrefs.GetInt("Player_ExtraEnergy", 0);
        energy = PlayerPrefs.GetFloat("Player_CurEnergy", energy);
        extraenergycounter = PlayerPrefs.GetFloat("Player_extraenergycounter",extraenergycounter);
    }
    public void TheSave()
    {
        PlayerPrefs.SetFloat("Player_CurEnergy", energy);
        PlayerPrefs.SetFloat("Player_extraenergycounter", extraenergycounter);
    }

    public void UpdateUI()
    {
        UIExtraEnergy.GetComponent<Image>().fillAmount = extraenergycounter / 60f;
        UIExtraCount.GetComponent<TextMeshProUGUI>().text = "" + Extraenergy;
    }

    public void RecalcBonus()
    {
        // Example with the defaults: the divisor is 100 - 15 = 85, so 85 energy gives 1.0, 100
        // gives about 1.18, and 20 gives 0.24, which is clamped up to 0.7.
        float bonus = energy / (total_maxenergy - EngineBonus);
        bonus = Mathf.Max(1 + minimalside, bonus);
        bonus = Mathf.Min(1 + maximalside, bonus);
        outputbonus = bonus;
    }

    IEnumerator _sec()
    {
        yield return new WaitForSeconds(0.1f);
        extraenergycounter += 0.1f;
        // While transferring into the object named "The Black Hole!" with the blackhole2 buff at
        // exactly 1, energy is pinned 5 above the maximum on every tick.
        if(GetComponent<TransferSystem>().InTransfer && GetComponent<TransferSystem>().TransferObj && GetComponent<TransferSystem>().TransferObj.name == "The Black Hole!" && GetComponent<UpgradeSystem>().GetTotalBuff("blackhole2")==1)
        {
            energy = total_maxenergy+5;
        }
        RecalcBonus();
        UpdateUI();
        // Each instance ends after starting the next one, so the tick repeats for as long as the
        // component runs coroutines.
        StartCoroutine(_sec());
    }

    public void UseEnergy(float _energy,bool breakregen)
    {
        energy = energy - _energy;
        if (breakregen)
            regencounter = 0;
    }

    public void UseExtraEnergy()
    {
        // A charge is spent only when one is held, more than 60 s of cooldown has passed and
        // energy is below half the maximum.
        if(Extraenergy > 0 && extraenergycounter > 60 && energy < (total_maxenergy/2))
        {
            Extraenergy = Extraenergy -1;
            energy = total_maxenergy;
            PlayerPrefs.SetInt("Player_ExtraEnergy", Extraenergy);
            extraenergycounter = 0;
        }
    }


    void Update()
    {

        UIEnergyFillImage.GetComponent<Image>().fillAmount = energy / total_maxenergy;

        // Regen starts once this timer reaches backtoregencounter; it counts in the other branch.
        if (regencounter >= backtoregencounter)
        {
            float res = energyregenrate + regenbuff;
            // Example: a base rate of 1 with no buffs, during a black hole transfer with
            // blackhole2 at 1, gives 1 * 2 + 100 = 102 energy per second.
            if (GetComponent<TransferSystem>().InTransfer){res+=genregenbuff;
                if(GetComponent<TransferSystem>().TransferObj && GetComponent<TransferSystem>().TransferObj.name == "The Black Hole!")
                {
                    res *=2;
                    res+=GetComponent<UpgradeSystem>().GetTotalBuff("blackhole2")*100;
                }
            }
            if(energy < total_maxenergy)
            {
                // Regen stops only once energy reaches the maximum, so the last frame can
                // overshoot it by that frame's gain.
                energy += Time.deltaTime * res;
            }
        }
        else
        {
            regencounter += Time.deltaTime;
        }
        // Example at 100 of 100 energy: (100 + 10) / 100 = 1.1, times an outputbonus of about
        // 1.18, gives a scale of about 1.29.
        UIFlyingObjectParticle.transform.localScale = new Vector3(1, 1, 1) * 
            Mathf.Max(0.6f, ((Mathf.Min(total_maxenergy, energy) + 10) / total_maxenergy)) * Mathf.Min(1.3f,outputbonus);
    }
}
