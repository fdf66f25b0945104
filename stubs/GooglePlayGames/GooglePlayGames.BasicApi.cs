using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
	}
	public enum Gravity
	{
	}
	public partial class PlayerStats
	{
	}
	public struct PlayGamesClientConfiguration
	{
	}
}
