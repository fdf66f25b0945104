// The start: boots the game the way the engine's player does, prints what it reached, and exits 0 when
// the boot reached the home scene.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		// With no argument a fixed temp folder is used, so repeated runs derive the same server
		// port from its path and find the bundles cached there before.
		string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "puzzle-player");
		var boot = new Boot(dataFolder);
		try
		{
			boot.Start(Console.WriteLine);
			// Run is false when the home-scene steps are not all reached within its time limit;
			// the process then exits 1.
			if (!boot.Run(Console.WriteLine)) return 1;

			// Runs only after every boot step, master data and player data included, was reached.
			var db = ResourceManager.CharacterDatabase;
			Console.WriteLine("rows loaded: units " + db.GetJoinableUnitList().Count
				+ ", enemies " + db.DebugGetEnemyList().Length
				+ ", story cards " + ResourceManager.StoryCardDatabase.GetCardCount()
				+ ", items " + ResourceManager.ItemDatabase.GetCount()
				+ ", tickets " + ResourceManager.ItemDatabase.GetTicketAll().Length
				+ ", products " + ResourceManager.ProductDatabase.GetProductCount()
				+ ", rewards " + ResourceManager.RewardDatabase.GetRewards().Length
				+ ", mansion levels " + ResourceManager.MansionDatabase.GetMansionExpTable().Length);
			var player = ResourceManager.PlayerData;
			Console.WriteLine("player: " + player.Name + ", coins " + player.Coins);
			Console.WriteLine("settings saved for uuid " + AppClient.AppOptions.Uuid);
			return 0;
		}
		finally
		{
			// Runs on both returns and on an exception, so the game hears the quit and the server
			// stops.
			boot.Stop();
			Console.WriteLine("app closed: the game was told it quits");
		}
	}
}
