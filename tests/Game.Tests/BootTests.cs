/*
 * Checks the whole start against the test server: an empty folder goes through the download scene
 * to home, and a second start on the same folder reuses what the first one saved. Each `Boot` is
 * started, run until it reaches home or gives up, and then stopped. The second test rewrites the
 * server's bundle list to name a bundle that is not there yet, answers the error dialog through
 * `Answer`, and puts the list back in `finally`. `ProgressShown` records the percentages that the
 * download window shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootReachesHomeThroughTheDownloadAndASecondRunReadsTheSavedSettingsAndBundlesBack()
	{
		// Both boots use this folder, so the second one finds the options and bundles that the
		// first one stored.
		string folder = Directory.CreateTempSubdirectory("boot-").FullName;
		var first = new Boot(folder);
		first.Start(_ => { });
		bool reached = first.Run(_ => { });
		first.Stop();
		Assert.True(reached);
		Assert.Contains("Player authorised and loaded", first.Reached);
		Assert.Equal("Player", ResourceManager.PlayerData.Name);
		// Nothing was cached: the title went to the download scene, which fetched the listed bundle.
		Assert.Equal(new[] { "title" }, first.Fetched);
		Assert.Empty(AssetBundleManager.GetNotCachedAssetBundleNames());
		Assert.Equal("Thank you for playing.", ResourceManager.LoadAsset<TextAsset>("TitleNotice").text);
		string uuid = AppClient.AppOptions.Uuid;
		Assert.True(File.Exists(Path.Combine(folder, "AppOptions" + AppSettings.encext)));
		// The UUID is checked against the raw file text, so the options must not hold it in plain
		// form.
		Assert.DoesNotContain(uuid, File.ReadAllText(Path.Combine(folder, "AppOptions" + AppSettings.encext)));

		var second = new Boot(folder);
		second.Start(_ => { });
		Assert.True(second.Run(_ => { }));
		second.Stop();
		Assert.Equal(uuid, AppClient.AppOptions.Uuid);
		// A null `Fetched` means the second run downloaded nothing and read the bundle from its
		// cache.
		Assert.Null(second.Fetched);
	}

	[Fact]
	public void ABundleMissingOnTheServerShowsTheErrorDialogAndIsFetchedOnRetry()
	{
		string dir = Path.Combine(System.AppContext.BaseDirectory, "GameServer", "data", "AssetBundles", "AndroidAtc");
		string list = Path.Combine(dir, "AndroidAtc.json"), late = Path.Combine(dir, "late");
		// The original list is kept so that `finally` can restore it for the other tests that read
		// the same server data.
		string kept = File.ReadAllText(list);
		// A second bundle is listed that the server does not hold yet.
		File.WriteAllText(list, "{\"bundles\": [{\"name\": \"title\", \"size\": 42}, {\"name\": \"late\", \"size\": 42}]}");
		try
		{
			var boot = new Boot(Directory.CreateTempSubdirectory("boot-").FullName);
			boot.Start(_ => { });
			// The dialog prefab has to be in place before `Run`, because a failed fetch opens the
			// common dialog.
			EngineSingleton<UIManager>.Instance.commonDialogPrefab = HomeTests.DialogPrefab();
			var shown = new GameObject("Shown").AddComponent<ProgressShown>();
			// Without this the recorder would be destroyed by the scene loads during the download.
			Object.DontDestroyOnLoad(shown.gameObject);
			// With a 10 second limit, `Run` returns false because "late" cannot be fetched, even
			// though both listed names were tried.
			Assert.False(boot.Run(_ => { }, 10f));
			Assert.Equal(new[] { "title", "late" }, boot.Fetched);
			// Each answer retries once: still missing, the one dialog shows again.
			Answer();
			Host.RunUntil(() => false, 1f);
			Assert.Single(Object.FindObjectsOfType<CommonDialog>());

			// Copying the bytes of "title" under the name "late" lets the next retry find the
			// missing bundle.
			File.Copy(Path.Combine(dir, "title"), late);
			Answer();
			Assert.True(boot.Run(_ => { }));
			boot.Stop();
			Assert.Empty(AssetBundleManager.GetNotCachedAssetBundleNames());
			// The shown progress never falls on a retry, and ends at 100%.
			Assert.Equal(shown.Seen.OrderBy(p => p), shown.Seen);
			Assert.Equal(100, shown.Seen[shown.Seen.Count - 1]);
		}
		finally
		{
			File.WriteAllText(list, kept);
			File.Delete(late);
		}
	}

	// Notes each progress that the download window shows.
	class ProgressShown : MonoBehaviour
	{
		public readonly List<int> Seen = new List<int>();

		void Update()
		{
			var window = FindObjectOfType<DownloadWindow>();
			if (window == null || string.IsNullOrEmpty(window.progressText.text)) return;
			// A text such as "42%" becomes 42.
			int percent = int.Parse(window.progressText.text.TrimEnd('%'));
			// Only changes are added, so a percentage that is shown for many frames is recorded
			// once.
			if (Seen.Count == 0 || Seen[Seen.Count - 1] != percent) Seen.Add(percent);
		}
	}

	static void Answer()
	{
		Assert.True(Host.RunUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive && Object.FindObjectOfType<CommonDialog>() != null));
		Host.Step();
		// The second button is the answer that retries the download.
		Object.FindObjectOfType<CommonDialog>().button[1].OnPointerClick(new PointerEventData());
		Assert.True(Host.RunUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive));
	}
}
