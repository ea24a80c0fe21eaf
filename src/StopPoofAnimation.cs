/*
 * Freezes this object's Animator and rebinds it; Start must run before StopAnim.
 */
using UnityEngine;

public class StopPoofAnimation : MonoBehaviour
{
	private Animator poof;

	void Start ()
	{
		poof = GetComponent<Animator>();
	}
	
	void Update ()
	{
	}

	public void StopAnim()
	{
		poof.speed = 0f;

		poof.Rebind();
	}
}
