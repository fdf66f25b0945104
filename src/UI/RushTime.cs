/*
 * Runs the rush in two steps: StartRushTimeIntro shows the intro and Update counts introTimer down
 * in game time, so callers wait for IsIntroDone before StartRushTime. StartRushTime switches to
 * the rush root and starts a looping sound whose handle loopSound keeps. PauseLoopSE and
 * ResumeLoopSE stop and restart that loop, and EndRushTime or EndRushEffects stop it for good.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rush after an early win: its intro, the rush itself with its looping sound, the hits and
/// the end.
/// </summary>
public class RushTime : MonoBehaviour
{
	public GameObject IntroRoot;
	public GameObject RushRoot;
	public Text TimeText;
	public OneShotEffect HitEffect;
	public float IntroDuration;
	// Time the end of the rush plays before the result.
	public float EndDuration;

	private ModelControl[] models;
	private float introTimer;
	/// <summary>
	/// Handle of the looping rush sound; -1 means none is playing.
	/// </summary>
	private int loopSound = -1;
	/// <summary>
	/// Set only when PauseLoopSE stopped a live loop, so ResumeLoopSE restarts only in that case.
	/// </summary>
	private bool loopPaused;

	/// <summary>
	/// Also true before any intro, since introTimer starts at 0.
	/// </summary>
	public bool IsIntroDone { get { return introTimer <= 0f; } }

	public void StartRushTimeIntro(ModelControl model1, ModelControl model2, PuzzleBoss bossPortrait, float battleTimer)
	{
		models = new ModelControl[] { model1, model2 };
		IntroRoot.SetActive(true);
		RushRoot.SetActive(false);
		// Rounded up, so 3.2 seconds left shows as 4.
		TimeText.text = Mathf.CeilToInt(battleTimer).ToString();
		introTimer = IntroDuration;
		bossPortrait.PauseModelAnim();
		SetModelAction(ModelControl.EMotion.Charge);
		CriAudioManager.Instance.StopBGM();
		CriAudioManager.Instance.PlaySound(SoundId.SE_1030_RushTimeStart, false);
	}

	public void StartRushTime()
	{
		IntroRoot.SetActive(false);
		RushRoot.SetActive(true);
		SetModelAction(ModelControl.EMotion.Action);
		CriAudioManager.Instance.PlayBGM(SoundId.BGM_07_BattleOverKill);
		loopSound = CriAudioManager.Instance.PlaySound(SoundId.SE_1040_RushLoop, true);
		loopPaused = false;
	}

	public void PlayHitEffect()
	{
		HitEffect.PlayEffect();
		CriAudioManager.Instance.PlaySound(SoundId.SE_1050_RushHit, false);
	}

	/// <summary>
	/// Returns how long the end of the rush plays.
	/// </summary>
	public float EndRushTime()
	{
		EndRushEffects();
		SetModelAction(ModelControl.EMotion.Base);
		CriAudioManager.Instance.PlaySound(SoundId.SE_1060_RushTimeFinish, false);
		return EndDuration;
	}

	public void EndRushEffects()
	{
		StopLoop();
		// Cleared so that a later ResumeLoopSE does not restart the loop after the rush has ended.
		loopPaused = false;
		RushRoot.SetActive(false);
		HitEffect.gameObject.SetActive(false);
	}

	public void PauseLoopSE()
	{
		if(loopSound < 0)
		{
			return;
		}
		StopLoop();
		loopPaused = true;
	}

	public void ResumeLoopSE()
	{
		if(!loopPaused)
		{
			return;
		}
		loopPaused = false;
		loopSound = CriAudioManager.Instance.PlaySound(SoundId.SE_1040_RushLoop, true);
	}

	private void StopLoop()
	{
		if(loopSound >= 0)
		{
			CriAudioManager.Instance.StopLoopSound(loopSound);
			loopSound = -1;
		}
	}

	private void SetModelAction(ModelControl.EMotion action)
	{
		// models is set only in StartRushTimeIntro, which must run first.
		for(int i = 0; i < models.Length; i++)
		{
			models[i].SetCurrentAction(action);
		}
	}

	private void Update()
	{
		if(introTimer > 0f)
		{
			introTimer -= Engine.GameDeltaTime;
		}
	}
}
