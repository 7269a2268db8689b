using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ItemMagnet : MonoBehaviour
{
	//settings
	public GameObject Player;

	public float maxoffset = 0.25f;//погрешность для конечного результата
	public int maxtargets = 1;//максимальное число обрабатываемых целей
	public float range = 5f;//зона досягаемости
	public float speed = 1f;//скорость подлета
	
	[Header("Buffs")]
	public int totalmaxtargets = 1;
	public float totalrange = 5f;
	public float totalspeed = 1f;
	public float totalrangemp = 10f;
	
	public List<GameObject> MagnetsTarget = new List<GameObject>();

	/// <summary>
	/// Bonuses are added to the base values each call, and the range multiplier is always reset to
	/// 1.5 times the total range.
	/// </summary>
	public void UpdateStats(int _totalmax, float _range, float _speed)//обновление данных
	{
		totalmaxtargets = maxtargets + _totalmax;
		totalrange = range + _range;
		totalspeed = speed + _speed;
		totalrangemp = totalrange * 1.5f;
	}

	void Start ()
	{
		UpdateStats(0, 0, 0f);
		StartCoroutine(ScanTheMagnetTargets());
		// Filled with ten empty slots so Update finds only nulls until the first scan finishes.
		MagnetsTarget.AddRange(new GameObject[10]);
	}
	float eatcounter;

	IEnumerator ScanTheMagnetTargets()
	{
		yield return new WaitForSeconds(0.1f);
		
		GameObject[] droppedlist = GameObject.FindGameObjectsWithTag("droppedObj");
		List <GameObject> sorted = droppedlist.OrderBy(x =>  Vector2.Distance(transform.position, x.transform.position)).ToList();
		//меняем порядок в порядке возрастания расстояния dropped объектов от игрока
		for (int i=0; i < sorted.Count; i++)
		{
			//говорим объекту, чтобы он не подчинялся физике, т е не выкидывался вдалеке из магнита, пока в него вставляется дроп
			//корутина будет постоянно запускаться для того, чтобы отслеживать значение Vector3.Distance
			//если это значение станет больше, то объект опять включится под воздействие физики
			bool canadd = false;
			if (Player)
			{
				// i+1 counts the targets taken so far, so only as many closest drops as fit in the
				// inventory are pulled.
				canadd = Player.GetComponent<Inventory>().IWandAdd(i+1);
			}
			else
			{
				canadd = true;
			}

			if (Vector3.Distance(transform.position, sorted[i].transform.position) > totalrange || i >= totalmaxtargets || !canadd)
			{
				if (!sorted[i].GetComponent<Rigidbody2D>().simulated)
				{
					// Rejected drops get their physics back so they are no longer held in the air.
					sorted[i].GetComponent<Rigidbody2D>().simulated = true;
				}
				sorted[i] = null;
			}
		}

		MagnetsTarget = sorted;//только те обьекты которые в радиусе и удовлетворяют условиям
		// Starts itself again, so the scan repeats every 0.1 seconds for the life of the object.
		StartCoroutine(ScanTheMagnetTargets());
	}
	
	void Update()
	{
		//эффект притягивания
		for (int i = 0; i < MagnetsTarget.Count; i++)
		{
			if (MagnetsTarget[i] != null) {
				if (MagnetsTarget[i].GetComponent<Rigidbody2D>().simulated) {
					MagnetsTarget[i].GetComponent<Rigidbody2D>().simulated = false;
				}
				float dist = Vector3.Distance(MagnetsTarget[i].transform.position, transform.position);
				// Far targets get a larger divisor and move slower; targets closer than 0.8 move
				// five times faster.
				float tempdist = dist > totalrange * 0.8f ? dist * 10 : 
						dist > totalrange * 0.6f ? dist * 5 : 
						dist > totalrange * 0.4f ? dist * 2 :
						dist < 0.8f ? dist/5 : dist;
				Vector3 finalpos = Vector3.Lerp(MagnetsTarget[i].transform.position, transform.position, totalspeed/tempdist * Time.deltaTime); 

				//сохраняет высоту предмета
				finalpos.z = MagnetsTarget[i].transform.position.z;
				MagnetsTarget[i].transform.position = finalpos;
				//уменьшаем объект
				if (dist < 0.8f)
				{
					// Scale shrinks by about 8% each frame once the target is close; when the
					// squared size is below 0.01 the item is taken.
					MagnetsTarget[i].transform.localScale *= Mathf.Min(0.92f, 800f * Time.deltaTime);
					//если он самый маленький, то добавляем в инвентарь
					if (MagnetsTarget[i].transform.localScale.sqrMagnitude < 0.01f)
					{
						if (Player)
						{
							Player.GetComponent<Inventory>().AddItem(MagnetsTarget[i].name);
						} else
						{
							// With no Player set, this object acts as the black hole and grows
							// with each item it eats.
							if (GetComponent<WorkingGenerator>())
							{
								GetComponent<WorkingGenerator>().AddBio(MagnetsTarget[i].name);
							} 

							bool buff = GameObject.Find("Player").GetComponent<UpgradeSystem>().GetTotalBuff("blackhole2") == 1;
							totalspeed+= buff ? 0.1f : 0.05f;
							totalrange+= buff ? 0.1f : 0.05f;
							totalrangemp+= buff ? 0.1f : 0.05f;

							eatcounter++;
							// One extra target per 11 eaten items with the buff, otherwise per 16.
							if (eatcounter > (buff ? 10 : 15))
							{
								eatcounter = 0f;
								totalmaxtargets++;
							}

							GameObject.Find("Player").GetComponent<Skills>().BlackHole.BHEat(buff);
							transform.localScale = transform.localScale + new Vector3(0.01f, 0.01f, 0.01f);
						}
						Destroy(MagnetsTarget[i]);
					}
				}
			}
		}
	}
}
