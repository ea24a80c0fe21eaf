using UnityEngine;

/// <summary>
/// The rat fiesta: rats rain down and wiggle (RatFiestaRatMovement) until the player taps; the
/// bomb then goes off where the tap lands and blows them away. bombPos stays zero until then. The
/// rats are screen-space UI, so the tap's pixel position is in their space.
/// </summary>
public class RatFiesta : MonoBehaviour
{
	public Vector3 bombPos;

	/// <summary>
	/// Each rat under this object falls at a speed picked between these, in units per frame at
	/// 60 fps; RatFiestaRatMovement.Speed has no inspector field, so it is handed out here.
	/// </summary>
	public int minRatSpeed = 2;

	public int maxRatSpeed = 4;

	void Start()
	{
		foreach (RatFiestaRatMovement rat in GetComponentsInChildren<RatFiestaRatMovement>())
		{
			rat.Speed = Random.Range(minRatSpeed, maxRatSpeed + 1);
		}
	}

	void Update()
	{
		if (bombPos == Vector3.zero && Input.GetMouseButtonDown(0))
		{
			Vector3 p = Input.mousePosition;
			p.z = 0;
			// Zero means "not yet", so a tap on the very corner goes off a pixel in.
			if (p == Vector3.zero)
			{
				p = new Vector3(1, 1, 0);
			}
			bombPos = p;

			GameObject sound = GameObject.Find("GlobalControl/SoundControl");
			if (sound != null)
			{
				SoundControl sc = sound.GetComponent<SoundControl>();
				if (sc != null && sc.boom != null)
				{
					sc.playSound(sc.boom);
				}
			}
		}
	}
}
