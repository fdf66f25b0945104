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

public partial class ModelControl : MonoBehaviour
{
	public float AuraSize { get; set; }
	public void ChangeRoots(GameObject newRoot2, GameObject newRoot21, float time) { throw new System.NotImplementedException(); }
	public void HideAura(bool arg0) { throw new System.NotImplementedException(); }
	public void HideAura() { throw new System.NotImplementedException(); }
	public bool IsAuraVisible { get; set; }
	public bool IsBoss { get; set; }
	public bool IsLoadComplete { get; set; }
	public bool MatchPosComplete { get; set; }
	public void MoveStandUp() { throw new System.NotImplementedException(); }
	public void PauseAnimation() { throw new System.NotImplementedException(); }
	public void PlayColorFlash(float arg0, Color color) { throw new System.NotImplementedException(); }
	public void PlayShake() { throw new System.NotImplementedException(); }
	public void SetAuraSize(float size) { throw new System.NotImplementedException(); }
	public void SetChara(ulong charaId) { throw new System.NotImplementedException(); }
	public void SetCurrentAction(ModelControl.EMotion action, ModelControl.EMotion postAction) { throw new System.NotImplementedException(); }
	public void SetCurrentAction(ModelControl.EMotion action) { throw new System.NotImplementedException(); }
	public void SetEnemy(ulong enemyId, ulong visualId) { throw new System.NotImplementedException(); }
	public void SetIsBoss(bool arg0) { throw new System.NotImplementedException(); }
	public void SetNextAction(ModelControl.EMotion base0) { throw new System.NotImplementedException(); }
	public void SetStandScale(float arg0) { throw new System.NotImplementedException(); }
	public void ShowAura() { throw new System.NotImplementedException(); }
	public bool StandPrioActionDone { get; set; }
	public float StandScale { get; set; }
	public float BaseAuraSize { get; set; }
	public CharaController BaseModel { get; set; }
	public ulong CharaId { get; set; }
	public GameObject StandAttackRoot { get; set; }
	public enum EMotion
	{
		Base,
		None,
		Win,
		Action,
		Charge,
	}
}
