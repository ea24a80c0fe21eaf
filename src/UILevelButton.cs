using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wires this button's click to the level chooser.
/// </summary>
public class UILevelButton : MonoBehaviour
{
	public LevelChooser levelChooser;

	// Use this for initialization
	void Start ()
	{
		GetComponent<Button>().onClick.AddListener(levelChooser.setLevel);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
