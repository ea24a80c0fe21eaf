using UnityEngine;

/// <summary>
/// A paint splat left where a rat hits something. It takes splatColor when it appears, so the
/// colour must be set right after it is spawned.
/// </summary>
public class Splatter : MonoBehaviour
{
	public Color splatColor = Color.white;

	void Start()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
		{
			sr.color = splatColor;
		}
	}
}
