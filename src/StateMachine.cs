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

public partial class StateMachine : MonoBehaviour
{
	public int CurrentStateId { get; set; }
	public void RegisterState(int id, string name, Action<StateMachine> enter, Action<StateMachine> tick, Action<StateMachine> exit) { throw new System.NotImplementedException(); }
	public void ReserveState(int arg0) { throw new System.NotImplementedException(); }
	public void Reset(int arg0) { throw new System.NotImplementedException(); }
}
