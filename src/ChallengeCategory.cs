/// <summary>
/// Which list a challenge shows in; set on setup, not stored.
/// </summary>
public enum ChallengeCategory
{
	Event,
	Permanent,
	Daily,
}
