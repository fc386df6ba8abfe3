/*
 * Keeps the player's coin balance in GameDatabase under TotalCoins, with a static cache where -1
 * means not yet read. The first read, and every add or subtract, reloads the balance from the
 * database; if the key is absent, the database is seeded with startingCoins. Writes go through
 * SetTotalCoins, which updates both the database and the cache.
 */
using UnityEngine;
using GarviRio;

public static class CoinsManager
{
	public const string TotalCoinsDatabaseKey = "TotalCoins";

	private static int totalCoinsCached = -1;
	/// <summary>
	/// Only used when the balance key is missing, so SetStartingCoins must run before the first
	/// read to have any effect.
	/// </summary>
	private static int startingCoins = 0;
	
	/// <summary>
	/// Gets the total amount of coins that player has
	/// </summary>
	/// <returns>The total coins</returns>
	public static int GetTotalCoins()
	{
		if(totalCoinsCached >= 0)
			return totalCoinsCached;
		else
			return GetTotalCoinsVerified();
	}
	
	public static void SetStartingCoins(int numberOfCoins)
	{
		startingCoins = numberOfCoins;
	}
	
	public static void SetTotalCoins(int numberOfCoins)
	{
		var gameDb = GameDatabase.Instance;
		gameDb.SetValue(TotalCoinsDatabaseKey, numberOfCoins);
		totalCoinsCached = numberOfCoins;
	}
	
	public static void AddCoins(int numberOfCoins)
	{
		var gameDb = GameDatabase.Instance;
		var totalCoins = GetTotalCoinsVerified();
		
		int currentlyAccumulatedCoins = 0;
		
		// Keeps a separate lifetime total that only AddCoins raises; spending never lowers it.
		if(!gameDb.TryGetValue<int>("TotalCoinsAccumulated", out currentlyAccumulatedCoins))
		{
			// Make sure accumulated coins are set
			currentlyAccumulatedCoins = 0;
			gameDb.SetValue("TotalCoinsAccumulated", 0);
		}
		
		SetTotalCoins(totalCoins + numberOfCoins);
		gameDb.SetValue("TotalCoinsAccumulated", currentlyAccumulatedCoins + numberOfCoins);
	}
	
	public static bool SubtractCoins(int numberOfCoins)
	{
		var gameDb = GameDatabase.Instance;
		var totalCoins = GetTotalCoinsVerified();

		// Refuses without changing anything when the balance is short: with a balance of 30, a
		// cost of 50 returns false, while a cost of 20 leaves 10.
		if(totalCoins < numberOfCoins)
			return false;
		
		SetTotalCoins(totalCoins - numberOfCoins);
		
		return true;
	}
	
	private static int GetTotalCoinsVerified()
	{
		var gameDb = GameDatabase.Instance;
		int totalCoins = 0;
		
		if(!gameDb.TryGetValue<int>(TotalCoinsDatabaseKey, out totalCoins))
		{
			// Make sure total coins has a value
			totalCoins = startingCoins;
			gameDb.SetValue(TotalCoinsDatabaseKey, startingCoins);
		}
		
		totalCoinsCached = totalCoins;
		return totalCoins;
	}
}
