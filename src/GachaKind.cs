/// <summary>
/// Lists gacha draw kinds with implicit values, Coin 0 through Ticket 6.
/// </summary>
public enum GachaKind
{
	Coin,
	Coin10,
	Dia,
	Dia10,
	PaidDia,
	PaidDia10,
	Ticket
}
