using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// The Firebase side on "GlobalControl": takes this device's messaging token and keeps it under
/// "fcm", where Notifications reads it for the game server.
/// </summary>
public class FireBaseEvents : MonoBehaviour
{
	string token;

	void Start()
	{
		FirebaseMessaging.TokenReceived += OnTokenReceived;
	}

	void Update()
	{
		// Clearing the saved progress (SceneControl.resetEverything) drops "fcm"; the token is
		// still this device's, so it is put back.
		if (!string.IsNullOrEmpty(token) && PlayerPrefs.GetString("fcm") != token)
		{
			PlayerPrefs.SetString("fcm", token);
		}
	}

	void OnDestroy()
	{
		FirebaseMessaging.TokenReceived -= OnTokenReceived;
	}

	void OnTokenReceived(object sender, TokenReceivedEventArgs e)
	{
		token = e.Token;
		PlayerPrefs.SetString("fcm", token);
	}
}
