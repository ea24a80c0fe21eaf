using UnityEngine;

/// <summary>
/// A button on a stage. The first rat to touch it presses it for good, which opens the goal's lid
/// (Goal, LidOpener) and slides doors (DoorOpen). The aim dummy and other bodies do not press it.
/// </summary>
public class TriggerButton : MonoBehaviour
{
	public bool hasCollided;

	void OnTriggerEnter2D(Collider2D other)
	{
		press(other.gameObject);
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		press(collision.gameObject);
	}

	void press(GameObject other)
	{
		if (hasCollided || other.GetComponent<Player>() == null)
		{
			return;
		}
		hasCollided = true;

		GameObject sound = GameObject.Find("GlobalControl/SoundControl");
		if (sound != null)
		{
			SoundControl sc = sound.GetComponent<SoundControl>();
			if (sc != null && sc.triggerDoor != null)
			{
				sc.playSound(sc.triggerDoor);
			}
		}
	}
}
