// Stand-in for Firebase Cloud Messaging (headless, in process): hands this device a generated token.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }

		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}
	}

	public static class FirebaseMessaging
	{
		static EventHandler<TokenReceivedEventArgs> tokenReceived;
		static string token;

		/// <summary>
		/// False on a device without the messaging service: listeners join but no token comes. Set by tests; Reset
		/// makes it true.
		/// </summary>
		public static bool available = true;

		/// <summary>
		/// The token is made when the first listener joins and is handed to each listener as it joins.
		/// </summary>
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				tokenReceived += value;
				if (!available)
				{
					return;
				}
				if (token == null)
				{
					token = FirebaseApp.NewKey() + FirebaseApp.NewKey();
				}
				value(null, new TokenReceivedEventArgs(token));
			}
			remove
			{
				tokenReceived -= value;
			}
		}

		internal static void Reset()
		{
			tokenReceived = null;
			token = null;
			available = true;
		}
	}
}
