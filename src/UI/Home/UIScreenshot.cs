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

public partial class UIScreenshot : MonoBehaviour
{
	public void Activate(bool active, Mansion arg1) { throw new System.NotImplementedException(); }
	public void Setup(MansionCamera cam3d) { throw new System.NotImplementedException(); }
}
