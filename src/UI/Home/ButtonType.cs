namespace UI.Home
{
	/// <summary>
	/// ChallengeWindow buttons; the first three equal their TabType.
	/// </summary>
	public enum ButtonType
	{
		DAILY,
		OVERALL,
		EVENT,
		CLOSE,
		HELP,
	}
}
