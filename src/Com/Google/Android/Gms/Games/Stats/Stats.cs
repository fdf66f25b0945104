/*
 * Declares a stats loader whose loadPlayerStats returns a PendingResult, and a result type that
 * exposes PlayerStats alongside the status it inherits from Result.
 */
using Com.Google.Android.Gms.Common.Api;

using GoogleApiClient = Com.Google.Android.Gms.Common.Api.GoogleApiClient;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats
	{
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}

	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}
