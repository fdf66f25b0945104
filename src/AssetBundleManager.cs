using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Asset bundles from the server given by the master data. SetURL fetches the bundle list (names
/// and sizes, "&lt;platform&gt;.json" beside the bundles); DownloadAssetBundle fetches bundles into
/// the cache under the persistent data path and loads them. GetAsset reads from the loaded
/// bundles, so IsReady turns true only once a download or the cache has loaded some.
/// </summary>
public static class AssetBundleManager
{
	[Serializable]
	private class BundleList {
		public BundleInfo[] bundles;
	}

	[Serializable]
	private class BundleInfo {
		public string name;
		public long size;
	}

	private static Func<string, IEnumerator> onWebRequestError;
	private static string bundleUrl = string.Empty;
	private static BundleList bundleList;
	private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

	/// <summary>The bundle list has been read.</summary>
	public static bool Initialized { get; private set; }
	public static bool IsReady { get; private set; }

	public static string PlatformFolderForAssetBundles { get { return Engine.AssetBundleType.ToString(); } }

	private static string CacheFolder { get { return Path.Combine(Application.persistentDataPath, "AssetBundles"); } }
	private static string CacheKeyFile { get { return CacheFolder + ".key"; } }

	// Coroutines run on the resource manager, which initializes this class.
	private static MonoBehaviour Runner { get { return EngineSingleton<ResourceManager>.Instance; } }

	/// <summary>onWebRequestError is waited on before a failed request is retried or reported.</summary>
	public static void Initialize(Func<string, IEnumerator> onWebRequestError) {
		AssetBundleManager.onWebRequestError = onWebRequestError;
	}

	/// <summary>Loads the bundles kept from an earlier download, in place of those loaded now.</summary>
	public static void LoadFromCache() {
		unloadAll();
		if(Directory.Exists(CacheFolder)) {
			foreach(string file in Directory.GetFiles(CacheFolder)) {
				load(Path.GetFileName(file), File.ReadAllBytes(file));
			}
		}
		IsReady = loadedBundles.Count > 0;
	}

	/// <summary>
	/// Bundles are fetched from assetbundleUrl + subUrl. The cache is dropped when the address or the
	/// version differs from the one it was filled from.
	/// </summary>
	public static void SetURL(string assetbundleUrl, string subUrl, int version) {
		bundleUrl = assetbundleUrl + subUrl;
		string key = bundleUrl + "#" + version;
		if(File.Exists(CacheKeyFile) && File.ReadAllText(CacheKeyFile) != key) {
			ClearCache();
		}
		Directory.CreateDirectory(CacheFolder);
		File.WriteAllText(CacheKeyFile, key);

		Initialized = false;
		Runner.StartCoroutine(loadBundleList());
	}

	private static IEnumerator loadBundleList() {
		while(true) {
			string error;
			using(UnityWebRequest www = UnityWebRequest.Get(bundleUrl + PlatformFolderForAssetBundles + ".json")) {
				yield return www.SendWebRequest();
				if(!www.isNetworkError && !www.isHttpError) {
					bundleList = JsonUtility.FromJson<BundleList>(www.downloadHandler.text);
					break;
				}
				error = www.error;
			}
			if(onWebRequestError != null) {
				yield return onWebRequestError(error);
			} else {
				yield return null;
			}
		}
		Initialized = true;
	}

	public static string[] GetAllAssetBundleNames() {
		return Array.ConvertAll(bundleList.bundles, b => b.name);
	}

	public static long[] GetAllAssetBundleSize() {
		return Array.ConvertAll(bundleList.bundles, b => b.size);
	}

	public static long GetAssetBundleSize(string bundleName) {
		BundleInfo info = Array.Find(bundleList.bundles, b => b.name == bundleName);
		return (info != null) ? info.size : 0;
	}

	/// <summary>The listed bundles that the cache does not hold, which a download fetches.</summary>
	public static string[] GetNotCachedAssetBundleNames() {
		return Array.FindAll(GetAllAssetBundleNames(), name => !isCached(name));
	}

	// A cached file of the listed size is used as it is.
	private static bool isCached(string bundleName) {
		string file = Path.Combine(CacheFolder, bundleName);
		return File.Exists(file) && new FileInfo(file).Length == GetAssetBundleSize(bundleName);
	}

	/// <summary>
	/// callback(progress, fileIndex, isComplete, error): while a file downloads, progress is that
	/// file's; on completion or error it is the share of all bytes done.
	/// </summary>
	public static void DownloadAssetBundle(string[] bundleNames, Action<float, int, bool, string> callback) {
		Runner.StartCoroutine(download(bundleNames, callback));
	}

	private static IEnumerator download(string[] bundleNames, Action<float, int, bool, string> callback) {
		long total = 0;
		foreach(string name in bundleNames) {
			total += GetAssetBundleSize(name);
		}
		long done = 0;

		Directory.CreateDirectory(CacheFolder);
		for(int i = 0; i < bundleNames.Length; i++) {
			string name = bundleNames[i];
			long size = GetAssetBundleSize(name);
			string file = Path.Combine(CacheFolder, name);
			bool cached = isCached(name);
			if(!cached) {
				using(UnityWebRequest www = UnityWebRequest.Get(bundleUrl + name)) {
					UnityWebRequestAsyncOperation op = www.SendWebRequest();
					while(!op.isDone) {
						callback(www.downloadProgress, i, false, null);
						yield return null;
					}
					if(www.isNetworkError || www.isHttpError) {
						string error = www.error;
						if(onWebRequestError != null) {
							yield return onWebRequestError(error);
						}
						callback(rate(done, total), i, false, error);
						yield break;
					}
					File.WriteAllBytes(file, www.downloadHandler.data);
				}
			}
			load(name, File.ReadAllBytes(file));
			done += size;
			// A cached file reports nothing, so the caller counts its share once, when a later file reports.
			if(!cached) {
				callback(1f, i, false, null);
			}
		}
		IsReady = loadedBundles.Count > 0;
		callback(1f, bundleNames.Length - 1, true, null);
	}

	private static float rate(long done, long total) {
		return (total > 0) ? (float)done / total : 0f;
	}

	private static void load(string bundleName, byte[] data) {
		AssetBundle old;
		if(loadedBundles.TryGetValue(bundleName, out old)) {
			old.Unload(false);
		}
		AssetBundle bundle = AssetBundle.LoadFromMemory(data);
		if(bundle != null) {
			loadedBundles[bundleName] = bundle;
		} else {
			loadedBundles.Remove(bundleName);
		}
	}

	public static T GetAsset<T>(string resource) where T : UnityEngine.Object {
		AssetBundle bundle = find(resource);
		return (bundle != null) ? bundle.LoadAsset<T>(resource) : null;
	}

	public static AssetBundleRequest GetAssetAsync<T>(string resource) where T : UnityEngine.Object {
		AssetBundle bundle = find(resource);
		return (bundle != null) ? bundle.LoadAssetAsync<T>(resource) : null;
	}

	private static AssetBundle find(string resource) {
		foreach(AssetBundle bundle in loadedBundles.Values) {
			if(bundle.Contains(resource)) {
				return bundle;
			}
		}
		return null;
	}

	private static void unloadAll() {
		foreach(AssetBundle bundle in loadedBundles.Values) {
			bundle.Unload(true);
		}
		loadedBundles.Clear();
	}

	/// <summary>Unloads every bundle and deletes the downloaded files.</summary>
	public static void ClearCache() {
		unloadAll();
		IsReady = false;
		if(Directory.Exists(CacheFolder)) {
			Directory.Delete(CacheFolder, true);
		}
		if(File.Exists(CacheKeyFile)) {
			File.Delete(CacheKeyFile);
		}
	}
}
