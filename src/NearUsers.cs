using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;

/// <summary>
/// The nearby-players leaderboard, on "GlobalControl". The player's record is kept in the database
/// under "users/{uid}" and every record is read back: users[0] is the player, followed by the
/// nearest others. A player takes part once a name and a sticker are chosen ("username" other
/// than "spectator", "pi" from 1); until then the list stays empty. Score is the map position
/// (the level the player has reached), competitiveScore the lids (levels with three stars).
/// </summary>
public class NearUsers : MonoBehaviour
{
	public List<User> users;
	public List<User> rankOrderUsers;
	public bool haveUpdatedUsers;
	public float latitude;
	public float longitude;

	// How many other players are kept, nearest first.
	const int maxOthers = 20;

	Task<FirebaseUser> signIn;
	string uid;
	DatabaseReference usersRef;
	Task<DataSnapshot> pendingRead;
	bool started;
	bool updateWanted;
	float usedLatitude;
	float usedLongitude;

	void Awake()
	{
		if (users == null)
		{
			users = new List<User>();
		}
		signedIn();
	}

	void Update()
	{
		// The first read waits for the first frame, after LocationGetter's Start has had its go.
		if (!started)
		{
			started = true;
			updateWanted = true;
		}
		// A position that arrives later (LocationGetter polls for up to 20 s) changes the distances.
		if (takesPart() && (latitude != usedLatitude || longitude != usedLongitude))
		{
			updateWanted = true;
		}
		// A player who stops taking part (ProximityOptions.Cancel clears the name) leaves the list.
		if (!takesPart() && users.Count > 0)
		{
			updateWanted = true;
		}
		if (updateWanted)
		{
			UpdateUsers();
		}
		checkRead();
	}

	/// <summary>
	/// Writes the player's record and reads all records back; users is rebuilt when the answer
	/// arrives, and haveUpdatedUsers is raised.
	/// </summary>
	public void UpdateUsers()
	{
		refresh(ownLevel(), 0);
	}

	/// <summary>
	/// A level won for the first time. WinScreen calls this before it saves the level's stars, so a
	/// three-star win is added to the counted lids here.
	/// </summary>
	public void UpdateScore(int level, bool fullStars)
	{
		refresh(level, fullStars ? 1 : 0);
	}

	/// <summary>
	/// A level replayed to three stars for the first time: one more lid. Called before the stars are
	/// saved, like UpdateScore.
	/// </summary>
	public void UpdateCompetitive()
	{
		refresh(ownLevel(), 1);
	}

	/// <summary>
	/// Orders the users by competitiveScore, most lids first, and numbers their rank from 1. Equal
	/// scores keep the list order, so the player comes first among equals.
	/// </summary>
	public void RankUsers()
	{
		if (users == null)
		{
			return;
		}
		rankOrderUsers = users.OrderByDescending(u => toInt(u.competitiveScore)).ToList();
		for (int i = 0; i < rankOrderUsers.Count; i++)
		{
			rankOrderUsers[i].rank = i + 1;
		}
	}

	/// <summary>
	/// The player's place among the users, from 1; 0 while the player takes no part.
	/// </summary>
	public int GetOwnRank()
	{
		if (users == null || users.Count == 0)
		{
			return 0;
		}
		RankUsers();
		return users[0].rank;
	}

	void refresh(int level, int newLids)
	{
		updateWanted = false;
		if (!takesPart())
		{
			// Only a change is reported, so an empty list does not rebuild the map every frame.
			if (users.Count > 0)
			{
				setUsers(new List<User>());
			}
			return;
		}
		if (!signedIn())
		{
			// Tried again each frame; by then the stars are saved, so they are counted from the
			// progress alone.
			updateWanted = true;
			return;
		}
		usedLatitude = latitude;
		usedLongitude = longitude;

		Dictionary<string, object> record = new Dictionary<string, object>();
		record["PlayerName"] = PlayerPrefs.GetString("username");
		record["Score"] = level.ToString(CultureInfo.InvariantCulture);
		record["StickerType"] = PlayerPrefs.GetInt("pi").ToString(CultureInfo.InvariantCulture);
		record["competitiveScore"] = (countLids() + newLids).ToString(CultureInfo.InvariantCulture);
		record["latitude"] = latitude;
		record["longitude"] = longitude;
		usersRef.Child(uid).SetValueAsync(record);

		pendingRead = usersRef.GetValueAsync();
		checkRead();
	}

	void checkRead()
	{
		if (pendingRead == null || !pendingRead.IsCompleted)
		{
			return;
		}
		Task<DataSnapshot> read = pendingRead;
		pendingRead = null;
		if (read.IsFaulted || read.IsCanceled || !takesPart())
		{
			return;
		}

		DataSnapshot own = null;
		List<DataSnapshot> others = new List<DataSnapshot>();
		foreach (DataSnapshot record in read.Result.Children)
		{
			if (record.Key == uid)
			{
				own = record;
			}
			else
			{
				others.Add(record);
			}
		}
		if (own == null)
		{
			return;
		}

		List<User> list = new List<User>();
		list.Add(makeUser(own));
		foreach (DataSnapshot record in others.OrderBy(r => distanceTo(r)).Take(maxOthers))
		{
			list.Add(makeUser(record));
		}
		setUsers(list);
	}

	void setUsers(List<User> list)
	{
		foreach (User u in users)
		{
			if (u != null)
			{
				Destroy(u.gameObject);
			}
		}
		users = list;
		RankUsers();
		haveUpdatedUsers = true;
	}

	/// <summary>
	/// A User on a new child object, so it goes along with "GlobalControl" across scenes.
	/// </summary>
	User makeUser(DataSnapshot record)
	{
		GameObject holder = new GameObject();
		holder.name = "User " + record.Key;
		holder.transform.SetParent(transform);
		User user = holder.AddComponent<User>();
		user.Uid = record.Key;
		user.PlayerName = text(record, "PlayerName", string.Empty);
		user.Score = text(record, "Score", "1");
		user.StickerType = text(record, "StickerType", "1");
		user.competitiveScore = text(record, "competitiveScore", "0");
		user.Distance = record.Key == uid ? 0 : distanceTo(record);
		return user;
	}

	bool signedIn()
	{
		if (uid != null)
		{
			return true;
		}
		if (signIn == null)
		{
			signIn = FirebaseAuth.DefaultInstance.SignInAnonymouslyAsync();
		}
		if (!signIn.IsCompleted)
		{
			return false;
		}
		if (signIn.IsFaulted || signIn.IsCanceled)
		{
			signIn = null;
			return false;
		}
		uid = signIn.Result.UserId;
		usersRef = FirebaseDatabase.DefaultInstance.RootReference.Child("users");
		return true;
	}

	public static bool takesPart()
	{
		string name = PlayerPrefs.GetString("username");
		return name != string.Empty && name != "spectator" && PlayerPrefs.GetInt("pi") >= 1;
	}

	/// <summary>
	/// The map position: "highestlevel" is the level after the best one won; a new player stands on
	/// level 1.
	/// </summary>
	static int ownLevel()
	{
		return Mathf.Max(PlayerPrefs.GetInt("highestlevel"), 1);
	}

	/// <summary>
	/// Levels with three stars. Levels open one after another, so the won ones run from "sgl0" up to
	/// the first zero.
	/// </summary>
	static int countLids()
	{
		int lids = 0;
		for (int i = 0; PlayerPrefs.GetInt("sgl" + i) > 0; i++)
		{
			if (PlayerPrefs.GetInt("sgl" + i) == 3)
			{
				lids++;
			}
		}
		return lids;
	}

	/// <summary>
	/// Kilometres from the player to the record's position, over the earth's surface.
	/// </summary>
	float distanceTo(DataSnapshot record)
	{
		double r = Math.PI / 180;
		double lat1 = latitude * r;
		double lat2 = toDouble(record.Child("latitude").Value) * r;
		double dLat = lat2 - lat1;
		double dLon = (toDouble(record.Child("longitude").Value) - longitude) * r;
		double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
		return (float)(6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
	}

	static string text(DataSnapshot record, string field, string missing)
	{
		object v = record.Child(field).Value;
		return v == null ? missing : Convert.ToString(v, CultureInfo.InvariantCulture);
	}

	static double toDouble(object v)
	{
		return v == null ? 0 : Convert.ToDouble(v, CultureInfo.InvariantCulture);
	}

	static int toInt(string s)
	{
		int n;
		return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
	}
}
