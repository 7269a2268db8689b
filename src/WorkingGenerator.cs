/*
 * Turns deposited biomass into orbs over time: AddBio adds biomass, and a self-restarting
 * coroutine moves it into waitingbiomass every 0.1 s and pays one orb to the player's Inventory
 * whenever enough has built up, while the sprite brightens with progress. Both amounts are saved
 * to PlayerPrefs under keys built from the object's name, on destroy and on pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkingGenerator : MonoBehaviour
{
    public float speed = 1f;
    public float moneyprice = 100f;
    public GameObject Player;
    public GameObject SpriteObj;
    public float biomass, waitingbiomass;
    public float bonusspeed;
    public float moneypricebuff;
    Color bonuscolor = new Color(0f, 0f, 0f);
    float totalwait;

    int tochanceuses;
    int randomized;

    IEnumerator evsec()
    {
        // The rate is read before the wait, so a buff change counts from the next tick. Biomass
        // moves only in whole steps: with speed 1 and 0.5 left, nothing moves.
        float speedcalc = speed + bonusspeed;
        yield return new WaitForSeconds(0.1f);

            if (biomass >= speedcalc)
            {
                biomass -= speedcalc;
                waitingbiomass += speedcalc;
            }
            if (SpriteObj != null)
            {
                setcolor();
            }

            // The orb cost is moneyprice minus moneypricebuff; at 100 with no buff and speed 1
            // that is 100 ticks, or 10 s, per orb, at most one per tick.
            if (waitingbiomass >= moneyprice - moneypricebuff)
            {
                waitingbiomass -= moneyprice - moneypricebuff;
                Player.GetComponent<Inventory>().addorb(1);
            }
        StartCoroutine(evsec());
    }

    public void UpdateBuffs(float _bonusspeed, float _moneypriceb)
    {
        bonusspeed = _bonusspeed;
        moneypricebuff = _moneypriceb;
    }

    private void setcolor() {
        // Brightness and alpha follow waitingbiomass / moneyprice, without the buff.
        float res = waitingbiomass / moneyprice;

        tochanceuses -= 1;

        // Every 21 calls it picks one of three channels for a tint that fades from 0.2 to 0.
        if (tochanceuses < 0) {
            tochanceuses = 20;
            randomized = Random.Range(0, 3);
        }

        bonuscolor = new Color((randomized == 0) ? tochanceuses / 100f : 0f, (randomized == 1) ? tochanceuses / 100f : 0f, (randomized == 2) ? tochanceuses / 100f : 0f);

        Color n_endcolor = new Color(res, res, res, 0.15f + res) + bonuscolor;

        if (SpriteObj)SpriteObj.GetComponent<SpriteRenderer>().color = n_endcolor;
    }

    public void AddBio(string _item) {
        theitem item = Player.GetComponent<Registry>().Try(_item);

        if (item == null)
        {
            // Names unknown to Registry still add 20 biomass.
            biomass += 20f;
        }
        else {
            biomass += item.bio;
        }
    }

    void Start()
    {
        Player = GameObject.Find("Player");
        StartCoroutine(evsec());
            // The coroutine waits 0.1 s before its first transfer, so these loaded values are in
            // place by then; generators with the same name share saved values.
            biomass = PlayerPrefs.GetFloat("WG_" + this.gameObject.name + "_biomass", 0);
            waitingbiomass = PlayerPrefs.GetFloat("WG_" + this.gameObject.name + "_wbiomass", 0);
    }

    void TheSave() {
            PlayerPrefs.SetFloat("WG_" + this.gameObject.name + "_biomass", biomass);
            PlayerPrefs.SetFloat("WG_" + this.gameObject.name + "_wbiomass", waitingbiomass);
    }

    void OnDestroy()
    {
        TheSave();
    }

    private void OnApplicationPause(bool pause)
    {

        if (pause == true)
        {
            TheSave();
        }
    }
    
    void Update()
    {
        
    }
}
