/*
 * Gives each character its own skill sound ID by declaring, in a separate namespace per character,
 * a class of the same name with an SE_Skill constant. Every class here sets SE_Skill to 10000, so
 * the number alone never tells characters apart; the namespace and class the caller names do.
 * 10000 is used by no constant in the other shown sound classes, whose values stay below it or at
 * 100001 and above.
 */
namespace Peldaro.Chara10010000 {
    public class Chara10010000{
		/// <summary>
		/// Because the value is a const, it is static and read as Chara10010000.SE_Skill; an
		/// instance of the class is neither needed nor able to reach it.
		/// </summary>
		public const int SE_Skill = 10000;  // 必殺技_１
    }
}
namespace Peldaro.Chara10020000 {
    public class Chara10020000{
		public const int SE_Skill = 10000;  // 必殺技_２
    }
}
namespace Peldaro.Chara10050000 {
    public class Chara10050000{
		public const int SE_Skill = 10000;  // 必殺技_シルク
    }
}
namespace Peldaro.Chara10070000 {
    public class Chara10070000{
		public const int SE_Skill = 10000;  // 必殺技_エゾリンゴ
    }
}
namespace Peldaro.Chara10090000 {
    public class Chara10090000{
		public const int SE_Skill = 10000;  // 必殺技_ナガノパープル
    }
}
namespace Peldaro.Chara10160000 {
    public class Chara10160000{
		/// <summary>
		/// Same value and same trailing comment as the Chara10050000 constant, yet a distinct
		/// field; code chooses between them only by the class it names.
		/// </summary>
		public const int SE_Skill = 10000;  // 必殺技_シルク
    }
}
namespace Peldaro.Chara20010000 {
    public class Chara20010000{
		/// <summary>
		/// Each SE_Skill is public, so any code that can see these namespaces can read it; because
		/// the field is const, the 10000 is fixed at compile time and cannot be reassigned at
		/// runtime.
		/// </summary>
		public const int SE_Skill = 10000;  // 必殺技_あこ_中
    }
}
namespace Peldaro.Chara20040000 {
    public class Chara20040000{
		public const int SE_Skill = 10000;  // 必殺技_ビワ_中
    }
}
namespace Peldaro.Chara20050000 {
    public class Chara20050000{
		public const int SE_Skill = 10000;  // 必殺技_リンゴ酢_中
    }
}
namespace Peldaro.Chara20100000 {
    public class Chara20100000{
		public const int SE_Skill = 10000;  // 必殺技_おにぎり_中
    }
}
namespace Peldaro.Chara20110000 {
    public class Chara20110000{
		public const int SE_Skill = 10000;  // 必殺技_おべに_中
    }
}
namespace Peldaro.Chara20120000 {
    public class Chara20120000{
		public const int SE_Skill = 10000;  // 必殺技_きりたんぽ_中
    }
}
namespace Peldaro.Chara20130000 {
    public class Chara20130000{
		public const int SE_Skill = 10000;  // 必殺技_空色_中
    }
}
namespace Peldaro.Chara30010000 {
    public class Chara30010000{
		public const int SE_Skill = 10000;  // 必殺技_あこ_大
    }
}
namespace Peldaro.Chara30040000 {
    public class Chara30040000{
		public const int SE_Skill = 10000;  // 必殺技_ビワ_大
    }
}
namespace Peldaro.Chara30050000 {
    public class Chara30050000{
		public const int SE_Skill = 10000;  // 必殺技_リンゴ酢_大
    }
}
namespace Peldaro.Chara30070000 {
    public class Chara30070000{
		public const int SE_Skill = 10000;  // 必殺技_ガムテ_大
    }
}
namespace Peldaro.Chara30130000 {
    public class Chara30130000{
		public const int SE_Skill = 10000;  // 必殺技_ふみふみ_大
    }
}
namespace Peldaro.Chara30160000 {
    public class Chara30160000{
		public const int SE_Skill = 10000;  // 必殺技_おべに_大
    }
}
namespace Peldaro.Chara30220000 {
    public class Chara30220000{
		public const int SE_Skill = 10000;  // 必殺技_きりたんぽ_大
    }
}
namespace Peldaro.Chara30260000 {
    public class Chara30260000{
		public const int SE_Skill = 10000;  // 必殺技_空色_大
    }
}
namespace Peldaro.Chara30310000 {
    public class Chara30310000{
		public const int SE_Skill = 10000;  // 必殺技_ホムラ_大
    }
}
namespace Peldaro.Chara30320000 {
    public class Chara30320000{
		public const int SE_Skill = 10000;  // 必殺技_越後_大
    }
}
namespace Peldaro.Chara30350000 {
    public class Chara30350000{
		/// <summary>
		/// SE_Skill keeps the shared 10000 even here, in the only shown character class that
		/// declares a second constant.
		/// </summary>
		public const int SE_Skill = 10000;  // 必殺技_さくらんぼ_大
		/// <summary>
		/// 10002 skips 10001, which no shown constant uses; code that wants SE_Skill_end must name
		/// this class specifically, since no other character class declares it.
		/// </summary>
		public const int SE_Skill_end = 10002;  // 必殺技さくらんぼ・終了時・カットイン表示ボイス
    }
}
namespace Peldaro.Chara40010000 {
    public class Chara40010000{
		public const int SE_Skill = 10000;  // 必殺技_あんり
    }
}
namespace Peldaro.Chara40020000 {
    public class Chara40020000{
		public const int SE_Skill = 10000;  // 必殺技_リオ
    }
}
namespace Peldaro.Chara40030000 {
    public class Chara40030000{
		public const int SE_Skill = 10000;  // 必殺技_ミオリ
    }
}
namespace Peldaro.Chara40040000 {
    public class Chara40040000{
		public const int SE_Skill = 10000;  // 必殺技_クレア
    }
}
namespace Peldaro.Chara40050000 {
    public class Chara40050000{
		public const int SE_Skill = 10000;  // 必殺技_フローレンシア
    }
}
namespace Peldaro.Chara40060000 {
    public class Chara40060000{
		public const int SE_Skill = 10000;  // 必殺技_ゴスロリブラシ
    }
}
namespace Peldaro.Chara40070000 {
    public class Chara40070000{
		public const int SE_Skill = 10000;  // 必殺技_コリン
    }
}
namespace Peldaro.Chara40080000 {
    public class Chara40080000{
		public const int SE_Skill = 10000;  // 必殺技_アキ
    }
}
namespace Peldaro.Chara40100000 {
    public class Chara40100000{
		public const int SE_Skill = 10000;  // 必殺技_Ａ・出撃準備時
    }
}
namespace Peldaro.Chara40140000 {
    public class Chara40140000{
		public const int SE_Skill = 10000;  // 必殺技_エリカ
    }
}
namespace Peldaro.Chara40160000 {
    public class Chara40160000{
		public const int SE_Skill = 10000;  // 必殺技_シルク
    }
}
namespace Peldaro.Chara40170000 {
    public class Chara40170000{
		public const int SE_Skill = 10000;  // 必殺技_アデイーレ
    }
}
namespace Peldaro.Chara40300000 {
    public class Chara40300000{
		public const int SE_Skill = 10000;  // 必殺技_リタネル
    }
}
namespace Peldaro.Chara50010000 {
    /// <summary>
    /// Adding a character means adding another namespace and class pair in this pattern; reusing an
    /// existing namespace would declare its class a second time and fail to compile.
    /// </summary>
    public class Chara50010000{
		public const int SE_Skill = 10000;  // 必殺技_しあ
    }
}
namespace Peldaro.Chara50020000 {
    public class Chara50020000{
		public const int SE_Skill = 10000;  // 必殺技_てす
    }
}
namespace Peldaro.Chara50040000 {
    public class Chara50040000{
		public const int SE_Skill = 10000;  // 必殺技_とるてぃーて
    }
}
namespace Peldaro.Chara50060000 {
    public class Chara50060000{
		public const int SE_Skill = 10000;  // 必殺技_けーてん
    }
}
namespace Peldaro.Chara50070000 {
    public class Chara50070000{
		public const int SE_Skill = 10000;  // 必殺技_もみじ
    }
}
namespace Peldaro.Chara50090000 {
    public class Chara50090000{
		/// <summary>
		/// Like every class here, this one holds nothing beyond its constant, so it carries no
		/// per-character state.
		/// </summary>
		public const int SE_Skill = 10000;  // 必殺技_ゆず
    }
}
namespace Peldaro.Chara50290000 {
    public class Chara50290000{
		public const int SE_Skill = 10000;  // 必殺技_アリル・エクリプス
    }
}
namespace Peldaro.Chara50300000 {
    public class Chara50300000{
		/// <summary>
		/// Shares its trailing comment with Chara40300000 but is a separate class in a separate
		/// namespace; editing one value leaves the other unchanged.
		/// </summary>
		public const int SE_Skill = 10000;  // 必殺技_リタネル
    }
}
