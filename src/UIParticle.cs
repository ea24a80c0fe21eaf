using UnityEngine;

/// <summary>
/// A win screen spark: after fastStart it flies in a slight arc from where it was spawned to
/// targetPos, shrinking on the way, and is removed on arrival.
/// </summary>
public class UIParticle : MonoBehaviour
{
	public Vector3 targetPos;

	Vector3 startPos;
	Vector3 side;
	Vector3 defScale;
	float speed;
	float flyTime = -1;

	/// <summary>
	/// Must be called after placing it and setting targetPos.
	/// </summary>
	public void fastStart()
	{
		startPos = transform.position;
		defScale = transform.localScale;
		Vector3 d = targetPos - startPos;
		// Each spark bends to its own side, by up to 35% of the distance.
		side = new Vector3(-d.y, d.x, 0) * Random.Range(-0.35f, 0.35f);
		// About 0.6 to 0.9 s of flight.
		speed = Random.Range(1.1f, 1.7f);
		flyTime = 0;
	}

	void Update()
	{
		if (flyTime < 0)
		{
			return;
		}
		// Unscaled, as the win zoom slows Time.timeScale.
		flyTime += Time.unscaledDeltaTime * speed;
		if (flyTime >= 1)
		{
			Destroy(gameObject);
			return;
		}
		// Eases in, so the sparks pick up speed toward the target.
		float t = flyTime * flyTime;
		transform.position = Vector3.Lerp(startPos, targetPos, t) + side * Mathf.Sin(flyTime * Mathf.PI);
		transform.localScale = defScale * (1 - flyTime * 0.5f);
	}
}
