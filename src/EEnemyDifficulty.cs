/// <summary>
/// Enemy difficulty; Easy to Hard share their numbers with StoryCardMode, and Special marks a boss.
/// </summary>
public enum EEnemyDifficulty
{
	Easy,
	Normal,
	Hard,
	Special,
}
