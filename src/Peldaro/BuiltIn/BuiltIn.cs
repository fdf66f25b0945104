/*
 * Holds const IDs for general UI sounds and title-screen audio; each SE value equals the digits in
 * its name, and BGM_01 and BGM_02 map to 100001 and 100002.
 */
namespace Peldaro.BuiltIn {
    public class BuiltIn{
		public const int SE_0010_OK = 10;	
		public const int SE_0020_OK2 = 20;	
		public const int SE_0030_Cancel = 30;	
		public const int SE_0040_Buzzer = 40;	
		public const int SE_0050_Open = 50;	
		public const int SE_0060_Close = 60;	
		public const int SE_0090_SlideUI = 90;	
		public const int SE_0195_TitleChara = 195;	   // タイトル：キャラ登場・停止
		public const int SE_0200_LogoMotion = 200;	   // タイトル：ロゴ表示・停止
		public const int BGM_01_Title = 100001;	   // タイトル
		public const int BGM_02_Main = 100002;	   // メイン
    }
}
