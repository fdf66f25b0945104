/// <summary>
/// An enemy's attack in its pattern; Skill1 to Skill3 play the enemy's skills 0 to 2.
/// </summary>
public enum EEnemyAttackType
{
	None,
	Standard,
	Skill1,
	Skill2,
	Skill3,
}
