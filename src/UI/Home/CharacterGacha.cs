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

namespace UI.Home
{
	public partial class CharacterGacha : UI.Home.PageBase
	{
		public bool IsCutScene { get; set; }
		public bool IsDecided { get; set; }
		public partial class GachaUnitInfo
		{
			public GachaUnitInfo(ulong id) { }
			public bool isNew { get; set; }
			public WebApiManager.UnitGetInfo unit_get_info { get; set; }
			public ulong id { get; set; }
		}
	}
}
