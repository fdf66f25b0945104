using System;
using UnityEngine;
using UI;

/// <summary>
/// The script of a tutorial battle. Each of the three tutorial enemies has its phases: a phase may
/// show a message (the battle pauses until it is closed) and lasts until the player has made its
/// number of matches. While it lasts it sets what the battle allows. After the last phase the
/// battle runs freely.
/// </summary>
public class PuzzleTutorial : MonoBehaviour
{
	[Serializable]
	public class Phase
	{
		/// <summary>Message text key; empty for none.</summary>
		public string textKey;
		/// <summary>Matches that end the phase; 0 ends it when its message is closed.</summary>
		public int matches;
		public bool blockControl;
		public bool allowRot = true;
		public bool allowRush;
		public bool blockSkills;
		public bool noSkills;
		public bool noBombs;
		public bool bossImmunity;
		public float followUpMult = 1f;
		/// <summary>Index in PuzzleStage.HexList of the only space that may be swapped; -1 for any.</summary>
		public int fixedSwapIndex = -1;
	}

	[Serializable]
	public class Script
	{
		public Phase[] phases;
		/// <summary>Indices in PuzzleStage.SpawnCharaList of the pieces that fall first; empty for random.</summary>
		public int[] spawnList;
		/// <summary>Length of rush time in this battle.</summary>
		public float rushTime = 10f;
	}

	/// <summary>One script per tutorial enemy, in order.</summary>
	public Script[] scripts;
	public TutorialPopup popup;

	PuzzleStage stage;
	Script script;
	int phase = -1;
	int matchCount;

	Phase Current { get { return (script != null && phase >= 0 && phase < script.phases.Length) ? script.phases[phase] : null; } }

	public int[] SpawnList { get; private set; }
	public float OverrideRushTime { get { return script != null ? script.rushTime : 0f; } }
	/// <summary>True while a message is shown.</summary>
	public bool PauseGame { get { return popup.IsShowing; } }
	public bool BlockControl { get { return PauseGame || (Current != null && Current.blockControl); } }
	public bool AllowRot { get { return Current == null || Current.allowRot; } }
	public bool AllowRush { get { return Current == null || Current.allowRush; } }
	public bool BlockSkills { get { return Current != null && Current.blockSkills; } }
	public bool NoSkills { get { return Current != null && Current.noSkills; } }
	public bool NoBombs { get { return Current != null && Current.noBombs; } }
	public bool BossImmunity { get { return Current != null && Current.bossImmunity; } }
	public float FollowUpMult { get { return Current != null ? Current.followUpMult : 1f; } }
	public HexSpace FixedSwapSpace
	{
		get { return (Current != null && Current.fixedSwapIndex >= 0) ? stage.HexList[Current.fixedSwapIndex] : null; }
	}

	/// <summary>
	/// Picks the script of the stage's tutorial enemy and starts its first phase.
	/// </summary>
	public void Setup(PuzzleStage stage, StageInfo stageInfo)
	{
		this.stage = stage;
		var global = ResourceManager.GlobalDatabase.GetGlobalSettings();
		var enemies = new ulong[] { global.TutorialEnemy1Id, global.TutorialEnemy2Id, global.TutorialEnemy3Id };
		var index = Array.IndexOf(enemies, stageInfo.EnemyData.EnemyId);
		script = (index >= 0 && index < scripts.Length) ? scripts[index] : null;
		SpawnList = (script != null && script.spawnList != null && script.spawnList.Length > 0) ? script.spawnList : null;
		popup.gameObject.SetActive(false);
		setPhase(0);
	}

	public void AddMatchCount(int count)
	{
		matchCount += count;
		if (Current != null && Current.matches > 0 && matchCount >= Current.matches && !PauseGame)
		{
			setPhase(phase + 1);
		}
	}

	void Update()
	{
		// A phase without matches to make ends with its message.
		if (Current != null && Current.matches == 0 && !PauseGame)
		{
			setPhase(phase + 1);
		}
	}

	void setPhase(int n)
	{
		phase = n;
		matchCount = 0;
		if (Current != null && !string.IsNullOrEmpty(Current.textKey))
		{
			popup.ShowMenu(ResourceManager.TextDatabase.GetCommonText(Current.textKey));
		}
	}
}
