using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Growthbeat
{
	public static Growthbeat GetInstance() { throw new System.NotImplementedException(); }
	public void SetLoggerSilent(bool silent) { throw new System.NotImplementedException(); }
}
