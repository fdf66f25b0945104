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

public partial class AssetBundleManager
{
	public static void DownloadAssetBundle(string[] bundleNames, Action<float, int, bool, string> callback) { throw new System.NotImplementedException(); }
	public static string[] GetAllAssetBundleNames() { throw new System.NotImplementedException(); }
	public static long[] GetAllAssetBundleSize() { throw new System.NotImplementedException(); }
	public static T GetAsset<T>(string resource) { throw new System.NotImplementedException(); }
	public static AssetBundleRequest GetAssetAsync<T>(string resource) { throw new System.NotImplementedException(); }
	public static long GetAssetBundleSize(string arg0) { throw new System.NotImplementedException(); }
	public static void Initialize(Func<string, IEnumerator> onWebRequestError) { throw new System.NotImplementedException(); }
	public static bool Initialized { get; set; }
	public static bool IsReady { get; set; }
	public static void LoadFromCache() { throw new System.NotImplementedException(); }
	public static string PlatformFolderForAssetBundles { get; set; }
	public static void SetURL(string assetbundleUrl, string subUrl, int arg2) { throw new System.NotImplementedException(); }
}
