using System;

/// <summary>
/// A ticket a gacha accepts and how many a single and a ten-draw take.
/// </summary>
[Serializable]
public class GachaConsumeTicket
{
	public int Id;
	public int Num;
	public int Num10;
}
