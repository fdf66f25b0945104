/*
 * Holds the score tuning tables and merges them into a single ScoreConfig that battle code reads
 * through BattleDatabase.GetScoreConfig. The data comes from one of two sources. JSON text
 * supplies a main table plus optional named sub-tables, which are merged into the first entry. A
 * master API response supplies separate bonus tables, which are copied onto the main config.
 * Integer settings are stored as hundredths, and the f-prefixed accessors turn them into floats.
 * One of the SetupScore overloads must run before GetScoreConfig, which otherwise dereferences a
 * null table.
 */
using System;
using UnityEngine;

// パワー加算
[Serializable]
public class ShapeBonus
{
	public int ShapeId;
	public int Bonus;

	public ShapeBonus() { }
}

// コンボボーナス
[Serializable]
public class ComboBonusData
{
	public int ComboScoreBonus;
	public int ComboEndTime;

	public ComboBonusData() { }
}

// スコア計算用データ
[Serializable]
public class ScoreConfig
{
	public int StandardMatchCoefficient;
	public int FollowUpSizeCoefficient;
	public int FollowUpPieceCoefficient;
	public ulong BaseDamageAdd;
	public int FeverDamageMultiplier;
	public int RushDamageMultiplier;
	public int LeaderCharaMultiplier;
	public int SubCharaMultiplier;
	public int OtherCharaMultiplier;

    public int[] MatchPieceNumMultiplier;
	public int[] SizeScoreTable;
	public int[] SameSizeMultiplier;
	public int[] ChainCoin;
	public ShapeBonus[] ShapeCoinBonus;
	public ComboBonusData[] ComboBonusTable;
	public int[] OverKillTime;

	public ScoreConfig() { }

	/// <summary>
	/// Each f-accessor divides its stored integer by 100, so a stored 150 reads as 1.5 and a stored
	/// 25 reads as 0.25.
	/// </summary>
	public float fStandardMatchCoefficient { get { return (float)StandardMatchCoefficient / 100.0f; } }
	public float fFollowUpSizeCoefficient { get { return (float)FollowUpSizeCoefficient / 100.0f; } }
	public float fFollowUpPieceCoefficient { get { return (float)FollowUpPieceCoefficient / 100.0f; } }
	public float fFeverDamageMultiplier { get { return (float)FeverDamageMultiplier / 100.0f; } }
	public float fRushDamageMultiplier { get { return (float)RushDamageMultiplier / 100.0f; } }
	public float fLeaderCharaMultiplier { get { return (float)LeaderCharaMultiplier / 100.0f; } }
	public float fSubCharaMultiplier { get { return (float)SubCharaMultiplier / 100.0f; } }
	public float fOtherCharaMultiplier { get { return (float)OtherCharaMultiplier / 100.0f; } }

    /// <summary>
    /// The indexed accessors apply the same divide-by-100 scaling to one table entry; the index is
    /// not range-checked here, so it must lie within the array's length.
    /// </summary>
    public float fMatchPieceNumMultiplier(int index) { return (float)MatchPieceNumMultiplier[index] / 100.0f; }
	public float fSizeScoreTable(int index) { return (float)SizeScoreTable[index] / 100.0f; }
	public float fSameSizeMultiplier(int index) { return (float)SameSizeMultiplier[index] / 100.0f; }
}

public class BattleDatabase {
    [Serializable]
    public class score {
        public ScoreConfig[] info;
    }

    /// <summary>
    /// Stays null until a SetupScore call creates it; of its info array, only element 0 is ever
    /// read or patched.
    /// </summary>
    score scoreConfig;

    public BattleDatabase() { }

	/// <summary>
	/// Without subTable, json must be an array of ScoreConfig objects and is wrapped as the info
	/// array. With subTable, json is the value of the one ScoreConfig field named by subTable. If
	/// an entry already exists, only that field on info[0] is overwritten and the method returns.
	/// Otherwise a one-element info array holding that field is built. FromJsonOverwrite leaves
	/// fields that are absent from the JSON unchanged.
	/// </summary>
	public void SetupScore(string json, string subTable)
    {
        if (scoreConfig == null)
        {
            scoreConfig = new score();
		}

        string s = String.Empty;

        if (string.IsNullOrEmpty (subTable))
		{
			s = "{ \"info\": " + json + "}";
		}
		else
		{
			if (scoreConfig.info != null && scoreConfig.info.Length > 0)
			{
				JsonUtility.FromJsonOverwrite ("{ \"" + subTable + "\":" + json + "}", scoreConfig.info[0]);
				return;
			}
			s =  "{ \"info\": [ { \"" + subTable + "\":" + json + "}]}";
        }

		JsonUtility.FromJsonOverwrite (s, scoreConfig);
    }

    /// <summary>
    /// Fills the config only while none exists. If either overload already loaded one, the response
    /// is ignored but true is still returned. False means the response had no m_score_config and
    /// nothing changed.
    /// </summary>
    public bool SetupScore(WebApiManager.ApiMaster.Response response)
    {
        if (response.m_score_config != null)
        {
            if (scoreConfig == null)
            {
                scoreConfig = new score();

                scoreConfig.info = new ScoreConfig[1];
                // info[0] refers to the response's own ScoreConfig object, so the arrays assigned
                // below also appear on that object.
                scoreConfig.info[0] = response.m_score_config;

                // Each bonus table replaces the config's array only when the response carries a
                // non-empty one; a null or empty table keeps whatever the main config already had.
                if(response.m_score_match_bonus.MatchPieceNumMultiplier != null && response.m_score_match_bonus.MatchPieceNumMultiplier.Length > 0)
                {
                    scoreConfig.info[0].MatchPieceNumMultiplier = response.m_score_match_bonus.MatchPieceNumMultiplier;
				}

                if (response.m_score_samesize_bonus.SameSizeMultiplier != null && response.m_score_samesize_bonus.SameSizeMultiplier.Length > 0)
                {
					scoreConfig.info[0].SameSizeMultiplier = response.m_score_samesize_bonus.SameSizeMultiplier;
                }

                if (response.m_score_size_bonus.SizeScoreTable != null && response.m_score_size_bonus.SizeScoreTable.Length > 0)
                {
					scoreConfig.info[0].SizeScoreTable = response.m_score_size_bonus.SizeScoreTable;
                }

                if (response.m_coin_chain.ChainCoin != null && response.m_coin_chain.ChainCoin.Length > 0)
                {
					scoreConfig.info[0].ChainCoin = response.m_coin_chain.ChainCoin;
                }

                if (response.m_coin_shape_bonus.ShapeCoinBonus != null && response.m_coin_shape_bonus.ShapeCoinBonus.Length > 0)
                {
					scoreConfig.info[0].ShapeCoinBonus = response.m_coin_shape_bonus.ShapeCoinBonus;
                }

                if (response.m_combo_bonus.ComboBonusTable != null && response.m_combo_bonus.ComboBonusTable.Length > 0)
                {
					scoreConfig.info[0].ComboBonusTable = response.m_combo_bonus.ComboBonusTable;
				}

                if (response.m_over_kill_time.OverKillTime != null && response.m_over_kill_time.OverKillTime.Length > 0)
                {
					scoreConfig.info[0].OverKillTime = response.m_over_kill_time.OverKillTime;
                }
			}

            return true;
		}

        return false;
	}

    public ScoreConfig GetScoreConfig()
    {
		return scoreConfig.info[0];
	}
}
