using System;

/// <summary>
/// One prize of a draw: a lottery entry or a box entry with its remaining count. rate, order and
/// boxget are worked out by the detail window.
/// </summary>
[Serializable]
public class PrizeInfo
{
	public int Id;				// gasha_id
	public PrizeGroup Group;	// gasha_category_id
	public ulong UnitId;
	public int BoxId;			// gasha_box_id, box entries only
	public int Num;
	public int Remain;
	public bool PickupFlag;

	public float rate;
	public ulong order;
	public bool boxget;
}
