/*
 * Keeps the player's hearts, coins and three booster counts through CryptoPrefs and sends a
 * Firebase analytics event for most changes. Each get reads the stored value fresh, and each
 * change writes it back. Every change then raises countsChanged so listeners can refresh.
 * Analytics calls come after the write and are wrapped in try/catch, so a logging failure never
 * undoes a count change. decreaseHeart also raises startTimer when hearts run out.
 */
using System;
using Firebase.Analytics;
using UnityEngine;

public static class HeartUtils
{
	/// <summary>
	/// Storage keys passed to CryptoPrefs. No count is cached in this class, so every getter goes
	/// back to storage.
	/// </summary>
	private static readonly string PREF_HEART_COUNT = "PREF_HEART_COUNT";
	private static readonly string PREF_COIN_COUNT = "PREF_COIN_COUNT";
	private static readonly string PREF_FAST_BOOSTER_COUNT = "PREF_FAST_BOOSTER_COUNT";
	private static readonly string PREF_SHIELD_BOOSTER_COUNT = "PREF_SHIELD_BOOSTER_COUNT";
	private static readonly string PREF_ERRORO_BOOSTER_COUNT = "PREF_ERRORO_BOOSTER_COUNT";

	/// <summary>
	/// Item names sent as the virtual currency name parameter in the earn and spend analytics
	/// events.
	/// </summary>
	public static string FastBooster = "FastBooster";
	public static string ShieldBooster = "ShieldBooster";
	public static string ErrorBooster = "ErrorBooster";

	public static string Coin = "Coin";
	public static string Heart = "Heart";

	/// <summary>
	/// countsChanged is raised after every count write through updateCountTexts. startTimer is
	/// raised only by decreaseHeart. Both are null-checked before use, so having no subscriber is
	/// allowed.
	/// </summary>
	public static System.Action countsChanged;
	public static System.Action startTimer;

	/// <summary>
	/// Resets only the heart count, to 15. Coin and booster counts keep their stored values.
	/// </summary>
	public static void setDefaultCounts()
	{
		CryptoPrefs.SetInt (PREF_HEART_COUNT, 15);
		updateCountTexts ();
	}

	public static int getHeartCount ()
	{	
		return CryptoPrefs.GetInt (PREF_HEART_COUNT);
	}
		
	public static bool hasAnyHeart ()
	{
		return getHeartCount () > 0;
	}
		
	/// <summary>
	/// Adds count to the stored total and notifies listeners before logging. There is no bounds
	/// check, so a negative count lowers the total.
	/// </summary>
	public static void increaseHeart (int count)
	{
		CryptoPrefs.SetInt (PREF_HEART_COUNT, getHeartCount () + count);
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, Heart),
				new Parameter (FirebaseAnalytics.ParameterValue, count),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventEarnVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	/// <summary>
	/// Subtracts one with no lower bound. The timer starts only when the new total is exactly 0 and
	/// a startTimer handler exists. For example, 1 heart becomes 0 and fires it, while 3 becomes 2
	/// and does not.
	/// </summary>
	public static void decreaseHeart ()
	{
		CryptoPrefs.SetInt (PREF_HEART_COUNT, getHeartCount () - 1);

		if (getHeartCount () == 0 && startTimer != null) {
			startTimer ();

			// The timer-start event carries no parameters, and any failure in logging it is
			// swallowed without output.
			try {
				FirebaseHelper.getInstance().LogEvent(
					"heart_charge_timer_begin",
					new Parameter[0]
				);
			} catch (Exception) {
			}
		}
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, Heart),
				new Parameter (FirebaseAnalytics.ParameterValue, 1),
				new Parameter (FirebaseAnalytics.ParameterItemName, "playMusic"),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventSpendVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	public static int getCoinCount ()
	{
		return CryptoPrefs.GetInt (PREF_COIN_COUNT);
	}

	public static void increaseCoin (int count)
	{
		increaseCoin (count, true);
	}

	/// <summary>
	/// potEvent decides only whether analytics are sent; the stored total and the listener
	/// notification happen either way. When it is true, two events go out: the standard earn event
	/// and a separate currency_coin earn event carrying the amount.
	/// </summary>
	public static void increaseCoin (int count, bool potEvent)
	{
		CryptoPrefs.SetInt (PREF_COIN_COUNT, getCoinCount () + count);
		updateCountTexts ();

		// if potEvent is false, don't submit event.
		if (potEvent) {
			try {
				Parameter[] parameters = {
					new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, Coin),
					new Parameter (FirebaseAnalytics.ParameterValue, count),
				};

				FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventEarnVirtualCurrency, parameters);
				FirebaseHelper.getInstance ().LogEvent ("currency_coin", "earn", count);
			} catch (Exception e) {
				Console.WriteLine (e);
			}
		}
	}

	public static void decreaseCoin (int count)
	{
		// Clamps before writing. For example, 30 coins minus 50 stores 0 rather than -20. No
		// analytics event is sent for coin spending.
		var post = getCoinCount () - count;

		if (post < 0)
			post = 0;

		CryptoPrefs.SetInt (PREF_COIN_COUNT, post);
		updateCountTexts ();
	}

	/// <summary>
	/// The single notification point used by every setter after it writes a count.
	/// </summary>
	private static void updateCountTexts ()
	{
		if (countsChanged != null)
			countsChanged ();
	}

	public static int getFastBoosterCount ()
	{
		return CryptoPrefs.GetInt (PREF_FAST_BOOSTER_COUNT);
	}

	public static void increaseFastBooster (int count)
	{
		CryptoPrefs.SetInt (PREF_FAST_BOOSTER_COUNT, getFastBoosterCount () + count);
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, FastBooster),
				new Parameter (FirebaseAnalytics.ParameterValue, count),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventEarnVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	/// <summary>
	/// Writes the decremented value first, then stores 0 if the result went negative. For example,
	/// 0 becomes -1 and is then reset to 0. The spend event with value 1 and item name UseBooster
	/// is logged either way.
	/// </summary>
	public static void decreaseFastBoosterCount ()
	{
		CryptoPrefs.SetInt (PREF_FAST_BOOSTER_COUNT, getFastBoosterCount () - 1);

		if (getFastBoosterCount () < 0)
			CryptoPrefs.SetInt (PREF_FAST_BOOSTER_COUNT, 0);

		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, FastBooster),
				new Parameter (FirebaseAnalytics.ParameterValue, 1),
				new Parameter (FirebaseAnalytics.ParameterItemName, "UseBooster"),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventSpendVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	public static int getShieldBoosterCount ()
	{
		return CryptoPrefs.GetInt (PREF_SHIELD_BOOSTER_COUNT);
	}

	public static void increaseShieldBooster (int count)
	{
		CryptoPrefs.SetInt (PREF_SHIELD_BOOSTER_COUNT, getShieldBoosterCount () + count);
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, ShieldBooster),
				new Parameter (FirebaseAnalytics.ParameterValue, count),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventEarnVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	/// <summary>
	/// Same decrement-then-clamp order as decreaseFastBoosterCount, applied to the shield key.
	/// </summary>
	public static void decreaseShieldBoosterCount ()
	{
		CryptoPrefs.SetInt (PREF_SHIELD_BOOSTER_COUNT, getShieldBoosterCount () - 1);

		if (getShieldBoosterCount () < 0)
			CryptoPrefs.SetInt (PREF_SHIELD_BOOSTER_COUNT, 0);
		
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, ShieldBooster),
				new Parameter (FirebaseAnalytics.ParameterValue, 1),
				new Parameter (FirebaseAnalytics.ParameterItemName, "UseBooster"),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventSpendVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	public static int getErrorBoosterCount ()
	{
		return CryptoPrefs.GetInt (PREF_ERRORO_BOOSTER_COUNT);
	}

	/// <summary>
	/// Mirrors increaseFastBooster for the error booster key.
	/// </summary>
	public static void increaseErrorBooster (int count)
	{
		CryptoPrefs.SetInt (PREF_ERRORO_BOOSTER_COUNT, getErrorBoosterCount () + count);
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, ErrorBooster),
				new Parameter (FirebaseAnalytics.ParameterValue, count),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventEarnVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}

	/// <summary>
	/// Same as the other booster decrements. The key string PREF_ERRORO_BOOSTER_COUNT is the stored
	/// key, so changing its spelling would read a different, empty entry.
	/// </summary>
	public static void decreaseErrorBoosterCount ()
	{
		CryptoPrefs.SetInt (PREF_ERRORO_BOOSTER_COUNT, getErrorBoosterCount () - 1);

		if (getErrorBoosterCount () < 0)
			CryptoPrefs.SetInt (PREF_ERRORO_BOOSTER_COUNT, 0);
		
		updateCountTexts ();

		try {
			Parameter[] parameters = {
				new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, ErrorBooster),
				new Parameter (FirebaseAnalytics.ParameterValue, 1),
				new Parameter (FirebaseAnalytics.ParameterItemName, "UseBooster"),
			};

			FirebaseHelper.getInstance ().LogEvent (FirebaseAnalytics.EventSpendVirtualCurrency, parameters);

		} catch (Exception e) {
			Console.WriteLine (e);
		}
	}
}
