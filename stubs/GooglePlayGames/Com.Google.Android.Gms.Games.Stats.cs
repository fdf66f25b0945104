using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Com.Google.Android.Gms.Games.Stats
{
	public partial class Stats_LoadPlayerStatsResultObject
	{
	}
}
