// Stand-in for the Unity engine: Application and device settings (plain values the host may set) and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }

	public class Application
	{
		static string m_persistentDataPath;

		// Defaults to a folder under the temp directory; the host or a test sets its own.
		public static string persistentDataPath
		{
			get
			{
				if (m_persistentDataPath == null)
				{
					m_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
					Directory.CreateDirectory(m_persistentDataPath);
				}
				return m_persistentDataPath;
			}
			set { m_persistentDataPath = value; }
		}
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0.0";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;

		/// <summary>
		/// This stub only raises a flag on Host, while Unity shuts down the running player.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	// Kept in PlayerPrefs.json under the persistent data path; every change is written at once.
	public class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(loadedFrom)) ?? new Dictionary<string, int>()
						: new Dictionary<string, int>();
				}
				return values;
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}

		internal static void ClearCache() { values = null; }

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Unity keeps changes in memory until PlayerPrefs.Save or quit, while this stub writes the
		/// whole file on every set.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Write(); }
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
	}

	public class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public enum TextureFormat
	{
		ATC_RGBA8 = 36,
		DXT5 = 12,
		PVRTC_RGBA4 = 33,
	}

	public class SystemInfo
	{
		public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
		public static bool supportsGyroscope { get; set; }
		/// <summary>
		/// This stub always returns false, while Unity answers for the device's GPU.
		/// </summary>
		public static bool SupportsTextureFormat(TextureFormat format) => false;
	}
}
