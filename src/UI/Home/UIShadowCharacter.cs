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

public partial class UIShadowCharacter : MonoBehaviour
{
	public void SetColor(int arg0, int arg1, int arg2, float arg3) { throw new System.NotImplementedException(); }
	public void SetOffset(float sx, int sy, int sz) { throw new System.NotImplementedException(); }
}
