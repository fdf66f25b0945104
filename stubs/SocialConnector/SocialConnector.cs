using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SocialConnector
{
	public class SocialConnector
	{
		public static void Share(string text, string url, string textureUrl) { throw new System.NotImplementedException(); }
	}
}
