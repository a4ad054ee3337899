/*
 * Holds game settings that can be set remotely: ad limits, rewards, prices and discounts, with
 * built-in defaults used when nothing is stored. saveConfig checks incoming JSON and stores the
 * raw text through CryptoPrefs. getLastConfig parses it back. getDialogString hands the dialog
 * text to a callback now, or when the next valid save happens.
 */
using UnityEngine;
using System;

public class ConfigData
{
		public int adLimitIn1HourMainPage = 3;
		public int adLimitIn24HourMainPage = 9;

		public int adLimitIn1HourCoin = 3;
		public int adLimitIn24HourCoin = 9;

		public int adLimitIn1HourHeart = 3;
		public int adLimitIn24HourHeart = 9;

		public int reward12 = 24;
		public int reward11 = 22;
		public int reward10 = 20;
		public int reward9 = 18;
		public int reward8 = 16;
		public int reward7 = 14;
		public int reward6 = 12;
		public int reward5 = 10;
		public int reward4 = 8;
		public int reward3 = 6;
		public int reward2 = 3;
		public int reward1 = 1;

		public int numberOfHeartAfterOneHour = 5;
		public  int percentOfShowAddInError = 30;
		public string dialog = "";
		public  int errorLevel1Count =3;
		public  int errorLevel2Count = 2;
		public  int errorLevel3Count = 1;
		public  int errorLevel4Count = 1;
		public  int errorBoosterCount = 3;

		public  int coin1200Price = 3000;
		public  int coin2200Price = 5000;
		public  int coin5000Price = 10000;
		public  int coin11400Price = 20000;
		public  int heart10Price = 200;
		public  int heart35Price = 700;
		public  int heart60Price = 1200;
		public  int heart175Price = 3500;
		public  int fastBoosterPrice = 80;
		public  int shieldBoosterPrice = 100;
		public  int errorBoosterPrice = 120;

		public  int visualItemFlowerPrice = 300;
		public  int visualItemFlowerOff = 100;
		public  int visualItemIcePrice = 300;
		public  int visualItemMoonPrice = 300;
		public  int visualItemPerspolicePrice = 500;
		public  int visualItemSteghlalPrice = 500;
		public  int visualItemShikamPrice = 150;
		public  int visualItemHahahaPrice = 150;
		public  int visualItemStarPrice = 250;
		public  int visualItemNotePrice = 250;
		public  int visualItemBenzPrice = 500;
		public  int visualItemBMWPrice = 500;
		public  int visualItemSaiarakPrice = 350;
		public  int visualItemAnardooniPrice = 350;
		public  int visualItemGoldenSunPrice = 300;
		public  int coin1200Off = 0;
		public  int coin2200Off = 0;
		public  int coin5000Off = 0;
		public  int coin11400Off = 0;
		public  int heart10Off = 0;
		public  int heart35Off = 0;
		public  int heart60Off = 0;
		public  int heart175Off = 0;
		public  int fastBoosterOff = 0;
		public  int shieldBoosterOff = 0;
		public  int errorBoosterOff = 0;
		public  int visualItemIceOff = 0;
		public  int visualItemMoonOff = 0;
		public  int visualItemPerspoliceOff = 0;
		public  int visualItemSteghlalOff = 0;
		public  int visualItemShikamOff = 0;
		public  int visualItemHahahaOff = 0;
		public  int visualItemStarOff = 0;
		public  int visualItemNoteOff = 0;
		public  int visualItemBenzOff = 0;
		public  int visualItemBMWOff = 0;
		public  int visualItemSaiarakOff = 0;
		public  int visualItemAnardooniOff = 0;
		public  int visualItemGoldenSunOff = 0;


		/// <summary>
		/// Set only by a successful saveConfig in this run, not by stored data, so getDialogString
		/// waits even when an older config is stored.
		/// </summary>
		static bool isLoaded = false;
		static Action<String> onLoadDialog;

		public static void saveConfig (string configData)
		{
				try {
				
						ConfigData config = JsonUtility.FromJson<ConfigData> (configData);
						
						// heart60Price must be nonzero for the parsed text to count as a real
						// config; otherwise nothing is stored.
						if (configData != null && config.heart60Price != 0) {
								CryptoPrefs.SetString ("configDATA", configData);
								isLoaded = true;
								if (onLoadDialog != null) {

										// The pending callback is kept, so every later valid save
										// calls it again.
										onLoadDialog (config.dialog);
								}

						}
				} catch (Exception e) {

				}
		}
		
		public static ConfigData getLastConfig ()
		{
				try {
						string configDataString = CryptoPrefs.GetString ("configDATA", "");
						// No stored config gives a default instance; a parse error below does the
						// same.
						if (configDataString.Length == 0) {
								
								return new ConfigData ();
						}
						return JsonUtility.FromJson<ConfigData> (configDataString);
				} catch (Exception e) {

						return new ConfigData ();
				}
				
		}


		public static void getDialogString (Action<String> onLoad)
		{
				if (onLoad == null) {
						
						return;
				}
				if (isLoaded) {

						onLoad (getLastConfig ().dialog);
				} else {
						// Only one pending callback is held; a newer one replaces it.
						onLoadDialog = onLoad;
				}
		}
}
