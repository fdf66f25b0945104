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

public partial class CryptManager
{
	public CryptManager(string key, string iv) { }
	public string Decrypt(string json_string, bool arg1) { throw new System.NotImplementedException(); }
	public string Encrypt(string json_string, bool arg1) { throw new System.NotImplementedException(); }
}
