using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Figures gathered for one battle's result; the lists start empty rather than null.
/// </summary>
public class BattleResultData
{
	public ulong Score;					// 敵討伐・クリアボーナス 含むスコア

	public List<WebApiManager.ChainInfo> ChainInfo = new List<WebApiManager.ChainInfo>() ;
	public List<WebApiManager.ShapeBonusInfo> ShapeInfo = new List<WebApiManager.ShapeBonusInfo>();
	public List<WebApiManager.CreateBlockList> SizePopCount = new List<WebApiManager.CreateBlockList>(); //消した個数POP数

	public int CoinPrev;				// 前回コイン
	public int CoinGain;				// ゲインしたコイン
	public int RushCoin;				// ラッシュコイン
	public float CoinBoostRate;			// コインブースト補正率

	public int PointPrev;				// 前回PMPoint
	public int PointGain;				// ゲインしたPMPoint

	/// <summary>
	/// The arrays at CharaIds, CharaExpPrev and CharaExpGain are read side by side, one entry per
	/// character.
	/// </summary>
	public ulong[] CharaIds;	// キャラIDリスト
	public ulong[] CharaExpPrev;	// 前回キャラ経験値
	public ulong[] CharaExpGain;	// キャラ獲得経験値
	public int[] CharaPopList; // キャラPOP数

	public bool IsVictory;				// 勝利かどうか
	public bool IsRetire;				// リタイアしたかどうか
	public bool EnteredRush;			// ラッシュを発動したかどうか

	public int MaxCombo;				// 最大コンボ数
	public int SkillUseCount;			// スキル使用回数
	public int MainSkillCount;			// メインスキル発動回数
	public int SubSkillCount;			// サブスキル発動回数
	public int MainPopCount;			// メイン音符消去数
	public int SubPopCount;				// サブ音符消去数
	public int CharaPopCount;			// 吹き出し発動数
	public int TotalPopCount;			// トータルPOP数
	public int BombPopCount;			// 爆弾発動数
	public int FeverCount;				// フィーバー発動回数
    public float RemainingEnemyHPRate;  // 撃破時の残HP率
}
