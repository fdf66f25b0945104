using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GooglePlayGames.Native.PInvoke
{
	public partial class PlatformConfiguration
	{
	}
}
