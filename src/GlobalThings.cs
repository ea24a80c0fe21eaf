using UnityEngine;

/// <summary>
/// Sprites shared by every scene, on "GlobalControl".
/// </summary>
public class GlobalThings : MonoBehaviour
{
	// One icon per rat type, in type order.
	public Sprite[] ratIcons;
	// One icon per cheese type, in type order.
	public Sprite[] cheeseIcons;
	// Achievement reward icons by reward index: rats first, then cheeses.
	public Sprite[] achRewards;
	// Win screen graves, one per rat type.
	public Sprite[] graveStones;
}
