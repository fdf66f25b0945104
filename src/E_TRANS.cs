/// <summary>
/// Index into MansionRoom.trs; OWNER and GUEST are also the chr slots, so they stay 0 and 1.
/// </summary>
public enum E_TRANS
{
	OWNER,
	GUEST,
	SPECIAL,
}
