// Stand-in for the Google Play Games plugin's platform object: sign-in always answers signed out.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; }

		public static PlayGamesPlatform Activate()
		{
			if (Instance == null) { Instance = new PlayGamesPlatform(); }
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent) { callback(false); }

		public bool IsAuthenticated() { return false; }

		public void ShowAchievementsUI() { }
	}
}
