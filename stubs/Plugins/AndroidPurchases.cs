// Stand-in for the Android in-app billing plugin: answers unpaid. It logs and records each request and grants nothing.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidPurchases
{
	public static readonly List<string> RequestedItems = new List<string>();
	public static int RestoreRequests;

	public static void PurchaseItem(string productId)
	{
		Debug.Log("AndroidPurchases: purchase requested for " + productId + " (not granted)");
		RequestedItems.Add(productId);
	}

	public static void RestoreTransactions()
	{
		Debug.Log("AndroidPurchases: restore requested (nothing restored)");
		RestoreRequests++;
	}
}
