using UnityEngine;

/// <summary>
/// A valve on a stage. Its stage's steam (the pieces tagged "Steam", whose trigger pushes rats up)
/// stays off until a rat opens the valve; then the steam is on for good and the wheel turns.
/// </summary>
public class Valve : MonoBehaviour
{
	bool opened;
	float turnTime;
	float startAngle;

	void Start()
	{
		startAngle = transform.localEulerAngles.z;
		if (!opened)
		{
			setSteam(getStage(), false);
		}
	}

	void Update()
	{
		// Half a turn over half a second once opened.
		if (opened && turnTime < 1)
		{
			turnTime += Time.deltaTime * 2;
			if (turnTime > 1)
			{
				turnTime = 1;
			}
			transform.localEulerAngles = Vector3.forward * (startAngle + turnTime * 180);
		}
	}

	/// <summary>
	/// Turns the stage's steam on. Opening it again does nothing.
	/// </summary>
	public void open()
	{
		if (opened)
		{
			return;
		}
		opened = true;
		setSteam(getStage(), true);
	}

	/// <summary>
	/// The StageInstance this valve belongs to, or its topmost parent when there is none.
	/// </summary>
	Transform getStage()
	{
		Transform t = transform;
		while (t.parent != null)
		{
			t = t.parent;
			if (t.GetComponent<StageInstance>() != null)
			{
				return t;
			}
		}
		return t;
	}

	void setSteam(Transform parent, bool on)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.tag == "Steam")
			{
				child.gameObject.SetActive(on);
			}
			setSteam(child, on);
		}
	}
}
