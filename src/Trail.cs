using UnityEngine;

/// <summary>
/// A rat's or the aim dummy's trail. Once disappear is set it fades out over about two thirds of a
/// second and then removes itself; a trail still attached to its rat waits, faded, until it is
/// let go.
/// </summary>
public class Trail : MonoBehaviour
{
	public bool disappear;

	float fade = 1;
	bool fading;
	TrailRenderer line;
	Color startColor;
	Color endColor;

	void Update()
	{
		if (!disappear)
		{
			return;
		}
		if (!fading)
		{
			// The colours are taken when the fade begins, after the rat has tinted them.
			fading = true;
			line = GetComponent<TrailRenderer>();
			if (line != null)
			{
				startColor = line.startColor;
				endColor = line.endColor;
			}
		}
		// Unscaled, so the slow motion near the goal does not hold the trail on screen.
		fade -= Time.unscaledDeltaTime * 1.5f;
		if (fade < 0)
		{
			fade = 0;
		}
		if (line != null)
		{
			Color s = startColor;
			s.a *= fade;
			line.startColor = s;
			Color e = endColor;
			e.a *= fade;
			line.endColor = e;
		}
		if (fade == 0 && transform.parent == null)
		{
			Destroy(gameObject);
		}
	}
}
