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

public partial class CharacterListPanel : MonoBehaviour
{
	public bool IsReady { get; set; }
	public void SetActive(bool arg0) { throw new System.NotImplementedException(); }
	public void SetSelected(ulong arg0) { throw new System.NotImplementedException(); }
	public void Setup(CharacterChange arg0, ulong[][] list, string arg2, MansionRoom room, CharacterRoom[] chrRooms) { throw new System.NotImplementedException(); }
}
