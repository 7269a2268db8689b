/*
 * Drives a drill that either stays attached to the player at an offset and angle (welded) or flies
 * off on its own as a rocket, and both modes spend the player's energy. Each frame, Update
 * positions the drill, charges energy while it is working, swings the child sprite back and forth,
 * and damages every block in MiningTargets. The collision callbacks keep MiningTargets filled with
 * the mining blocks the drill is touching. ThrowDrill and Update read the PlayerForce and Skills
 * components that Start caches. ReUpgrade recomputes bonus damage, energy cost and the UseEnergy
 * flag from UpgradeSystem buffs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrillMover : MonoBehaviour
{
    public GameObject Player;
    private PlayerForce theEnergy;
    private Skills theSkills;

    /// <summary>
    /// First child of this object; PlayDrillAnimationOnside slides it along its local x axis.
    /// </summary>
    private Transform Drilltrans;
    [System.NonSerialized]
    public bool welded=true;

    [System.NonSerialized]
    public bool working;
    [Header("Drill")]
    public GameObject DrillEffect;
    public float addbonusdmg=0f;
    [Header("TheRocket")]
    public GameObject DrillRocket;
    [System.NonSerialized]
    public bool canpickup;
    [System.NonSerialized]
    public List<GameObject> MiningTargets=new List<GameObject>();

    public int Drill_Tier=1;
    [System.NonSerialized]
    public Vector3 offset=new Vector3(1f,0f,0f);
    [System.NonSerialized]
    public Vector3 rotOffset=new Vector3(0f,0f,0f);
    [System.NonSerialized]
    public float rotangle=90f;
    public float animationspeed=5f;
    public float damage=1f;
    public float EnergyPerSec=1f;
    [System.NonSerialized]
    public bool _animplayside=true;
    /// <summary>
    /// Passed as the second argument of UseEnergy while drilling; ReUpgrade sets it to false when
    /// the "drillnoenergydmg" buff is positive.
    /// </summary>
    private bool dmgregen=true;
    public float totalenergypersec=1f;
    /// <summary>
    /// Only sets welded again; the rocket object and canpickup are left unchanged.
    /// </summary>
    public void PickUp()
    {
        welded=true;
    }
    public void ThrowDrill()
    {
        // Needs the drill attached and energy strictly above the launch cost; in every other case,
        // including a drill already in flight, the rocket is shut down.
        if(welded && theEnergy.energy>theSkills.ThrowRocket.T_Rocket_LaunchCost)
        {
            // If a block lies between the player and the launch point, the throw is cancelled
            // before any energy is spent.
            RaycastHit2D hit = Physics2D.Linecast(Player.transform.position, Player.transform.position+offset, Player.GetComponent<PlayerMove>().BlockLayer);
            if(hit)
            return;
            // Must run before welded becomes false, because UseDrill ignores calls on a drill that
            // is not attached.
            UseDrill(true);
            welded=false;
            DrillRocket.SetActive(true);
            canpickup=false;

            theEnergy.UseEnergy(theSkills.ThrowRocket.T_Rocket_LaunchCost,true);
        }
        else
        {
            DisableUnweldedRocket();
        }
    }
    /// <summary>
    /// Stops the effect and the rocket but leaves welded false, so the drill stays where it stopped
    /// until PickUp is called.
    /// </summary>
    public void DisableUnweldedRocket()
    {
        canpickup=true;
        DrillEffect.GetComponent<ParticleSystem>().Stop();
        working=false;
        DrillRocket.SetActive(false);
    }
    public void ReUpgrade()
    {
        addbonusdmg=Player.GetComponent<UpgradeSystem>().GetTotalBuff("drilldamage");
        // Example: EnergyPerSec 1 with a buff of 6 gives 1 - 0.4 = 0.6 per second; a buff of 15 or
        // more would reach zero or below, so the cost is clamped to 0.02.
        totalenergypersec=Mathf.Max(0.02f,EnergyPerSec-Player.GetComponent<UpgradeSystem>().GetTotalBuff("drillenergy")/15f);
        dmgregen=Player.GetComponent<UpgradeSystem>().GetTotalBuff("drillnoenergydmg")<=0;
    }
    public void UseDrill(bool _status)
    {
        if(!welded)
        return;
        working=_status;
    }

    void WeldedControl()
    {
        // Keeps the drill's own z and takes the player's x and y plus the offset.
        transform.position=new Vector3(Player.transform.position.x,Player.transform.position.y,transform.position.z)+offset;
        rotOffset.z=rotangle;
        transform.eulerAngles=rotOffset;
    }
    void UnWeldedControl()
    {
        // Energy must be strictly above one second's usage; otherwise the rocket shuts down.
        if(DrillRocket.activeSelf &&  theEnergy.energy>theSkills.ThrowRocket.T_Rocket_PerSecUsage)
        {
            theEnergy.UseEnergy(theSkills.ThrowRocket.T_Rocket_PerSecUsage*Time.deltaTime,true);
            // Probes one tenth of the offset ahead, 0.1 units for an offset of (1,0,0); when a
            // block is hit, the rocket holds still but still spends energy.
            RaycastHit2D hit = Physics2D.Linecast(transform.position, transform.position+(this.offset/10f), Player.GetComponent<PlayerMove>().BlockLayer);
            if(!hit)
            transform.position+=this.offset*Time.deltaTime*theSkills.ThrowRocket.T_Rocket_Speed;
        }
        else
        {
            DisableUnweldedRocket();
        }

    }
    void MiningTargetsSystem()
    {
        if(!working)
        {
            DrillEffect.GetComponent<ParticleSystem>().Stop();
            return;
        }
        for(int i=0;i<MiningTargets.Count;i++)
        {
            if(MiningTargets[i])
            {
                // Example: damage 1 plus bonus 0.5, welded, outputbonus 1 gives 1.5; after the ×40
                // on the next line that is 60 damage per second, split across frames by deltaTime.
                float _dmg=(damage+addbonusdmg)*(welded==false?theSkills.ThrowRocket.T_Rocket_DmgMult:1f)*theEnergy.outputbonus;

                MiningTargets[i].GetComponent<TheMiningBlock>().Damage(this.gameObject,Time.deltaTime*40f*_dmg);
            }
        }

        if(MiningTargets.Count>0)
        {
            // Calls Play only when the effect is stopped, so it is not restarted every frame.
            if(DrillEffect.GetComponent<ParticleSystem>().isStopped)
            DrillEffect.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            DrillEffect.GetComponent<ParticleSystem>().Stop();
        }
    }
    void PlayDrillAnimationOnside()
    {
        if(!working)
        {
            return;
        }
        if(_animplayside)
        {
            // The sprite moves at animationspeed/10 units per second, 0.5 at the default 5, so
            // each half swing between -1 and about 0 takes around two seconds.
            if(Drilltrans.transform.localPosition.x>-1f)
            {
                Drilltrans.transform.localPosition=new Vector3(Drilltrans.transform.localPosition.x-Time.deltaTime/10f*animationspeed,Drilltrans.transform.localPosition.y,Drilltrans.transform.localPosition.z);
            }
            else
            {
                _animplayside=false;
            }
        }
        else
        {
            if(Drilltrans.transform.localPosition.x<-.01f)
            {
                Drilltrans.transform.localPosition=new Vector3(Drilltrans.transform.localPosition.x+Time.deltaTime/10f*animationspeed,Drilltrans.transform.localPosition.y,Drilltrans.transform.localPosition.z);
            }
            else
            {
                _animplayside=true;
            }
        }

    }
    // Start is called before the first frame update
    void Start()
    {
        Drilltrans=this.gameObject.transform.GetChild(0);
        if(!Player)
        {
            Debug.LogError("NO PLAYER");
        }
        theEnergy=Player.GetComponent<PlayerForce>();
        theSkills=Player.GetComponent<Skills>();
        // Keeps the drill from colliding with its own player, so the collision callbacks only see
        // other objects.
        Physics2D.IgnoreCollision(this.gameObject.GetComponent<Collider2D>(), Player.GetComponent<Collider2D>());
    }
    /// <summary>
    /// Does nothing while the drill is in flight, so its direction stays fixed.
    /// </summary>
    public void ChangePos(Vector3 _pos,float _rot)
    {
        if(!welded)
        return;
        offset=_pos;
        rotangle=_rot;
    }


    // Update is called once per frame
    void Update()
    {
        
        if(welded) WeldedControl();
        else UnWeldedControl();
        if(working)
        {
            // Keeps drilling only while energy is strictly above one second's cost; after that,
            // working switches off until UseDrill(true) is called again.
            if(theEnergy.energy>totalenergypersec)
            theEnergy.UseEnergy(totalenergypersec*Time.deltaTime,dmgregen);
            else
            working=false;
        }
        //update the sprite
        PlayDrillAnimationOnside();
        //drill system
        MiningTargetsSystem();
    }
    /// <summary>
    /// Adds each mining block only once, even if it fires enter again.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision) {
        if(collision.gameObject.GetComponent<TheMiningBlock>())
        {
            foreach(GameObject _obj in MiningTargets)
            {
                if(_obj==collision.gameObject)
                return;
            }
            MiningTargets.Add(collision.gameObject);
        }

    }    
    /// <summary>
    /// Removes only the first matching entry, then stops.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision) {
        if(collision.gameObject.GetComponent<TheMiningBlock>())
        {
            for(int i=0;i<MiningTargets.Count;i++)
            {
                if(MiningTargets[i]==collision.gameObject)
                {
                    MiningTargets.Remove(MiningTargets[i]);
                    return;
                }
            }

        }
    }
}
