using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GrowthPush
{
	public static GrowthPush GetInstance() { throw new System.NotImplementedException(); }
	public void Initialize(string applicationId, string credentialId, GrowthPush.Environment environment) { throw new System.NotImplementedException(); }
	public void RequestDeviceToken(string senderId) { throw new System.NotImplementedException(); }
	public string GetDeviceToken() { throw new System.NotImplementedException(); }
	public void TrackEvent(string name) { throw new System.NotImplementedException(); }
	public enum Environment
	{
		Production,
	}
}
