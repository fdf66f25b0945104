/*
 * Holds two cues, SE_Skill at 10000 and SE_Skill_end at 10002, both matching SoundId.
 */
namespace Peldaro.Chara30350000
{
	public enum Cue
	{
		SE_Skill = 10000,
		SE_Skill_end = 10002
	}
}
