using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Screendrag is a class for defining a game object as a "draggable through screens" tool
public class ScreenDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	// References to the meta screens
	private GameObject[] metaScreens;

	public MetaControl metacontrol;

	private Vector2 origPos;

	private PointerEventData pd;

	public int currentScreenIndex;

	public string currentScreen = "meta";

	public int direction;

	private Dictionary<string, int[]> allowedDirections = new Dictionary<string, int[]>();

	// Use this for initialization
	void Start ()
	{
		// Start UI manager
		metaScreens = new GameObject[5];
		
		// Order here differs from ResolutionAdapter's array; indexes are not shared between the
		// two.
		metaScreens[0] = transform.parent.transform.Find("RatMaker").gameObject;
        
        metaScreens[1] = transform.parent.transform.Find("Achievements").gameObject;
        
        metaScreens[2] = transform.parent.transform.Find("CheeseFactory").gameObject;
        
        metaScreens[3] = transform.parent.transform.Find("IAP").gameObject;
        
        metaScreens[4] = transform.parent.transform.Find("LevelChooser").gameObject;

		// meta allowed to all directions
		int[] meta = new int[] { 0, 1, 2, 3 };

		int[] achievements = new int[] { 3 };

		int[] factory = new int[] { 2 };
		
		int[] shop = new int[] { 0 };

		int[] levels = new int[] { 1 };

		allowedDirections.Add("meta", meta);

		allowedDirections.Add("achievements", achievements);

		allowedDirections.Add("factory", factory);

		allowedDirections.Add("shop", shop);

		allowedDirections.Add("levels", levels);
    }
		
	// Update is called once per frame
	void Update ()
	{
	}

	// Interface functions for dragging objects with touch or pointer
	public void OnBeginDrag(PointerEventData pointerdata)
	{
		this.origPos = pointerdata.position;
		this.pd = pointerdata;
	}

	public void OnDrag(PointerEventData pointerdata)
	{
		MoveMain(pointerdata.position);
	}

	public void OnEndDrag(PointerEventData pointerdata)
	{
	}
	// end interface functions
	private void disableNonVisible()
	{
		for (int i = 0; i < metaScreens.Length; i++)
		{
			metaScreens[i].SetActive(false);
		}
	}

	/// <summary>
	/// Turns a pointer move into a swipe direction and asks MetaControl to move if the current
	/// screen allows it.
	/// </summary>
	private void MoveMain(Vector2 curPos)
	{
		// Moves of one pixel or less are ignored as taps.
		if (Vector2.Distance(this.origPos, curPos) > 1)
		{
			/* prevent parent from hijacking the event after this script has accpeted
			 * in other words: disable dragging so the drag
			 */
			pd.pointerDrag = null;

			float diffX = this.origPos.x - curPos.x;
			float diffY = this.origPos.y - curPos.y;
			// Ties go to vertical movement.
			bool xMoreMovement = Mathf.Abs(diffX) > Mathf.Abs(diffY) ? true : false;
			if (xMoreMovement)
			{
				// numbers 0 and 2 actually reflect to the places where the next screen should be in relation to the meta control, because all the screens are the same, so it doesn't matter what we call direction what. so 0 - the screen is to the right of the meta control, 2 - the screen is to the left of meta control. 1 and 3 are for up and down
				if (diffX > 0)
				{
					this.direction = 0;
				}
				else
				{
					this.direction = 2;
				}
			}
			else
			{
				if (diffY > 0)
				{
					this.direction = 3;
				}
				else
				{
					this.direction = 1;
				}
			}

			bool allowedDir = false;

			// A finger moving left, right, up or down asks for MetaControl's position 1, 3, 2 or 4.
			int navDir = 0;

			if (this.direction == 0)
			{
				navDir = 1;
			}

			if (this.direction == 2)
			{
				navDir = 3;
			}

			if (this.direction == 1)
			{
				navDir = 2;
			}

			if (this.direction == 3)
			{
				navDir = 4;
			}


			// currentScreen must be a key added in Start, or the lookup throws.
			for (int i = 0; i < this.allowedDirections[currentScreen].Length; i++)
			{
				if (this.direction == allowedDirections[currentScreen][i])
				{
					allowedDir = true;

					break;
				}
			}

			if (allowedDir)
			{
				this.metacontrol.move(navDir);
			}
		}
	}

	/// <summary>
	/// Tracks which screen is now shown from MetaControl's position code; codes with no case for
	/// the current screen leave it unchanged.
	/// </summary>
	public void UpdateScreen(int pos)
	{
		switch(this.currentScreen)
		{
			case "meta":
				if (pos == 4)
				{
					this.currentScreen = "levels";
				}

				if (pos == 1)
				{
					this.currentScreen = "factory";
				}
				
				if (pos == 2)
				{
					this.currentScreen = "achievements";
				}

				if (pos == 3)
				{
					this.currentScreen = "shop";
				}
				
				break;
			case "achievements":
				if (pos == 4)
				{
					this.currentScreen = "meta";
				}
				
				break;
			case "shop":
				if (pos == 1)
				{
					this.currentScreen = "meta";
				}
				
				break;
			case "factory":
				if (pos == 3)
				{
					this.currentScreen = "meta";
				}
				
				// Position 5 moves straight from factory to shop.
				if (pos == 5)
				{
					this.currentScreen = "shop";
				}
				
				break;
			case "levels":
				if (pos == 2)
				{
					this.currentScreen = "meta";
				}
				
				break;
			default:
				break;
		}
	}
}
