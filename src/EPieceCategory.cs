/// <summary>
/// Category of a board piece, numbered from 0 (Normal) to 6 (Blank).
/// </summary>
public enum EPieceCategory
{
	Normal,
	Elemental,
	Enemy,
	Buff,
	DeBuff,
	Bomb,
	Blank,
}
