/*
 * Moves the camera toward the player each frame, faster the farther away the player is, and keeps
 * it within a minimum x and a maximum y. It also keeps a smoothed frame time for a ms/fps readout
 * built in OnGUI.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
	[Header("Additional camera bounds")]
	public float minx = 10f;
	public float miny = 10f;
	float instantmovedist = 0.2f;

	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
 
		GUIStyle style = new GUIStyle();
 
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
	}

	private float deltaTime;

	public GameObject Player;

	void Update()
	{
		// Moves 10% of the way toward each new unscaled frame time, smoothing out spikes.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

		Vector3 pos = new Vector3(Player.transform.position.x, Player.transform.position.y, transform.position.z);
		// The step factor is twice the distance but at least 1, e.g. 3 units apart gives 6 ×
		// deltaTime.
		float dist = Mathf.Max(1f, Vector3.Distance(transform.position, pos)*2f);

		Vector3 finalpos = Vector3.Slerp(transform.position, pos, Time.deltaTime * dist);
		//x меняется
		if (finalpos.x < minx) finalpos.x = minx;
		//y меняется
		if (finalpos.y > miny) finalpos.y = miny;

		// The camera keeps its own z, so only x and y follow the player.
		transform.position = new Vector3(finalpos.x,finalpos.y, transform.position.z);
	}
}
