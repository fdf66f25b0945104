/*
 * Declares const IDs for home-screen, gacha-demo and purchase sounds plus the gacha-demo music,
 * BGM_03 at 100003.
 */
namespace Peldaro.Home {
    public class Home{
		public const int SE_0210_OpCutScene = 210;  // OPカットシーン
		public const int SE_0220_GashaDemoOpen = 220;  // ガチャデモ開封
		public const int SE_0230_GashaDemoCut = 230;  // ガチャデモカットイン
		public const int SE_0250_GashaSkillLvUp = 250;  // ガチャ結果 SLv.UP！並列起動
		public const int SE_0260_CharaGet = 260;  // キャラゲット
		/// <summary>
		/// 261 and 262 step by one after 260, so both stay in the 26x block below 270.
		/// </summary>
		public const int SE_0261_CharaGetSilver = 261;  // 限定キャラゲット
		public const int SE_0262_CharaGetGold = 262;  // ピックアップガチャ以外でキャラGET★3
		public const int SE_0270_PickUpCharaGet = 270;  // ピックアップ　キャラゲット
		public const int SE_0280_SkillLvUp = 280;  // SLv.UP！
		public const int SE_0500_CharaJumping = 500;  // キャラジャンプ時
		/// <summary>
		/// 1240 to 1260 fill the gap between Common's 1230 and 1270.
		/// </summary>
		public const int SE_1240_PhotoButton = 1240;  // 写真集へ移動ボタン
		public const int SE_1250_Placement = 1250;  // ①：アイテム設置（リスト選択～配置）
		public const int SE_1260_Buy = 1260;  // 購入
		public const int BGM_03_Gasha = 100003;  // ガチャデモ
    }
}
