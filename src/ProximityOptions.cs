/*
 * Runs the name-and-icon setup for the nearby ranking. Start skips it when a username is already
 * stored. choosing stays true from StartSetting until Cancel or CancelHighScore, and ProfileButton
 * pauses its lid bounce meanwhile. StartIconChooser saves the uppercased name and moves on to the
 * icon panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProximityOptions : MonoBehaviour
{
    public GameObject question;
    public GameObject naming;
    public GameObject icon;

    public ProfileButton profileButton;
    public Text nameInput;
    public bool choosing;
    public NearUsers nearUsers;

    public GameObject typerContinue;

	// Use this for initialization
	void Start ()
    {
        nearUsers = GameObject.Find("GlobalControl").GetComponent<NearUsers>();

        if (PlayerPrefs.GetString("username") != string.Empty)
        {
            gameObject.SetActive(false);
            return;
        }

        StartSetting();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The continue button shows only when a name has been typed.
        if(nameInput.text.Length == 0)
        {
            typerContinue.SetActive(false);
        }
        else
        {
            typerContinue.SetActive(true);
        }
	}

    public void Cancel(bool ignore = false)
    {
        // With ignore set, the stored name and icon are kept and only the panel closes.
        if (!ignore)
        {
            PlayerPrefs.SetString("username", string.Empty);
            PlayerPrefs.SetInt("pi", 0);
        }

        nameInput.text = string.Empty;
        choosing = false;
        naming.SetActive(false);
        icon.SetActive(false);
        profileButton.SetNull();

        gameObject.SetActive(false);
    }

    public void StartSetting()
    {
        choosing = true;
        GetComponent<Image>().enabled = true;
        naming.SetActive(true);
    }

    public void StartNaming()
    {
        question.SetActive(false);
        naming.SetActive(true);
    }

    public void CancelHighScore()
    {
        choosing = false;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        // The panel object stays active; only its children are hidden.
        PlayerPrefs.SetString("username","spectator");
    }

    public void StartIconChooser()
    {
        PlayerPrefs.SetString("username", nameInput.text.ToUpperInvariant());
        naming.SetActive(false);
        icon.SetActive(true);
    }
}
