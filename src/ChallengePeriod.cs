/// <summary>
/// Master challenge_period: how often a challenge renews.
/// </summary>
public enum ChallengePeriod
{
	Permanent,
	Weekly,
	Daily,
}
