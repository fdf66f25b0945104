/// <summary>
/// Index into ChallengeInfo.Progress.param.
/// </summary>
public enum ChallengeProgressParamType
{
	Default,
}
