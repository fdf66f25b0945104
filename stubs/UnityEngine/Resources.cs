// Stand-in for the Unity engine: Resources reads text assets from a folder the host sets; assets are plain objects.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class Resources
	{
		// Where Load looks for "<path>.json|.txt|.bytes".
		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly string[] extensions = { ".json", ".txt", ".bytes" };

		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		// For the host or a test: Load and LoadAsync of this path give this object (until Host.Reset); a GameObject
		// becomes a prefab (see Host.MakePrefab).
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) Host.MakePrefab(go);
			registered[path] = asset;
		}
		internal static void ClearRegistered() => registered.Clear();

		// A registered object, else a text asset from the folder; anything else, or a missing file, gives null.
		public static T Load<T>(string path)
		{
			if (registered.TryGetValue(path, out var obj)) return obj is T t ? t : default;
			if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || Folder == null) return default;
			foreach (var ext in extensions)
			{
				var file = Path.Combine(Folder, path + ext);
				if (File.Exists(file)) return (T)(object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return default;
		}

		public static ResourceRequest LoadAsync<T>(string path) => new ResourceRequest { asset = Load<T>(path) as Object, isDone = true };

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
	}

	// Stand-in bundle format: a UTF-8 JSON object {"<asset name>": "<text>", ...}; its assets are text assets.
	public class AssetBundle : Object
	{
		Dictionary<string, string> assets;

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			try
			{
				var assets = JsonConvert.DeserializeObject<Dictionary<string, string>>(System.Text.Encoding.UTF8.GetString(binary));
				return assets == null ? null : new AssetBundle { assets = assets };
			}
			catch (JsonException) { return null; }
		}

		public bool Contains(string name) => assets != null && assets.ContainsKey(name);

		public T LoadAsset<T>(string name)
		{
			if (!Contains(name) || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return default;
			return (T)(object)new TextAsset(assets[name]) { name = name };
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) => new AssetBundleRequest { asset = LoadAsset<T>(name) as Object, isDone = true };

		public void Unload(bool unloadAllLoadedObjects) { assets = null; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Sprite : Object { }

	public class Shader { }

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color
		{
			get { return values.TryGetValue("_Color", out var c) ? (Color)c : Color.white; }
			set { values["_Color"] = value; }
		}
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetColor(string name, Color value) { values[name] = value; }
	}

	public static class ScreenCapture
	{
		// Writes a small placeholder file; a relative name is under the persistent data path, as on a device.
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.Combine(Application.persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
		}
	}
}
