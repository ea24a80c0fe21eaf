/*
 * Empty component: Start and Update do nothing.
 */
using UnityEngine;

public class RatFiestaTraps : MonoBehaviour
{

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
