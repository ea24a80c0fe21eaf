/*
 * Shows the local player's profile card and the three leaders of a nearby-players ranking from
 * NearUsers, and moves the level view to a chosen player's sticker. AddLid starts a scale bounce
 * on the lid counter. Partway through, SetInfo rewrites the card, which until then shows one lid
 * fewer while lidToBeAdded is set. The "---" name written by SetNull marks a player without a
 * profile, and EnableInfo uses it to open ProximityOptions instead of the info panel. users[0] is
 * treated as the local player throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ProfileButton : MonoBehaviour
{
    public Image icon;

    public Text questionMark;

    public Text nameText;
    public Text rankText;
    public Text lidText;

    public Image infoIcon;
    public Text infoName;
    public Text infoRank;
    public Text infoLids;

    public Sprite[] iconSprites;

    public GameObject[] leaders;

    public GameObject profileInfo;

    public ProximityOptions proximitySettings;

    public NearUsers nearUsers;

    public Transform lidCount;

    public float lidBounceTime;
    Vector3 lidDefScale;
    public AnimationCurve bounceCurve;

    public bool lidToBeAdded;

    public UITracker uITracker;
    public LevelRewards levelRewards;

    // Use this for initialization
    void Start()
    {
        nearUsers = GameObject.Find("GlobalControl").GetComponent<NearUsers>();
        // Set above 1 so that no bounce plays until AddLid is called.
        lidBounceTime = 2.0f;
        lidDefScale = lidCount.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // The bounce pauses while ProximityOptions is choosing.
        if (lidBounceTime < 1.0f && !proximitySettings.choosing)
        {
            lidBounceTime += Time.unscaledDeltaTime * 1.61f;

            // Starting from AddLid's -1.38 and rising at 1.61 per second, this point comes after
            // about 1.09 s, and the end at 1.0 after about 1.48 s.
            if(lidBounceTime >= 0.38f)
            {
                if (lidToBeAdded)
                {
                    lidToBeAdded = false;
                    SetInfo();
                }
            }

            if (lidBounceTime >= 1.0f)
            {
                lidBounceTime = 1.0f;
            }

            lidCount.localScale = lidDefScale * bounceCurve.Evaluate(lidBounceTime);
        }
    }

    public void UpdateLeaders()
    {
        nearUsers.RankUsers();

        if(nearUsers.rankOrderUsers == null)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            // With fewer than three ranked users, the remaining leader slots are hidden.
            if(nearUsers.rankOrderUsers.Count <= i)
            {
                for(int j = i; j < 3; j++)
                {
                    leaders[j].SetActive(false);
                }
                break;
            }
            // StickerType is 1-based, hence the -1 on the sprite index.
            leaders[i].transform.GetChild(0).GetComponent<Image>().sprite = iconSprites[int.Parse(nearUsers.rankOrderUsers[i].StickerType) - 1];
            leaders[i].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = nearUsers.rankOrderUsers[i].PlayerName;
            leaders[i].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = nearUsers.rankOrderUsers[i].competitiveScore;
        }
    }

    public void moveToSticker(int index)
    {
        // Indexes 0 to 2 pick a leader; index 3 picks the local player and also opens the info.
        if(index == 3)
        {
            EnableInfo();
        }

        string targetUid = string.Empty;

        if(index < 3)
        {
            targetUid = nearUsers.rankOrderUsers[index].Uid;
        }
        else
        {
            targetUid = nearUsers.users[0].Uid;
        }

        List<GameObject> stickers = levelRewards.stickerObjects;

        // If no sticker has that uid, the view does not move.
        for(int i = 0; i < stickers.Count; i++)
        {
            if(stickers[i].GetComponent<PlayerIcon>().uid == targetUid)
            {
                uITracker.forceTo(stickers[i].transform.position.x, null);
                break;
            }
        }
    }

    public void AddLid()
    {
        lidBounceTime = -1.38f;

        Debug.Log("bounce");
    }

    public void SetNull()
    {
        nameText.text = "---";
        questionMark.enabled = true;
        icon.color = Color.grey;
    }

    public void SetInfo()
    {
        if(nearUsers.users == null)
        {
            return;
        }

        // A player who takes no part (no icon chosen, "pi" 0 as Cancel leaves it, or a spectator) keeps "---".
        if (nearUsers.users.Count == 0 || !NearUsers.takesPart())
        {
            return;
        }

        int compOffset = 0;

        if (lidToBeAdded)
        {
            compOffset = 1;
        }

        nameText.text = PlayerPrefs.GetString("username");
        rankText.text = string.Empty + nearUsers.GetOwnRank();
        // While lidToBeAdded is set, the shown count is one lower, so the new lid appears during
        // the bounce.
        lidText.text = string.Empty + (int.Parse(nearUsers.users[0].competitiveScore)- compOffset);

        // "pi" is also a 1-based icon index.
        icon.sprite = iconSprites[PlayerPrefs.GetInt("pi") - 1];
        icon.color = Color.white;

        infoName.text = PlayerPrefs.GetString("username");
        infoIcon.sprite = icon.sprite;
        infoRank.text = "Rank #" + nearUsers.GetOwnRank() + string.Empty;
        infoLids.text = string.Empty + (int.Parse(nearUsers.users[0].competitiveScore)- compOffset);

        questionMark.enabled = false;
    }

    public void EnableInfo()
    {
        // "---" here means SetNull ran or SetInfo never filled the card, so the player is sent to
        // the naming panel.
        if(nameText.text == "---")
        {
            proximitySettings.gameObject.SetActive(true);
            proximitySettings.StartSetting();
        }
        else
        {
            profileInfo.SetActive(true);
        }
    }

    public void ChangeName()
    {
        proximitySettings.gameObject.SetActive(true);
        profileInfo.SetActive(false);
        proximitySettings.StartSetting();
    }

    public void DisableInfo()
    {
        profileInfo.SetActive(false);
    }
}
