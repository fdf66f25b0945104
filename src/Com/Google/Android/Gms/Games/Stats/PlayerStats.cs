/*
 * Read-only contract for per-player statistics: session counts and lengths, purchase figures, and
 * spend and churn probabilities and percentiles, all exposed only through getters.
 */
using Com.Google.Android.Gms.Games;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats
	{
		float getAverageSessionLength();

		float getChurnProbability();

		int getDaysSinceLastPlayed();

		int getNumberOfPurchases();

		int getNumberOfSessions();

		float getSessionPercentile();

		float getSpendPercentile();

		float getSpendProbability();

		float getHighSpenderProbability();

		float getTotalSpendNext28Days();
	}
}
