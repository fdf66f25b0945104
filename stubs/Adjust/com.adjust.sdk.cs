using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace com.adjust.sdk
{
	public partial class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent) { throw new System.NotImplementedException(); }
	}
	public partial class AdjustEvent
	{
		public AdjustEvent(string eventToken) { }
		public void addCallbackParameter(string key, string value) { throw new System.NotImplementedException(); }
		public void setRevenue(double amount, string currency) { throw new System.NotImplementedException(); }
	}
}
