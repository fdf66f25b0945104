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

public partial class FlickCtl
{
	public FlickCtl(Camera camera, int maxPages, IList pages, float pageWidth = 640) { }
	public void Cancel() { throw new System.NotImplementedException(); }
	public void ChangeCurrentPage(int cardPageId, bool immediate) { throw new System.NotImplementedException(); }
	public void ChangeCurrentPage(int page) { throw new System.NotImplementedException(); }
	public int CurrentPage { get; set; }
	public float CurrentXOdd { get; set; }
	public bool DisableFlick { get; set; }
	public bool IsMoved { get; set; }
	public Vector3 Offset { get; set; }
	public void OnPointerDown(BaseEventData eventData) { throw new System.NotImplementedException(); }
	public bool Update() { throw new System.NotImplementedException(); }
}
