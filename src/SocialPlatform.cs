using GooglePlayGames;

/// <summary>
/// Platform sign-in and achievements. The game is built for Android, so the platform is Google Play
/// Games. Whether to sign in on start is kept in the options (AutoSignIn).
/// </summary>
public static class SocialPlatform
{
    static PlayGamesPlatform Platform { get { return PlayGamesPlatform.Activate(); } }

    public static bool IsGooglePlay { get { return true; } }
    public static bool IsGameCenter { get { return false; } }
    public static bool IsEnable { get { return IsGooglePlay || IsGameCenter; } }

    /// <summary>A sign-in is running.</summary>
    public static bool IsBusy { get; private set; }

    public static bool IsSignedIn { get { return Platform.IsAuthenticated(); } }

    public static bool IsAutoSignIn
    {
        get { return AppClient.AppOptions.AutoSignIn; }
        set
        {
            AppClient.AppOptions.AutoSignIn = value;
            AppClient.SaveOptions();
        }
    }

    public static AchievementApi Achievement { get; } = new AchievementApi();

    /// <summary>Signs in silently when the player chose to stay signed in.</summary>
    public static void AutoSignIn()
    {
        if (IsAutoSignIn && !IsSignedIn) { authenticate(true); }
    }

    public static void SignIn()
    {
        authenticate(false);
    }

    static void authenticate(bool silent)
    {
        if (IsBusy) { return; }
        IsBusy = true;
        Platform.Authenticate(success =>
        {
            IsBusy = false;
            if (success) { IsAutoSignIn = true; }
        }, silent);
    }

    public class AchievementApi
    {
        public void ShowUI()
        {
            Platform.ShowAchievementsUI();
        }
    }
}
