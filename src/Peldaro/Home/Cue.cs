/*
 * Cue ids that repeat SoundId entries by name and number, running from SE_0210_OpCutScene at 210
 * to BGM_03_Gasha at 100003.
 */
namespace Peldaro.Home
{
	public enum Cue
	{
		SE_0210_OpCutScene = 210,
		SE_0220_GashaDemoOpen = 220,
		SE_0230_GashaDemoCut = 230,
		SE_0250_GashaSkillLvUp = 250,
		SE_0260_CharaGet = 260,
		SE_0261_CharaGetSilver = 261,
		SE_0262_CharaGetGold = 262,
		SE_0270_PickUpCharaGet = 270,
		SE_0280_SkillLvUp = 280,
		SE_0500_CharaJumping = 500,
		SE_1240_PhotoButton = 1240,
		SE_1250_Placement = 1250,
		SE_1260_Buy = 1260,
		BGM_03_Gasha = 100003
	}
}
