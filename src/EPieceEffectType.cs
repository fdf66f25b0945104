/// <summary>
/// Effect of a piece type (constant, on match, on tap); None (0) is a piece without that effect.
/// </summary>
public enum EPieceEffectType
{
	None,
	ScoreBoost,
	Durable,
	DeleteTimer,
	ChangeTimer,
	MatchNum,
	ShapeBomb,
	PieceReturn,
	BubbleBomb,
}
