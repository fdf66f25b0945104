/// <summary>
/// Master challenge_range, numbered as MissionRangeId.
/// </summary>
public enum ChallengeRangeId
{
	Total,
	OneShot,
}
