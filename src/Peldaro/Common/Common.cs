/*
 * Collects const IDs for sounds and music used across several screens, such as rewards, character
 * talk cut-ins and results; each SE name embeds its value and each BGM value is 100000 plus the
 * name's number.
 */
namespace Peldaro.Common {
    public class Common{
		public const int SE_0070_Toggle = 70;  // Toggle
		public const int SE_0080_Swap = 80;  // Swap
		public const int SE_0100_ImportantInfo = 100;  // 重要なお知らせ
		public const int SE_0110_LogInStamp = 110;  // ログインスタンプ
		public const int SE_0120_CountUp_1 = 120;  // カウントアップ1
		public const int SE_0130_GainExp = 130;  // 経験値獲得
		public const int SE_0140_LvUp = 140;  // レベルアップ
		public const int SE_0150_Happy = 150;  // Happy
		public const int SE_0160_ReceivePresent = 160;  // プレゼント受領
		public const int SE_0170_VeryHappy = 170;  // VeryHappy
		public const int SE_0180_MansionLvUp = 180;  // 寮レベルアップ
		public const int SE_0190_EventBeginning = 190;  // イベント開始
		/// <summary>
		/// 570 fills the unused slot between Battle's 560 and 580, so no shown constant shares this
		/// value.
		/// </summary>
		public const int SE_0570_EnemyBang = 570;  // 攻撃を受けた時のバンってやつ
		public const int SE_1200_CharaMotion = 1200;  // キャラクターの動き（タップ時等）
		public const int SE_1210_TalkCutIn1 = 1210;  // キャラ会話カットイン1
		public const int SE_1220_TalkCutIn2 = 1220;  // キャラ会話カットイン2
		public const int SE_1230_TalkCutIn3 = 1230;  // キャラ会話カットイン3
		public const int SE_1270_Favorite = 1270;  // お気に入り
		public const int SE_1280_GetHeart = 1280;  // カ：ハート獲得
		public const int SE_1290_Attention = 1290;  // カ：注意
		/// <summary>
		/// Voice IDs rise by 10 per entry: 1500 plus 10 times (number minus 1), e.g. Voice005 gives
		/// 1540.
		/// </summary>
		public const int SE_1500_Voice001 = 1500;  // キャラセリフ001
		public const int SE_1510_Voice002 = 1510;  // キャラセリフ002
		public const int SE_1520_Voice003 = 1520;  // キャラセリフ003
		public const int SE_1530_Voice004 = 1530;  // キャラセリフ004
		public const int SE_1540_Voice005 = 1540;  // キャラセリフ005
		public const int BGM_04_Result = 100004;  // リザルト
		/// <summary>
		/// BGM_10 gives 100010, the highest music ID shown; 100005 to 100009 are declared in the
		/// Battle class.
		/// </summary>
		public const int BGM_10_ResultLose = 100010;  // リザルト（負け）
    }
}
