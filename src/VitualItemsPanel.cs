/*
 * The store's circle skins: id 1 is the plain circle, ids 2 to 15 the skins priced by the config.
 * A bought or free skin is activated with a tap; the others are bought with coins. Bought skins and
 * the active id are kept with CryptoPrefs.
 */
using System;
using UnityEngine;
using Firebase.Analytics;

public class VitualItemsPanel : StorePanelInterface
{
    private static readonly string PREF_ACTIVE_ITEM = "PREF_ACTIVE_VITUAL_ITEM";
    private static readonly string PREF_BUYED_ITEM = "PREF_BUYED_VITUAL_ITEM_";

    public HeartDialogScript heartDialogScript;
    public StoreItem itemPrefab;
    public Transform itemsParent;

    /// <summary>
    /// Indexed by id - 1, so index 0 holds the plain circle with id 1.
    /// </summary>
    private VitualItem[] vitualItems;
    /// <summary>
    /// Each skin's discount from the config, in the same order as vitualItems; the plain circle
    /// gets 0.
    /// </summary>
    private int[] offs;
    /// <summary>
    /// The created store items, one per skin, in the same id - 1 order as the two arrays above.
    /// </summary>
    private StoreItem[] storeItems;

    void Start()
    {
        // Prices and discounts are read once, when the panel starts; a newer config is only seen
        // the next time Start runs.
        var config = ConfigData.getLastConfig();
        vitualItems = new VitualItem[]
        {
            newItem(1, "ساده", 0),
            newItem(2, "گل", config.visualItemFlowerPrice),
            newItem(3, "یخ", config.visualItemIcePrice),
            newItem(4, "ماه", config.visualItemMoonPrice),
            newItem(5, "پرسپولیس", config.visualItemPerspolicePrice),
            newItem(6, "استقلال", config.visualItemSteghlalPrice),
            newItem(7, "شکمو", config.visualItemShikamPrice),
            newItem(8, "هاهاها", config.visualItemHahahaPrice),
            newItem(9, "ستاره", config.visualItemStarPrice),
            newItem(10, "نت", config.visualItemNotePrice),
            newItem(11, "بنز", config.visualItemBenzPrice),
            newItem(12, "بی ام و", config.visualItemBMWPrice),
            newItem(13, "سیارک", config.visualItemSaiarakPrice),
            newItem(14, "اناردونی", config.visualItemAnardooniPrice),
            newItem(15, "خورشید طلایی", config.visualItemGoldenSunPrice)
        };
        offs = new int[]
        {
            0, config.visualItemFlowerOff, config.visualItemIceOff, config.visualItemMoonOff,
            config.visualItemPerspoliceOff, config.visualItemSteghlalOff, config.visualItemShikamOff,
            config.visualItemHahahaOff, config.visualItemStarOff, config.visualItemNoteOff,
            config.visualItemBenzOff, config.visualItemBMWOff, config.visualItemSaiarakOff,
            config.visualItemAnardooniOff, config.visualItemGoldenSunOff
        };

        storeItems = new StoreItem[vitualItems.Length];
        for (int i = 0; i < vitualItems.Length; i++)
        {
            storeItems[i] = Instantiate(itemPrefab, itemsParent, false);
            storeItems[i].gameObject.name = "vitualItem" + (i + 1);
            storeItems[i].storePanel = this;
            storeItems[i].vitualItemIcon.texture = Resources.Load<Texture2D>(vitualItems[i].icon);
            // updateItem takes the 1-based id, hence i + 1.
            updateItem(i + 1);
        }
        // getActiveItemId keeps the id in 1..15, so this index is always valid for the 15 items.
        storeItems[getActiveItemId() - 1].setActive();
    }

    private static VitualItem newItem(int id, string title, int price)
    {
        var item = new VitualItem();
        item.title = title;
        // Icons are loaded from Resources by id; for example, id 7 gives images/shining_circle_7.
        item.icon = "images/shining_circle_" + id;
        item.price = price;
        return item;
    }

    private void updateItem(int id)
    {
        var storeItem = storeItems[id - 1];
        // The bought state, discount and price are passed here. After a purchase, updateItem is
        // called again so the store item shows the new bought state.
        storeItem.setData(id, vitualItems[id - 1].title, string.Empty, true, true, isBuyed(id),
            offs[id - 1], vitualItems[id - 1].price);
        storeItem.showPrimary();
    }

    public static int getActiveItemId()
    {
        int id = CryptoPrefs.GetInt(PREF_ACTIVE_ITEM, 1);
        // A stored id outside 1..15 falls back to 1; for example, both 0 and 16 give the plain
        // circle.
        return id >= 1 && id <= 15 ? id : 1;
    }

    private static bool isBuyed(int id)
    {
        // Id 1 counts as bought without a stored flag. Any other id needs PREF_BUYED_ITEM followed
        // by the id, stored as 1.
        return id == 1 || CryptoPrefs.GetInt(PREF_BUYED_ITEM + id, 0) == 1;
    }

    private void activate(int id)
    {
        // The choice is saved first. Then exactly one store item is marked active and every other
        // one inactive.
        CryptoPrefs.SetInt(PREF_ACTIVE_ITEM, id);
        for (int i = 0; i < storeItems.Length; i++)
        {
            if (i == id - 1)
                storeItems[i].setActive();
            else
                storeItems[i].setDisActive();
        }
    }

    public override void itemSelected(int id)
    {
        // The price is read back from the store item that setData filled, not from vitualItems.
        int price = storeItems[id - 1].getPrice();
        // A skin that is bought or priced 0 is only activated, and no coins change.
        if (isBuyed(id) || price == 0)
        {
            activate(id);
            return;
        }

        // res is the balance after paying. For example, 30 coins and a price of 50 give -20, and
        // showNotEnoughCoins then gets 20, the shortfall.
        int res = HeartUtils.getCoinCount() - price;
        if (res >= 0)
        {
            // The coins are taken and the purchase stored before any analytics call, so a later
            // failure cannot undo the purchase.
            HeartUtils.decreaseCoin(price);
            CryptoPrefs.SetInt(PREF_BUYED_ITEM + id, 1);
            updateItem(id);
            activate(id);

            // Analytics errors are caught and written to the console, so the purchase and
            // activation above stand whether logging works or not.
            try
            {
                Parameter[] itemParameters = {
                    new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, HeartUtils.Coin),
                    new Parameter(FirebaseAnalytics.ParameterValue, price),
                    new Parameter(FirebaseAnalytics.ParameterItemName, "VitualItem" + id)
                };

                FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, itemParameters);
                FirebaseHelper.getInstance().LogEvent("currency_coin", "spend", price);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        else
        {
            heartDialogScript.showNotEnoughCoins(-res);
        }
    }

    public override void infoSelected(int id)
    {
    }
}
