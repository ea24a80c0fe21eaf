// Stand-in for the Firebase SDK's app object (headless, in process): only the reset of the services for tests.
namespace Firebase
{
	public sealed class FirebaseApp
	{
		/// <summary>
		/// Empties the database, signs the user out and forgets the messaging token and its listeners.
		/// </summary>
		public static void Reset()
		{
			Database.FirebaseDatabase.Reset();
			Auth.FirebaseAuth.Reset();
			Messaging.FirebaseMessaging.Reset();
		}

		// A new random key: 20 letters and digits, like the service's generated ids.
		internal static string NewKey()
		{
			return System.Guid.NewGuid().ToString("N").Substring(0, 20);
		}
	}
}
