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

public partial class CharacterFolder : MonoBehaviour
{
	public void Close() { throw new System.NotImplementedException(); }
	public ulong CurrentId { get; set; }
	public void OnEndDrag() { throw new System.NotImplementedException(); }
	public void OnPointerDown(BaseEventData eventData, ulong arg1) { throw new System.NotImplementedException(); }
	public void OnPointerMove() { throw new System.NotImplementedException(); }
	public void OnPointerUp(BaseEventData eventData) { throw new System.NotImplementedException(); }
	public void ResetTags() { throw new System.NotImplementedException(); }
	public CharacterIcon SelectedIcon { get; set; }
	public void SetSelected(ulong unit_id) { throw new System.NotImplementedException(); }
}
