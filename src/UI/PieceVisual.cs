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

public partial class PieceVisual : MonoBehaviour
{
	public void HideEffects() { throw new System.NotImplementedException(); }
	public bool IsAnimDone { get; set; }
	public bool IsChangeEffectPlaying { get; set; }
	public bool IsEraseEffectPlaying { get; set; }
	public bool IsRemoveEffectPlaying { get; set; }
	public bool IsSkillEffectPlaying { get; set; }
	public bool IsStandState { get; set; }
	public PieceBase ParentPiece { get; set; }
	public void PlayChangeEffect(float speed) { throw new System.NotImplementedException(); }
	public void PlayEraseEffect() { throw new System.NotImplementedException(); }
	public void PlayFold(Vector3 diff, float foldTime) { throw new System.NotImplementedException(); }
	public void PlayRemoveEffect() { throw new System.NotImplementedException(); }
	public void PlaySkillEraseEffect(GameObject prefab) { throw new System.NotImplementedException(); }
	public void SetBGTexture(Sprite baseTexture) { throw new System.NotImplementedException(); }
	public void SetCharaIconsVisible(bool arg0) { throw new System.NotImplementedException(); }
	public void SetCharaTexture(Sprite charaTexture) { throw new System.NotImplementedException(); }
	public void SetCoverTexture(Sprite overlayTexture) { throw new System.NotImplementedException(); }
	public void SetDisabled(bool set) { throw new System.NotImplementedException(); }
	public void SetModelVisible(bool set) { throw new System.NotImplementedException(); }
	public void SetParent(PieceBase parentPiece) { throw new System.NotImplementedException(); }
	public void SetPieceType(PieceType arg0) { throw new System.NotImplementedException(); }
	public void SetPieceVisible(bool set) { throw new System.NotImplementedException(); }
	public void SetScaleAndPos(Vector3 pos, Vector3 scale) { throw new System.NotImplementedException(); }
	public void ShowFrame(bool set) { throw new System.NotImplementedException(); }
	public void ShowHint(bool set) { throw new System.NotImplementedException(); }
	public void ShowPulse(bool set) { throw new System.NotImplementedException(); }
	public void ShowStand(bool set) { throw new System.NotImplementedException(); }
	public Color[] AuraColorList { get; set; }
	public Color[] AuraColorList2 { get; set; }
}
