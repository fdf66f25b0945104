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

public partial class StandAttack : MonoBehaviour
{
	public void SetSize(float size) { throw new System.NotImplementedException(); }
	public void ShowAuraOnly(EPanelColor auraColor, string arg1) { throw new System.NotImplementedException(); }
}
