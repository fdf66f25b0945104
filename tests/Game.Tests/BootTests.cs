using System.IO;
using UnityEngine;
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
}
