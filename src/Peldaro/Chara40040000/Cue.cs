/*
 * Holds a single cue, SE_Skill at 10000, the same number as SoundId.SE_Skill.
 */
namespace Peldaro.Chara40040000
{
	public enum Cue
	{
		SE_Skill = 10000
	}
}
