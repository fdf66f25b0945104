using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootReachesPlayerDataAndASecondRunReadsTheSavedSettingsBack()
	{
		string folder = Directory.CreateTempSubdirectory("boot-").FullName;
		var first = new Boot(folder);
		first.Start(_ => { });
		bool reached = first.Run(_ => { });
		first.Stop();
		Assert.True(reached);
		Assert.Contains("Player authorised and loaded", first.Reached);
		Assert.Equal("Player", ResourceManager.PlayerData.Name);
		string uuid = AppClient.AppOptions.Uuid;
		Assert.True(File.Exists(Path.Combine(folder, "AppOptions" + AppSettings.encext)));
		Assert.DoesNotContain(uuid, File.ReadAllText(Path.Combine(folder, "AppOptions" + AppSettings.encext)));

		var second = new Boot(folder);
		second.Start(_ => { });
		Assert.True(second.Run(_ => { }));
		second.Stop();
		Assert.Equal(uuid, AppClient.AppOptions.Uuid);
	}
}
