/// <summary>
/// The enemy of a battle and its HP at the chosen level (CharacterDatabase.GetEnemyHP).
/// </summary>
public class StageInfo
{
	public EnemyData EnemyData { get; set; }
	public ulong BossHP { get; set; }
}
