/*
 * Cue ids whose names and numbers repeat SoundId entries, covering SE cues from 70 to 1540 and the
 * BGM cues at 100004 and 100010. Every value is explicit, so declaration order does not affect any
 * number.
 */
namespace Peldaro.Common
{
	public enum Cue
	{
		SE_0070_Toggle = 70,
		SE_0080_Swap = 80,
		SE_0100_ImportantInfo = 100,
		SE_0110_LogInStamp = 110,
		SE_0120_CountUp_1 = 120,
		SE_0130_GainExp = 130,
		SE_0140_LvUp = 140,
		SE_0150_Happy = 150,
		SE_0160_ReceivePresent = 160,
		SE_0170_VeryHappy = 170,
		SE_0180_MansionLvUp = 180,
		SE_0190_EventBeginning = 190,
		SE_0570_EnemyBang = 570,
		SE_1200_CharaMotion = 1200,
		SE_1210_TalkCutIn1 = 1210,
		SE_1220_TalkCutIn2 = 1220,
		SE_1230_TalkCutIn3 = 1230,
		SE_1270_Favorite = 1270,
		SE_1280_GetHeart = 1280,
		SE_1290_Attention = 1290,
		SE_1500_Voice001 = 1500,
		SE_1510_Voice002 = 1510,
		SE_1520_Voice003 = 1520,
		SE_1530_Voice004 = 1530,
		SE_1540_Voice005 = 1540,
		BGM_04_Result = 100004,
		BGM_10_ResultLose = 100010
	}
}
