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

public partial class SceneBase : EngineBehaviour
{
	public StateMachine stateMachine;
	public string SceneName { get; set; }
	protected virtual void Awake() { throw new System.NotImplementedException(); }
	protected virtual IEnumerator Start() { throw new System.NotImplementedException(); }
	protected virtual void PostInit() { throw new System.NotImplementedException(); }
	public void LoadLevel(string sceneName) { throw new System.NotImplementedException(); }
}
