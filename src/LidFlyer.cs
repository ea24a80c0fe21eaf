using UnityEngine;

/// <summary>
/// A lid earned on the level map: after FastStart it flies in an upward arc from where it was
/// placed to uiTarget (the lid counter of profileButton when none is given) and is removed on
/// arrival. The flight takes as long as the button's lid bounce needs to start (AddLid: -1.38 at
/// 1.61 per second), so the counter bounces as the lid lands.
/// </summary>
public class LidFlyer : MonoBehaviour
{
	public ProfileButton profileButton;
	public Transform uiTarget;

	Vector3 startPos;
	Vector3 defScale;
	float flyTime = -1;
	const float flyLength = 1.38f / 1.61f;

	/// <summary>
	/// Must be called after placing it and setting its targets.
	/// </summary>
	public void FastStart()
	{
		startPos = transform.position;
		defScale = transform.localScale;
		flyTime = 0;
	}

	void Update()
	{
		if (flyTime < 0)
		{
			return;
		}
		Transform target = uiTarget;
		if (target == null && profileButton != null)
		{
			target = profileButton.lidCount;
		}
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}
		// Unscaled like the menu's other animations; the target is followed as the map camera moves.
		flyTime += Time.unscaledDeltaTime / flyLength;
		if (flyTime >= 1)
		{
			Destroy(gameObject);
			return;
		}
		Vector3 end = target.position;
		end.z = startPos.z;
		// Smooth start and stop, lifted by up to a fifth of the distance in the middle.
		float t = flyTime * flyTime * (3 - 2 * flyTime);
		float lift = Vector3.Distance(startPos, end) * 0.2f * Mathf.Sin(flyTime * Mathf.PI);
		transform.position = Vector3.Lerp(startPos, end, t) + Vector3.up * lift;
		transform.localScale = defScale * (1 - flyTime * 0.4f);
	}
}
