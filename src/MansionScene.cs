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

public partial class MansionScene : MonoBehaviour
{
	public void ActivateMansion(bool arg0) { throw new System.NotImplementedException(); }
	public MansionRoom FindRoom(int room) { throw new System.NotImplementedException(); }
	public GameObject GetRoomCharacter(string standName) { throw new System.NotImplementedException(); }
	public GameObject GetRoomFurniture(int arg0) { throw new System.NotImplementedException(); }
	public GameObject GetRoomSpecial(int arg0) { throw new System.NotImplementedException(); }
	public Material GetRoomWallpaper(int arg0) { throw new System.NotImplementedException(); }
	public bool IsReady { get; set; }
	public bool IsRoomsReady { get; set; }
	public IEnumerator LoadRoomCharacter(string standName) { throw new System.NotImplementedException(); }
	public IEnumerator LoadRoomFurniture(int arg0) { throw new System.NotImplementedException(); }
	public IEnumerator LoadRoomSpecial(int arg0) { throw new System.NotImplementedException(); }
	public IEnumerator LoadRoomWallpaper(int arg0) { throw new System.NotImplementedException(); }
	public GameObject[] roomStatePrefab { get; set; }
	public void SetActive(bool arg0, bool arg1) { throw new System.NotImplementedException(); }
	public static MansionScene Instance { get; set; }
	public MansionCamera cam3d { get; set; }
	public MansionRoom GetCurrentTargetRoom() { throw new System.NotImplementedException(); }
}
