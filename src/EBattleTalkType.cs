/// <summary>
/// Category of a line in the character battle talk table; the table stores the number.
/// </summary>
public enum EBattleTalkType
{
	Skill,
	Win,
	EnemyStart,
	EnemyWin,
}
