using UnityEngine;

/// <summary>
/// The info panel over the level map. While the pointer is over it the map (UITracker) does not
/// drag or take level taps through it. The panel is screen-space UI: its position is in pixels and
/// its pivot is its centre.
/// </summary>
public class InfoList : MonoBehaviour
{
	public bool isMouseOver;

	void Update()
	{
		RectTransform rt = GetComponent<RectTransform>();
		if (rt == null)
		{
			isMouseOver = false;
			return;
		}
		Vector3 p = Input.mousePosition;
		Vector3 c = rt.position;
		float halfW = rt.sizeDelta.x * rt.localScale.x * 0.5f;
		float halfH = rt.sizeDelta.y * rt.localScale.y * 0.5f;
		isMouseOver = Mathf.Abs(p.x - c.x) <= halfW && Mathf.Abs(p.y - c.y) <= halfH;
	}

	// A hidden panel cannot be under the pointer.
	void OnDisable()
	{
		isMouseOver = false;
	}
}
