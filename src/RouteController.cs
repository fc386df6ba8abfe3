/*
 * Picks the menu the UISystem starts on when this scene wakes, by setting its initialBaseElement
 * in Awake. A stored route name from the game database takes priority over defaultElement. The
 * rating prompt, and after it the promo offer, override both when the main menu view count reaches
 * one of their thresholds.
 */
using System;
using System.Linq;
using GarviRio;
using GarviRio.UI;
using UnityEngine;

[RequireComponent(typeof(UISystem))]
public class RouteController : MonoBehaviour
{
	public UIElement defaultElement;
	public UIElement ratingRequestElement;
	public UIElement promoOfferElement;

	/// <summary>
	/// Holds the name of a menu element; PostGameMenuController writes it before leaving a level.
	/// </summary>
	public static string databaseKey = "MainMenuRoute";

	private void Awake()
	{
		UISystem uisys = GetComponent<UISystem>();
		UIElement defaultBase = defaultElement;

		GameDatabase gdb = GameDatabase.Instance;

		if (gdb != null)
		{
			// try to load last opened menu
			string lastOpenedMenuName = gdb.GetValue<string>(databaseKey);
			// A name that matches no element leaves defaultBase set to defaultElement.
			if (lastOpenedMenuName != null)
			{
				UIElement elem = uisys.GetElement(lastOpenedMenuName);

				if (elem != null)
				{
					defaultBase = elem;
				}
			}

			// default to this menu for next time
			gdb.SetValue(databaseKey, defaultElement.name);
		}
		
		int numMainMenuViews = IncrementMainMenuViews();

		// The rating prompt is checked first and would win a tie, but the fixed threshold lists
		// below never share a value.
		if (CheckForRatingRequest(numMainMenuViews))
		{
			uisys.initialBaseElement = ratingRequestElement;
		}
		else if (CheckForPromoRequest(numMainMenuViews))
		{
			uisys.initialBaseElement = promoOfferElement;
		}
		else
		{
			uisys.initialBaseElement = defaultBase;
		}
	}

	private static int IncrementMainMenuViews()
	{
		int numberOfViews = GameDatabase.Instance.GetValue<int>(MainMenuController.numberOfViewsGameDatabaseKey);

		numberOfViews++;
		
		GameDatabase.Instance.SetValue(MainMenuController.numberOfViewsGameDatabaseKey, numberOfViews);

		return numberOfViews;
	}

	public static bool CheckForRatingRequest(int numMainMenuViews)
	{
		bool hasProvidedRating = GameDatabase.Instance.GetValue<bool>(RequestRatingController.hasProvidedRatingKey);

		if (!hasProvidedRating)
		{
			int[] requestViewCounts = { 10, 40, 80 };

			// Only exact matches count: the prompt appears on the 10th, 40th and 80th views and on
			// none of the views in between.
			if (requestViewCounts.Contains(numMainMenuViews))
			{
				return true;
			}
		}

		return false;
	}

	public static bool CheckForPromoRequest(int numMainMenuViews)
	{
		bool adFree = false;

		// A missing AdFree key counts as not ad-free.
		if (!GameDatabase.Instance.TryGetValue<bool>("AdFree", out adFree))
		{
			adFree = false;
		}

		if (!adFree)
		{
			// The offer is shown once, on the 22nd view, and only to players who are not ad-free.
			int[] requestViewCounts = { 22 };

			if (requestViewCounts.Contains(numMainMenuViews))
			{
				return true;
			}
		}

		return false;
	}
}
