/*
 * Internal contract for platform-specific client work: building a platform configuration and a
 * token client, fetching player stats through a native pointer with a callback, and setting popup
 * gravity.
 */
using System;

using GooglePlayGames.BasicApi;

using PlatformConfiguration = GooglePlayGames.Native.PInvoke.PlatformConfiguration;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient(bool reset);

		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);

		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
	}
}
