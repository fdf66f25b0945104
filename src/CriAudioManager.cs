using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public partial class CriAudioManager : EngineSingleton<CriAudioManager>
{
	public int PlaySound(SoundId se, bool loop) { throw new System.NotImplementedException(); }
	public bool IsLoadingCueSheets { get; set; }
	public bool IsReady { get; set; }
	public SoundId LastPlayedBGM { get; set; }
	public void MatchCueSheets(List<string> names) { throw new System.NotImplementedException(); }
	public void PlayBGM(SoundId bGM_06_BattleHurry) { throw new System.NotImplementedException(); }
	public void StopBGM() { throw new System.NotImplementedException(); }
	public void StopLoopSound(int index) { throw new System.NotImplementedException(); }
	public void UpdateVolumes() { throw new System.NotImplementedException(); }
}
