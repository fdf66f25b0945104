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

public partial class UIManager : EngineSingleton<UIManager>
{
	public GameObject commonDialogPrefab { get; set; }
	public GameObject rubyTextPrefab { get; set; }
	public static FadeController FadeController { get; set; }
	public static LoadingWindow LoadingWindow { get; set; }
	public GameObject PersistantUI { get; set; }
	public GameObject SceneUI { get; set; }
	public GameObject SystemUIRoot { get; set; }
}
