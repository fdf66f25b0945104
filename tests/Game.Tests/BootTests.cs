using System.IO;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootReachesHomeThroughTheDownloadAndASecondRunReadsTheSavedSettingsAndBundlesBack()
	{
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
		Assert.DoesNotContain(uuid, File.ReadAllText(Path.Combine(folder, "AppOptions" + AppSettings.encext)));

		var second = new Boot(folder);
		second.Start(_ => { });
		Assert.True(second.Run(_ => { }));
		second.Stop();
		Assert.Equal(uuid, AppClient.AppOptions.Uuid);
		Assert.Null(second.Fetched);
	}

	[Fact]
	public void ABundleMissingOnTheServerShowsTheErrorDialogAndIsFetchedOnRetry()
	{
		string bundle = Path.Combine(System.AppContext.BaseDirectory, "GameServer", "data", "AssetBundles", "AndroidAtc", "title");
		File.Move(bundle, bundle + ".away");
		try
		{
			var boot = new Boot(Directory.CreateTempSubdirectory("boot-").FullName);
			boot.Start(_ => { });
			EngineSingleton<UIManager>.Instance.commonDialogPrefab = HomeTests.DialogPrefab();
			Assert.False(boot.Run(_ => { }, 10f));
			Assert.Equal(new[] { "title" }, boot.Fetched);
			// Each answer retries once: still missing, the one dialog shows again.
			Answer();
			Host.RunUntil(() => false, 1f);
			Assert.Single(Object.FindObjectsOfType<CommonDialog>());

			File.Move(bundle + ".away", bundle);
			Answer();
			Assert.True(boot.Run(_ => { }));
			boot.Stop();
			Assert.Empty(AssetBundleManager.GetNotCachedAssetBundleNames());
		}
		finally
		{
			if (File.Exists(bundle + ".away")) File.Move(bundle + ".away", bundle);
		}
	}

	static void Answer()
	{
		Assert.True(Host.RunUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive && Object.FindObjectOfType<CommonDialog>() != null));
		Host.Step();
		Object.FindObjectOfType<CommonDialog>().button[1].OnPointerClick(new PointerEventData());
		Assert.True(Host.RunUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive));
	}
}
