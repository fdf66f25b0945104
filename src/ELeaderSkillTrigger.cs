/// <summary>
/// When a leader skill acts, one value per LeaderSkill trigger; the master data stores the number.
/// </summary>
public enum ELeaderSkillTrigger
{
	None,
	BattleStart,
	EveryFrame,
	OnMatch,
	OnAllMatch,
	OnPieceDrop,
	OnAttackNormal,
	OnAttackSkill,
	OnEnemyAttack,
	OnEnemySkill,
}
