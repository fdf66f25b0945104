using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UniWebViewLogger
{
	public static UniWebViewLogger Instance { get; set; }
	public UniWebViewLogger.Level LogLevel { get; set; }
	public enum Level
	{
		Off,
	}
}
