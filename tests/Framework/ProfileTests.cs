/*
 * Checks that GameDatabase values survive Save and Load into a new instance, and that Erase
 * removes them from both memory and storage. It then exercises CoinsManager and GameAccount on top
 * of GameDatabase.Instance. Each test calls TestHost.Reset first, and its assertions expect no
 * values left over from earlier tests.
 */
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Framework
{
	public class ProfileTests
	{
		[Fact]
		public void GameDatabaseSavesLoadsAndErasesAcrossInstances()
		{
			TestHost.Reset();
			var db = new GameDatabase();
			db.SetValue("Coins", 5);
			db.SetValue("SoundEnabled", false);
			db.SetValue("NextLevelName", "Forest1");
			db.SetValue("LastShown", new[] { 2, 0, 11 });
			db.SetValue("AdFree_Purchased", "true");
			Assert.True(db.SetValueIfKeyUnique("Plays", 3));
			// An existing key is left as it was, so Coins stays 5.
			Assert.False(db.SetValueIfKeyUnique("Coins", 9));
			db.Save();

			var loaded = new GameDatabase();
			loaded.Load();
			Assert.Equal(5, loaded.GetValue<int>("Coins"));
			Assert.Equal(3, loaded.GetValue<int>("Plays"));
			Assert.False(loaded.GetValue<bool>("SoundEnabled"));
			Assert.Equal("Forest1", loaded.GetValue<string>("NextLevelName"));
			int[] shown;
			Assert.True(loaded.TryGetValue<int[]>("LastShown", out shown));
			Assert.Equal(new[] { 2, 0, 11 }, shown);
			bool bought;
			// The stored string "true" reads back as a bool through TryGetValue.
			Assert.True(loaded.TryGetValue("AdFree_Purchased", out bought) && bought);
			Assert.Null(loaded.GetValue("Missing"));
			// A missing key returns null when read untyped and the type's default when read typed.
			Assert.False(loaded.GetValue<bool>("Missing"));

			loaded.Erase();
			Assert.Null(loaded.GetValue("Coins"));
			var after = new GameDatabase();
			// A fresh instance that loads after Erase finds nothing, so Erase also clears what
			// Save stored.
			after.Load();
			Assert.Null(after.GetValue("Coins"));
		}

		[Fact]
		public void CoinsManagerStartsWithStartingCoinsAndRefusesToGoShort()
		{
			TestHost.Reset();
			var db = GameDatabase.Instance;
			CoinsManager.SetStartingCoins(1000);
			Assert.Equal(1000, CoinsManager.GetTotalCoins());
			// The total is stored as the string "1000".
			Assert.Equal("1000", db.GetValue(CoinsManager.TotalCoinsDatabaseKey));

			CoinsManager.AddCoins(250);
			// A subtraction larger than the balance is refused and leaves 1250 untouched.
			Assert.False(CoinsManager.SubtractCoins(2000));
			Assert.Equal(1250, CoinsManager.GetTotalCoins());
			Assert.True(CoinsManager.SubtractCoins(1200));
			CoinsManager.AddCoins(10);
			Assert.Equal(60, CoinsManager.GetTotalCoins());
			// Only additions accumulate: 250 + 10 = 260. The starting 1000 and the 1200 spent are
			// not counted, while the balance is 1250 − 1200 + 10 = 60.
			Assert.Equal(260, db.GetValue<int>("TotalCoinsAccumulated"));
		}

		[Fact]
		public void GameAccountSeedsTotalCoinsOnceAndGameDatabaseValueFormatsAKey()
		{
			TestHost.Reset();
			var db = GameDatabase.Instance;
			var account = new GameObject("Account").AddComponent<GameAccount>();
			Host.Step(0.1f);
			// After the first GameAccount's first step, TotalCoins reads 0.
			Assert.Equal(0, db.GetValue<int>("TotalCoins"));
			db.SetValue("TotalCoins", 70);
			var copy = new GameObject("Account2").AddComponent<GameAccount>();
			Host.Step(0.1f);
			Assert.Same(account, GameAccount.Instance);
			// Unity's overloaded == reports the second, destroyed GameAccount as null, and its
			// arrival does not overwrite the 70.
			Assert.True(copy == null);
			Assert.Equal(70, db.GetValue<int>("TotalCoins"));

			var label = new GameObject("CoinsLabel").AddComponent<GameDatabaseValue>();
			label.dbKey = "TotalCoins";
			label.valuePrefix = "$";
			label.valueSuffix = " coins";
			// GameDatabaseValue wraps the stored value in its prefix and suffix.
			Assert.Equal("$70 coins", label.GetValue());
			label.dbKey = "Missing";
			Assert.Null(label.GetValue());
		}
	}
}
