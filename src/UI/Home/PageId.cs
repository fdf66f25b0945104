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
	public enum PageId
	{
		Mansion,
		Opdemo,
		CharacterGacha,
		BattleResult,
		BattleResultUnit,
		BattlePrepare,
		CharacterSelect,
		FurnitureGacha,
		Help,
		Other,
		FriendList,
		FriendApply,
		Battle,
		None,
	}
}
