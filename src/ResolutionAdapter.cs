/*
 * Places four of the five named meta screens one screen away from the origin, one in each
 * direction, scaled so the offsets are in units of the reference height ValuesGlobal.screenHeight.
 * Start finds the children and positions them once. In the editor, where the component also runs
 * in edit mode, Update repositions them every frame so the layout follows game view resizes.
 */
using UnityEngine;

using System.Reflection;

[ExecuteInEditMode]
public class ResolutionAdapter : MonoBehaviour
{
	public RectTransform[] metaScreens;
	
	public float currentWidth;
	
	public float currentHeight;
	
	public float modifier;

	// Use this for initialization
	void Start ()
	{
		// Each child must exist under exactly these names, or Find returns null and Start throws.
		metaScreens = new RectTransform[5];
		
		metaScreens[0] = transform.Find("RatMaker").GetComponent<RectTransform>();
		
		metaScreens[1] = transform.Find("CheeseFactory").GetComponent<RectTransform>();
		
		metaScreens[2] = transform.Find("IAP").GetComponent<RectTransform>();
		
		metaScreens[3] = transform.Find("LevelChooser").GetComponent<RectTransform>();
		
		metaScreens[4] = transform.Find("Achievements").GetComponent<RectTransform>();

		positionChildren();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Application.isEditor)
		{
			positionChildren();
		}
	}

	void positionChildren()
	{
		modifier = getModifier();
	
		Vector2 resolution = getResolution();

		currentWidth = resolution.x;
		
		currentHeight = resolution.y;

		metaScreens[1].anchoredPosition = Vector3.right * resolution.x * modifier;
		
		metaScreens[2].anchoredPosition = Vector3.left * resolution.x * modifier;
		
		metaScreens[3].anchoredPosition = Vector3.up * resolution.y * modifier;
		
		metaScreens[4].anchoredPosition = Vector3.down * resolution.y * modifier;
	}

	public static Vector2 getResolution()
	{
		Vector2 resolution = Vector2.zero;
		
		if (Application.isEditor)
		{
			// In editor we need this to get the "full screen" size of the game screen.
			resolution = GetMainGameViewSize();
		}
		else
		{
			resolution = Vector2.right * Screen.currentResolution.width + Vector2.up * Screen.currentResolution.height;
		}

		return resolution;
	}
	
	public static float getModifier()
	{
		Vector2 res = getResolution();

		// For a 1080×2160 screen and a reference height of 1920, the modifier is 0.889, so
		// CheeseFactory sits at x = 960.
		return (ValuesGlobal.screenHeight / res.y);
	}

	public static Vector2 GetMainGameViewSize()
	{
		// UnityEditor.GameView resolves only where the editor assembly is loaded, which is why
		// getResolution calls this only in the editor.
		System.Type T           = System.Type.GetType("UnityEditor.GameView,UnityEditor");
		System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static);
		System.Object Res       = GetSizeOfMainGameView.Invoke(null,null);
		return (Vector2)Res;
	}
}
