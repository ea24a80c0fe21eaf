using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the saved "dust" amount in every listed text.
/// </summary>
public class StoreControl : MonoBehaviour
{
	public Text[] dustText;

	private int dustAmount;
	
	// Use this for initialization
	void Start ()
	{
		dustAmount = PlayerPrefs.GetInt("dust");
		
		for (int i = 0; i < dustText.Length; i++)
		{
			dustText[i].text = dustAmount.ToString();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Re-read every frame so changes made elsewhere show at once.
		dustAmount = PlayerPrefs.GetInt("dust");
		
		for (int i = 0; i < dustText.Length; i++)
		{
			dustText[i].text = dustAmount.ToString();
		}
	}

	/// <summary>
	/// Buys this much dust through the store; it is added once the purchase is paid.
	/// </summary>
	public void BuyButtonClick(int dust)
	{
		Stores.Store.Purchase("dust" + dust, paid => { if (paid) PlayerPrefs.SetInt("dust", PlayerPrefs.GetInt("dust") + dust); });
	}
}
