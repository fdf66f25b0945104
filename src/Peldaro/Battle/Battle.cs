/*
 * Declares named integer IDs for battle sound effects and battle music as const fields, which C#
 * treats as static and copies into calling code at compile time, so changing a value needs its
 * callers rebuilt. Each SE_ name carries its own value in four digits, and each BGM_ value is
 * 100000 plus the name's two-digit number, which keeps the two groups in separate ranges.
 */
namespace Peldaro.Battle {
    public class Battle{
		public const int SE_0510_CharaLanding = 510;   // キャラ着地
		public const int SE_0520_Ready = 520;   // READY
		public const int SE_0530_Start = 530;   // START
		public const int SE_0540_CountDown = 540;   // カウントダウン
		public const int SE_0550_BeatDown = 550;   // 敵の倒れる音
		public const int SE_0560_Timeup = 560;   // タイムアップ
		public const int SE_0580_Win = 580;   // バトル勝利
		public const int SE_0590_Lose = 590;   // バトル敗北
		public const int SE_0800_PieceLanding = 800;   // パズルのピース着地（縦）
		public const int SE_0810_Fold1 = 810;   // パズルのピース回す1
		public const int SE_0820_Fold2 = 820;   // パズルのピース回す2
		public const int SE_0830_Erase = 830;   // 消えた時
		public const int SE_0835_Damage = 835;   // 消えた時(敵が攻撃する時)
		public const int SE_0840_SkillErace = 840;   // スキルを使った時の消え
		/// <summary>
		/// 841 to 843 follow 840 in steps of one rather than ten, filling the gap before 860
		/// without clashing with any other constant shown.
		/// </summary>
		public const int SE_0841_SkillStart = 841;   // スキル移動
		public const int SE_0842_SkillHitMulti = 842;   // スキル・当たり複数
		public const int SE_0843_SkillHitSingle = 843;   // スキル・当たり単着
		public const int SE_0860_Bomb = 860;   // 宝箱が消えてのアイテム出現
		public const int SE_0870_Recovery = 870;   // ピースの回復
		public const int SE_0880_Change = 880;   // 左上のピースの変化
		public const int SE_0890_PieceAppear = 890;   // ピース排出
		public const int SE_0900_Jamming1 = 900;   // 妨害チャージ
		public const int SE_0910_Jamming2 = 910;   // 妨害発動
		public const int SE_0920_PiecePowerUp = 920;   // 宝箱でのピースサイズアップ
		public const int SE_0930_SkillOK = 930;   // 必殺技が使える状態
		public const int SE_0940_StandUpTimeStart = 940;   // マジカルスタンドアップタイム開始
		public const int SE_0950_StandUp = 950;   // マジカルスタンドアップ
		public const int SE_0960_SizeUp1 = 960;   // ピースサイズ2&3
		public const int SE_0970_SizeUp2 = 970;   // ピースサイズ4&5
		public const int SE_0980_SizeUp3 = 980;   // ピースサイズ6
		public const int SE_0990_StandAppear = 990;   // スタンド出現時
		public const int SE_1000_StandShoot = 1000;  // スタンド・マジカルショット
		public const int SE_1010_StandCharge = 1010;  // スタンド・チャージ
		public const int SE_1020_StandUpFinish = 1020;  // SUT終了時
		/// <summary>
		/// Declared after 1020 yet valued 1015; the order of const declarations has no effect on
		/// their values, so this listing does not need to follow the numbers.
		/// </summary>
		public const int SE_1015_StandUpFinishMotion = 1015;  // SUTモーション
		public const int SE_1030_RushTimeStart = 1030;  // ラッシュタイム開始時
		public const int SE_1040_RushLoop = 1040;  // ラッシュ中の音声
		public const int SE_1050_RushHit = 1050;  // ラッシュ中にブロックを消す時
		public const int SE_1060_RushTimeFinish = 1060;  // ラッシュタイム終了時
		public const int SE_1070_LastBonus = 1070;  // ラストボーナスの音
		public const int SE_1080_Warning = 1080;  // アラートフェイズ
		/// <summary>
		/// BGM values are 100000 plus the name's number, e.g. BGM_05 gives 100005; numbers 01 to 04
		/// and 10 are declared in the other shown classes, not here.
		/// </summary>
		public const int BGM_05_Battle = 100005;  // 戦闘1
		public const int BGM_06_BattleHurry = 100006;  // 戦闘2
		public const int BGM_07_BattleOverKill = 100007;  // 戦闘3
		public const int BGM_08_Battle2 = 100008;  // 戦闘4
		public const int BGM_09_BattleBoss = 100009;  // ボス
    }
}
