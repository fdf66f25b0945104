using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public partial class GachaInfo
{
	public GachaInfo() { }
	public Texture BannerTexture { get; set; }
	public int Coin { get; set; }
	public int Coin10 { get; set; }
	public int Dia { get; set; }
	public int Dia10 { get; set; }
	public long EndTime { get; set; }
	public int Id { get; set; }
	public int LimitCount { get; set; }
	public string Name { get; set; }
	public string NewsUrl { get; set; }
	public int PaidDia { get; set; }
	public int PaidDia10 { get; set; }
	public int RemainCount { get; set; }
	public int RewardId10 { get; set; }
	public long StartTime { get; set; }
	public GachaConsumeTicket Ticket1 { get; set; }
	public GachaConsumeTicket Ticket2 { get; set; }
	public GachaType Type { get; set; }
	public string BannerFile { get; set; }
	public int RewardIdBox { get; set; }
}
