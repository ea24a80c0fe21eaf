// Stand-in for Firebase Authentication (headless, in process): anonymous sign-in with a generated user id.
using System.Threading.Tasks;

namespace Firebase.Auth
{
	public sealed class FirebaseAuth
	{
		static FirebaseAuth defaultInstance;

		public static FirebaseAuth DefaultInstance
		{
			get
			{
				if (defaultInstance == null)
				{
					defaultInstance = new FirebaseAuth();
				}
				return defaultInstance;
			}
		}

		public FirebaseUser CurrentUser { get; private set; }

		/// <summary>
		/// Signs in with a new id, or answers the user already signed in; completes at once.
		/// </summary>
		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			if (CurrentUser == null)
			{
				CurrentUser = new FirebaseUser(FirebaseApp.NewKey());
			}
			return Task.FromResult(CurrentUser);
		}

		internal static void Reset()
		{
			defaultInstance = null;
		}
	}

	public sealed class FirebaseUser
	{
		public string UserId { get; private set; }

		internal FirebaseUser(string userId)
		{
			UserId = userId;
		}
	}
}
