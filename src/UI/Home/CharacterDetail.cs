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

public partial class CharacterDetail : MonoBehaviour
{
	public ulong Id { get; set; }
	public bool IsTicketWindow { get; set; }
	public bool IsUnlockWindow { get; set; }
	public void OnClickedBack() { throw new System.NotImplementedException(); }
	public void onClickedHelp(bool arg0) { throw new System.NotImplementedException(); }
	public void OnEndDrag() { throw new System.NotImplementedException(); }
	public void OnPointerDown(BaseEventData eventData) { throw new System.NotImplementedException(); }
	public void OnPointerUp(BaseEventData eventData) { throw new System.NotImplementedException(); }
	public void SetSelected(ulong arg0) { throw new System.NotImplementedException(); }
	public IEnumerator Setup(CharacterSelect arg0, ulong unit_id) { throw new System.NotImplementedException(); }
}
