/// <summary>
/// Master day_of_week of a weekly challenge, numbered as System.DayOfWeek.
/// </summary>
public enum ChallengeWeekId
{
	Sunday,
	Monday,
	Tuesday,
	Wednesday,
	Thursday,
	Friday,
	Saturday,
}
