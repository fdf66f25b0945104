// Stand-in for the Google Play Games plugin and its Android wrappers: the types that the plugin's files in
// src/ name, with no members.
namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient { }
	public class PendingResult<R> { }
	public class Status { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject { }
}

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes { }
	public enum Gravity { }
	public class PlayerStats { }
	public struct PlayGamesClientConfiguration { }
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration { }
}

namespace GooglePlayGames
{
	public interface TokenClient { }
}
