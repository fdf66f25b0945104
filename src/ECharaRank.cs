/// <summary>
/// Slot of a playable character in battle; the slot index casts to it.
/// </summary>
public enum ECharaRank
{
	Main,
	Sub,
}
