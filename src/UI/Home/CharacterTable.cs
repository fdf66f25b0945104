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

public partial class CharacterTable : MonoBehaviour
{
	public void OnEndDrag() { throw new System.NotImplementedException(); }
	public void OnPointerDown(BaseEventData eventData, ulong arg1, bool isFolder) { throw new System.NotImplementedException(); }
	public void OnPointerUp(BaseEventData eventData) { throw new System.NotImplementedException(); }
	public void Open(ulong[] arg0) { throw new System.NotImplementedException(); }
	public void OpenFolder(ulong arg0) { throw new System.NotImplementedException(); }
	public bool PageMoving { get; set; }
	public void ResetTags() { throw new System.NotImplementedException(); }
	public CharacterIcon SelectedIcon { get; set; }
	public void SetSelected(ulong unit_id) { throw new System.NotImplementedException(); }
	public IEnumerator Setup(CharacterSelect arg0, ulong[] arg1) { throw new System.NotImplementedException(); }
	public void Close() { throw new System.NotImplementedException(); }
	public ulong CurrentId { get; set; }
	public void OnClickedArrow(int n) { throw new System.NotImplementedException(); }
}
