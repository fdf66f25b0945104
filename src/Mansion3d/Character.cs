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

namespace Mansion3d
{
	public partial class Character : MonoBehaviour
	{
		public void Activate(bool active) { throw new System.NotImplementedException(); }
		public bool HasStand { get; set; }
		public bool IsAction { get; set; }
		public bool IsActive() { throw new System.NotImplementedException(); }
		public bool IsRight { get; set; }
		public bool IsWait { get; set; }
		public void PlayAnim(ECharaMotion motion) { throw new System.NotImplementedException(); }
		public void Reset() { throw new System.NotImplementedException(); }
		public void SetAction() { throw new System.NotImplementedException(); }
		public void SetStand(GameObject res) { throw new System.NotImplementedException(); }
		public void Setup(ulong unit_id, bool isOwner, Transform[] trs) { throw new System.NotImplementedException(); }
		public void SetWalk(Character guest) { throw new System.NotImplementedException(); }
		public ulong Id { get; set; }
		public CharaController MainController { get; set; }
	}
}
