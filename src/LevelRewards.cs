/*
 * Spawns a LevelRewardVisual over each level whose reward is not yet collected, and keeps parallel
 * lists so a claim can be traced back to its saved entry. Claims run through askToCollect and then
 * collectReward. It also places a sticker for each nearby user on the level spot given by that
 * user's score, stacking users who share a spot, and rebuilds every sticker when the user list
 * updates.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelRewards : MonoBehaviour
{
    public GameObject rewardVisualPrefab;
	public Sprite transparentLid;
	public SelectCheese factory;
	public ExtraBoosterMeta extraMeta;
	public Transform rewardParent;
	public MetaControl mc;
	NearUsers nearUsers;
	public UITracker tracker;

	public Sprite[] stickerSprites;
	public GameObject[] stickers;
	public List<GameObject> stickerObjects;
	public Color[] colors;
	public Sprite[] sprites;
	public List<int> stickerStacks;
	/// <summary>
	/// rewards, rewardTypes, rewardEntries and tracker.rewards are filled together, so one position
	/// names the same reward in all four; collecting holds such a position, or -1 when no claim is
	/// pending.
	/// </summary>
	List<LevelRewardVisual> rewards;
	List<int> rewardTypes;
	List<int> rewardEntries;

	public ProximityOptions iconChooser;

	public int collecting;
	bool spawnedStickers;

    void Start()
    {
		stickerObjects = new List<GameObject>();
		stickerStacks = new List<int>();
        spawnAllNonCollectedRewards();
		collecting = -1;
		nearUsers = GameObject.Find("GlobalControl").GetComponent<NearUsers>();
		spawnedStickers = false;
	}

	void Update()
	{
		if (nearUsers.users != null)
		{
			if(!iconChooser.choosing)
			{
				// Rebuilds when users first exist or when NearUsers raises haveUpdatedUsers,
				// clearing that flag first; nothing happens while iconChooser.choosing is set, so
				// a pending update waits.
				if((nearUsers.users.Count > 0 && !spawnedStickers) || nearUsers.haveUpdatedUsers)
				{
					nearUsers.haveUpdatedUsers = false;
					deleteStickers();
					spawnUserStickers();
					iconChooser.profileButton.nearUsers.RankUsers();
					iconChooser.profileButton.UpdateLeaders();
					iconChooser.profileButton.SetInfo();
				}
			}
		}
	}

	void deleteStickers()
	{
		for (int i = 0; i < stickerObjects.Count; i++)
		{
			Destroy(stickerObjects[i]);
		}
		stickerObjects = new List<GameObject>();
		stickerStacks = new List<int>();
	}

	void spawnTestSticker()
	{
		// The test sticker is not added to stickerObjects, so deleteStickers never removes it.
		GameObject obj = Instantiate(stickers[0]);
		PlayerIcon pi = obj.GetComponent<PlayerIcon>();
		pi.name = "test";
		pi.oldPosition = 1;
	}

	public List<User> GetUsersInSpot(int spot)
	{
		List<User> retVal = new List<User>();
		// Matches each sticker on this spot to users by uid; the order follows stickerObjects, and
		// the list is empty when no sticker sits there.
		for (int i = 0; i < stickerObjects.Count; i++)
		{
			if(stickerObjects[i].GetComponent<PlayerIcon>().position == spot)
			{
				for (int j = 0; j < nearUsers.users.Count; j++)
				{
					if(stickerObjects[i].GetComponent<PlayerIcon>().uid == nearUsers.users[j].Uid)
					{
						retVal.Add(nearUsers.users[j]);
					}
				}
			}
		}
		return retVal;
	}

	void spawnUserStickers()
	{
		for (int i = 0; i < nearUsers.users.Count; i++)
		{
			GameObject obj = Instantiate(stickers[0]);
			// StickerType is parsed as an integer, so a non-numeric value throws. The 1-based type is
			// clamped to the range 1 to stickerSprites.Length, then made an index.
			int sprite = Mathf.Clamp(int.Parse(nearUsers.users[i].StickerType), 1, stickerSprites.Length) - 1;
			obj.GetComponent<SpriteRenderer>().sprite = stickerSprites[sprite];
			PlayerIcon pi = obj.GetComponent<PlayerIcon>();
			pi.playerName = nearUsers.users[i].PlayerName;
			pi.position = int.Parse(nearUsers.users[i].Score);
			// localIndex counts the earlier stickers on the same spot, and the second loop stores
			// each spot's total: three users scoring 5 get localIndex 0, 1 and 2 and localTotals
			// 3.
			int stackamount = 0;
			for (int j = 0; j < stickerStacks.Count; j++)
			{
				if(stickerStacks[j] == pi.position)
				{
					stackamount++;
				}
			}
			pi.localIndex = stackamount;
			
			stickerStacks.Add(pi.position);
            pi.uid = nearUsers.users[i].Uid;
			stickerObjects.Add(obj);
			pi.mc = mc;
			pi.fastStart();
			spawnedStickers = true;
		}
		for (int i = 0; i < stickerObjects.Count; i++)
		{
			int amount = 0;
			for (int j = 0; j < stickerStacks.Count; j++)
			{
				if(stickerStacks[j] == stickerObjects[i].GetComponent<PlayerIcon>().position)
				{
					amount++;
				}
			}
			stickerObjects[i].GetComponent<PlayerIcon>().localTotals = amount;
		}
	}

	void spawnAllNonCollectedRewards()
	{
		tracker.rewards = new List<int>();
		rewardTypes = new List<int>();
		rewardEntries = new List<int>();
		rewards = new List<LevelRewardVisual>();
        for (int i = 0; i < ValuesGlobal.levelRewards.Length; i++)
        {
			// A missing key reads as 0, so an entry counts as uncollected until collectReward
			// writes 1; each entry must be level;type or int.Parse throws.
			if(PlayerPrefs.GetInt("lrc" + i) == 0)
			{
				string[] parts = ValuesGlobal.levelRewards[i].Split(";"[0]);
				int level = int.Parse(parts[0]);
				int type = int.Parse(parts[1]);
				tracker.rewards.Add(level);
				rewardTypes.Add(type);
				rewardEntries.Add(i);
				// Child 4 of a level slot holds its lid sprite, replaced here by transparentLid.
				transform.GetChild(level).GetChild(4).GetComponent<SpriteRenderer>().sprite = transparentLid;
				
				// Generate reward display in level
				GameObject obj = Instantiate(rewardVisualPrefab, rewardParent);
				obj.transform.position = transform.GetChild(level).position + (Vector3.back * 1.5f);
				rewards.Add(obj.GetComponent<LevelRewardVisual>());
				if(type >= 4)
				{
					obj.transform.Find("GameObject").transform.localScale *= 1.8f;
				}
				rewards[rewards.Count - 1].glowColor = colors[type];
				rewards[rewards.Count - 1].rewardSprite = sprites[type];
				rewards[rewards.Count - 1].lr = this;
				rewards[rewards.Count - 1].index = level;
				// This is the same unlock test updateLevels uses, so when the scene does not open
				// in levels an already unlocked level shows its reward at once.
				if(!mc.openInLevels && PlayerPrefs.GetInt("sgl" + (level - 2)) > 0)
				{
					rewards[rewards.Count - 1].forceShow = true;
				}
			}
        }
    }

	public void askToCollect(int index)
	{
		// index is a list position, not a level number; collectReward depends on it being set
		// here.
		collecting = index;
		extraMeta.claimable.SetActive(true);
		extraMeta.claimImg.sprite = sprites[rewardTypes[collecting]];
		if(rewardTypes[collecting] < 4)
		{
			// Juice icons are narrowed to 80% of their height, so the shared image narrows only
			// once however many juices are claimed.
			Vector3 scale = extraMeta.claimImg.transform.localScale;
			scale.x = scale.y * 0.8f;
			extraMeta.claimImg.transform.localScale = scale;
			extraMeta.claimTitle.text = "New juice!";
		}
		else if(rewardTypes[collecting] == 4)
		{
			extraMeta.claimTitle.text = "Super booster";
		}
		else if(rewardTypes[collecting] == 5)
		{
			extraMeta.claimTitle.text = "Gravity Booster";
		}
	}

	public void collectReward()
	{
		extraMeta.claimable.SetActive(false);
		// rewardEntries maps back to the original entry number: if only entries 0 and 2 are
		// uncollected, positions 0 and 1 save lrc0 and lrc2.
		PlayerPrefs.SetInt("lrc" + rewardEntries[collecting], 1);
		if(rewardTypes[collecting] < 4)
		{
			// Juice types 0 to 3 are saved under ctu keys numbered 1 to 4.
			PlayerPrefs.SetInt("ctu" + (rewardTypes[collecting] + 1), 1);
			rewards[collecting].claimEffect();
			factory.updateGooStates();
		}
		else
		{
			if(rewardTypes[collecting] == 4)
			{
				PlayerPrefs.SetInt("neu", 1);
			}
			if(rewardTypes[collecting] == 5)
			{
				PlayerPrefs.SetInt("deu", 1);
			}
			// Types 4 and 5 pass 1 and 2 to animate, starting from the level's screen position.
			extraMeta.animate(rewardTypes[collecting] - 3, Camera.main.WorldToScreenPoint(transform.GetChild(rewards[collecting].index).transform.position));
			rewards[collecting].close();
		}
		collecting = -1;
	}
}
