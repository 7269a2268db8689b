/*
 * Moves the player on a half-unit grid: keyboard keys or held on-screen directions pick a step, a
 * linecast against BlockLayer rejects blocked steps, and Update eases the transform toward
 * targetmove. The PlayerStay flag gates stepping, so a new half step is accepted only when the
 * player is near its current target. Speed scales with PlayerForce's outputbonus, so low energy
 * slows movement. Each step attempt also turns the drill through DrillMover.ChangePos, and the
 * drill is picked up when the player comes close to it.
 */
using UnityEngine;
using UnityEngine.Jobs;
public class PlayerMove : MonoBehaviour
{
    public float speed = 1;
    public float EnergyBonusMP = 1;
    bool PlayerStay = true;
    public GameObject MyDrill;
    PlayerForce theForce;
    public float speedbonus;



    public LayerMask BlockLayer;
    /// <summary>
    /// Grid position the player is easing toward; every accepted step moves it by 0.5 on one axis.
    /// </summary>
    public Vector2 targetmove;
    [System.NonSerialized]
    public bool HoldUp;
    [System.NonSerialized]
    public bool HoldDown;
    [System.NonSerialized]
    public bool HoldLeft;
    [System.NonSerialized]
    public bool HoldRight;
    // Start is called before the first frame update
    void Start()
    {
        targetmove = transform.position;
        theForce = GetComponent<PlayerForce>();
    }

    void disall(){
        HoldDown = false;
        HoldUp = false;
        HoldLeft = false;
        HoldRight = false;
    }
    /// <summary>
    /// Each setter clears the other directions first, so at most one hold flag is true at a time;
    /// passing false releases all of them.
    /// </summary>
    public void UP(bool _up){disall();HoldUp = _up;}
    public void DOWN(bool _down){disall();HoldDown = _down;}
    public void LEFT(bool _left){disall();HoldLeft = _left;}
    public void RIGHT(bool _right){disall();HoldRight = _right;}
    
      
    // Update is called once per frame
    void Update()
    {
        float ourBonus = theForce.outputbonus;
        // speedbonus is added to the base speed before the energy multiplier applies.
        float _perspeed = (speed+speedbonus) * ourBonus;

        // All four keys are tried, but the first accepted step clears PlayerStay, so any later key
        // in the same frame is rejected.
        if (Input.GetKey(KeyCode.A)) { Left(); }
        if (Input.GetKey(KeyCode.D)) { Right(); }
        if (Input.GetKey(KeyCode.W)) { Top(); }
        if (Input.GetKey(KeyCode.S)) { Down(); }


        Vector2 _pos = new Vector2(transform.position.x, transform.position.y);



        // Held on-screen directions take priority in the order up, down, left, right, and only one
        // is tried per frame.
        if(HoldUp){Top();} 
        else if(HoldDown){Down();}
        else if(HoldLeft){Left();}
        else if(HoldRight){Right();}


        

       
        if (Vector2.Distance(transform.position, MyDrill.transform.position) < 1.3f && MyDrill.GetComponent<DrillMover>().canpickup)
        {
            MyDrill.GetComponent<DrillMover>().PickUp();

        }

        if (Vector2.Distance(_pos, targetmove) > 0.01f)
        {

            Vector2 _nextpos;
            // The Lerp fraction is deltaTime times speed over the remaining distance, so the
            // player covers about _perspeed units per second; for example speed 1, dt 0.02 and 0.5
            // left give 0.04 of the way, or 0.02 units. Lerp clamps the fraction at 1, so the
            // player never passes the target.
            _nextpos = Vector2.Lerp(_pos, targetmove, Time.deltaTime / Vector2.Distance(_pos, targetmove) * _perspeed);
            transform.position = new Vector3(_nextpos.x, _nextpos.y, transform.position.z);
            // New steps are accepted once the craft is within 0.15 of the target. Input can queue
            // the next half step before it arrives, and only one step is queued because each
            // accepted step sets the lock.
            if (Vector2.Distance(_pos, targetmove) > 0.15f)
            {
                PlayerStay = false;

            }
            else
            {
                PlayerStay = true;
            }
        }
        else
        {
            PlayerStay = true;
        }
    }



    void Left()
    {
        if (!PlayerStay)
            return;

        // The drill is turned toward the direction even when the step below turns out to be
        // blocked.
        MyDrill.GetComponent<DrillMover>().ChangePos(new Vector3(-1, 0, 0), 270);
        RaycastHit2D hit;
        // The cast starts from targetmove rather than the current position, so a queued step is
        // tested from where the previous step ends.
        hit = Physics2D.Linecast(targetmove, targetmove + new Vector2(-0.5f, 0), BlockLayer);
        if (!hit)
        {
            targetmove.x -= 0.5f;
            PlayerStay = false;
        }

    }
    void Right()
    {
        if (!PlayerStay)
            return;
        MyDrill.GetComponent<DrillMover>().ChangePos(new Vector3(1, 0, 0), 90);
        RaycastHit2D hit;
        hit = Physics2D.Linecast(targetmove, targetmove + new Vector2(0.5f, 0), BlockLayer);
        if (!hit)
        {
            targetmove.x += 0.5f;
            PlayerStay = false;
        }

    }
    void Top()
    {
        if (!PlayerStay)
            return;

        MyDrill.GetComponent<DrillMover>().ChangePos(new Vector3(0, 1, 0), 180);
        RaycastHit2D hit;
        hit = Physics2D.Linecast(targetmove, targetmove + new Vector2(0, 0.5f), BlockLayer);
        if (!hit)
        {

            targetmove.y += 0.5f;
            PlayerStay = false;
        }

    }
    void Down()
    {
        if (!PlayerStay)
            return;


        MyDrill.GetComponent<DrillMover>().ChangePos(new Vector3(0, -1, 0), 0);
        RaycastHit2D hit;
        hit = Physics2D.Linecast(targetmove, targetmove + new Vector2(0, -0.5f), BlockLayer);
        if (!hit)
        {

            targetmove.y -= 0.5f;
            PlayerStay = false;
        }
    }
}
