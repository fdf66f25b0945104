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

public partial class UITeamButton : MonoBehaviour
{
	public void SetTeamLeader(ulong unit_id) { throw new System.NotImplementedException(); }
	public void SetTeamSub(ulong unit_id) { throw new System.NotImplementedException(); }
}
