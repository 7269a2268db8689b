/*
 * A minable block: it keeps health scaled by hpmult, refuses damage from drills below its tier,
 * and when health runs out it leaves the drill's target list, spawns its drop and destroys itself.
 * Blocks named "glowcrystal" also get a random light color at start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TheMiningBlock : MonoBehaviour
{
    public int min_mine_tier = 0;
    [System.NonSerialized]
    public float health;
    public float maxhealth = 100f;
    public float hpmult = 1f;
    public GameObject droppedprefab;
    [System.NonSerialized]
    public GameObject PlayerObj;
    public bool candestroy = true;

    private void Awake()
    {
        PlayerObj = GameObject.Find("Player");
        // maxhealth itself is scaled, so it holds the scaled value afterwards; 100 with hpmult 2
        // gives 200.
        maxhealth *= hpmult;
        health = maxhealth;
    }

    private void Start()
    {
        if (this.gameObject.name == "glowcrystal") {
            Color color = new Color(1f, 1f, 1f);

            // Integer Random.Range returns 0 to 6, one for each case; the color goes to the Light
            // on the first child.
            switch (Random.Range(0, 7)) {
                case 0:
                color = new Color(0.9f,0.9f,0.4f);
                    break;
                case 1:
                    color = new Color(0.75f, 0.85f, 0.45f);
                    break;
                case 2:
                    color = new Color(0.87f, 0.58f, 0.45f);
                    break;
                case 3:
                    color = new Color(0.45f, 0.8f, 0.9f);
                    break;
                case 4:
                    color = new Color(0.48f, 0.34f, 0.82f);
                    break;
                case 5:
                    color = new Color(0.5f, 0.0f, 0.0f);
                    break;
                case 6:
                    color = new Color(0f, 0.5f, 0.0f);
                    break;

                default:
                    color = new Color(1f,1f,1f);
                    break;
            }
            this.gameObject.transform.GetChild(0).gameObject.GetComponent<Light>().color = color;
        }
    }

    /// <summary>
    /// Every 3 to 6 seconds it hides the sprite when the player is over 50 units away, shows it
    /// otherwise, then restarts itself.
    /// </summary>
    IEnumerator CheckToEnable() {
        yield return new WaitForSeconds(Random.Range(3,7));

        if(Vector3.Distance(transform.position, PlayerObj.transform.position) > 50f)
        {
            this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }
        else {
            this.gameObject.GetComponent<SpriteRenderer>().enabled = true;
        }
        StartCoroutine(CheckToEnable());
    }

    /// <summary>
    /// Returns false when the hit is refused (the block cannot be destroyed, or the drill tier is
    /// below min_mine_tier); otherwise it returns true, including on the hit that destroys the
    /// block.
    /// </summary>
    public bool Damage(GameObject drill, float _dmg) // 100 health for block
    {
        if (!candestroy) return false;

        if (min_mine_tier > drill.GetComponent<DrillMover>().Drill_Tier) return false;

        health -= _dmg;
        
        

        if (health <= 0)
        {
            drill.GetComponent<DrillMover>().MiningTargets.Remove(this.gameObject);

            if (droppedprefab)
            {
                GameObject go = Instantiate(droppedprefab,
                transform.position - transform.localScale/2 + new Vector3(Random.Range(0f, transform.localScale.x), Random.Range(0f, transform.localScale.y), 0),
                Quaternion.identity);
                go.name = this.gameObject.name;
                go.GetComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;
            }

            Destroy(this.gameObject);
        }
        return true;
    }

    private void Update()
    {
    }
}
