/*
 * Cue ids that share names and numbers with SoundId entries, covering nine SE entries and two BGM
 * entries.
 */
namespace Peldaro.BuiltIn
{
	public enum Cue
	{
		SE_0010_OK = 10,
		SE_0020_OK2 = 20,
		SE_0030_Cancel = 30,
		SE_0040_Buzzer = 40,
		SE_0050_Open = 50,
		SE_0060_Close = 60,
		SE_0090_SlideUI = 90,
		SE_0195_TitleChara = 195,
		SE_0200_LogoMotion = 200,
		BGM_01_Title = 100001,
		BGM_02_Main = 100002
	}
}
