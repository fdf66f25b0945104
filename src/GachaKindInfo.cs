/// <summary>
/// One way to draw a gacha: the currency, the amount it costs and, for a ticket, the ticket id.
/// </summary>
public class GachaKindInfo
{
	public GachaKind kind;
	public int num;
	public int id;

	public bool IsPaidDia { get { return kind == GachaKind.PaidDia || kind == GachaKind.PaidDia10; } }
	/// <summary>True for the ten-draw kinds.</summary>
	public bool Is10 { get { return kind == GachaKind.Coin10 || kind == GachaKind.Dia10 || kind == GachaKind.PaidDia10; } }

	public GachaKindInfo(GachaKind kind, int num)
		: this(kind, num, 0)
	{
	}

	public GachaKindInfo(GachaKind kind, int num, int id)
	{
		this.kind = kind;
		this.num = num;
		this.id = id;
	}
}
