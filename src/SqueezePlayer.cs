using UnityEngine;

/// <summary>
/// Squashes the rat when it slams into something. Player freezes itself on the hit and calls
/// startSqueezing; the squeeze is timed here (ValuesGlobal.squeezeSpeed, about 0.19 s) and then
/// the motion is handed back with Player.release(). On the rat's own object only its sprite is
/// squashed, so the collider keeps its size.
/// </summary>
public class SqueezePlayer : MonoBehaviour
{
	Player player;
	Transform squashed;
	Vector3 defScale;
	Vector2 direction;
	// Below zero while idle, 0 to 1 while squeezing.
	float squeezeTime = -1;

	/// <summary>
	/// direction points from the contact to the rat; the squash runs along it.
	/// </summary>
	public void startSqueezing(Vector2 direction)
	{
		if (player == null)
		{
			player = findPlayer();
		}
		if (squeezeTime < 0)
		{
			squashed = transform;
			if (player != null && player.transform == transform && player.sprite != null)
			{
				squashed = player.sprite.transform;
			}
			defScale = squashed.localScale;
		}
		this.direction = direction;
		squeezeTime = 0;
	}

	void Update()
	{
		if (squeezeTime < 0)
		{
			return;
		}
		squeezeTime += Time.deltaTime * ValuesGlobal.squeezeSpeed;
		if (squeezeTime >= 1)
		{
			squeezeTime = -1;
			squashed.localScale = defScale;
			if (player != null)
			{
				player.release();
			}
			return;
		}
		// Up to 30% flatter along the hit and 15% wider across it, back again by the end.
		float squash = Mathf.Sin(squeezeTime * Mathf.PI) * 0.3f;
		Vector3 s = defScale;
		if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
		{
			s.x *= 1 - squash;
			s.y *= 1 + squash * 0.5f;
		}
		else
		{
			s.y *= 1 - squash;
			s.x *= 1 + squash * 0.5f;
		}
		squashed.localScale = s;
	}

	/// <summary>
	/// The Player on this object or the nearest one above it.
	/// </summary>
	Player findPlayer()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			Player p = t.GetComponent<Player>();
			if (p != null)
			{
				return p;
			}
		}
		return null;
	}
}
