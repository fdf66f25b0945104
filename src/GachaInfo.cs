using System;
using UnityEngine;

/// <summary>
/// A gacha: its prices in each currency (single and ten-draw), tickets, limits and period. Times
/// are seconds from AppClient.BaseUnixTime.
/// </summary>
[Serializable]
public class GachaInfo
{
	public int Id;
	public string Name;
	public GachaType Type;
	public int Coin;
	public int Coin10;
	public int Dia;
	public int Dia10;
	public int PaidDia;
	public int PaidDia10;
	public GachaConsumeTicket Ticket1;
	public GachaConsumeTicket Ticket2;
	public int RewardIdBox;
	public int RewardId10;
	/// <summary>Draws allowed in all, 0 for no limit.</summary>
	public int LimitCount;
	public int RemainCount;
	public long StartTime;
	public long EndTime;
	public string NewsUrl;
	public string BannerFile;

	/// <summary>The banner, once loaded.</summary>
	[NonSerialized]
	public Texture BannerTexture;
}
