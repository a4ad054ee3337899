/*
 * Sells three booster kinds for in-game coins and shows the player's current count of each. Start
 * fills the three StoreItem cards from the latest ConfigData and then caches each card's
 * discounted price, so itemSelected only sees correct prices after Start has run. When a card's
 * buy button reaches itemSelected, the cached price is checked against the coin balance. A
 * purchase goes through purchesBooster, which charges coins, grants a fixed bundle, updates the
 * count label and logs analytics; a shortfall opens the not-enough-coins dialog. infoSelected
 * opens a description dialog for the chosen booster.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using Firebase.Analytics;

public class StoreBoosterPanel : StorePanelInterface
{
    /// <summary>
    /// Card ids passed to StoreItem.setData. StoreItem sends them back through itemSelected and
    /// infoSelected, so the switch cases here must use the same values.
    /// </summary>
    private const int FAST_ID = 1;
    private const int SHIELD_ID = 2;
    private const int ERROR_ID = 3;

    /// <summary>
    /// Set in Start from StoreItem.getPrice, so they hold the price after the configured discount;
    /// they stay 0 until Start runs.
    /// </summary>
    private int FAST_PRICE;
    private int SHIELD_PRICE;
    private int ERROR_PRICE;

    /// <summary>
    /// How many boosters one purchase grants; the card also shows each value as a "+n" badge.
    /// </summary>
    private const int BUYED_ITEM_COUNT_FAST = 4;
    private const int BUYED_ITEM_COUNT_SHIELD = 5;
    private const int BUYED_ITEM_COUNT_ERROR = 3;

    public Text errorBoosterCount;
    public StoreItem errorItem;
    public Text fastBoosterCount;
    public StoreItem fastItem;
    public HeartDialogScript heartDialogScript;
    public StoreItem shieldItem;
    public Text shieledBoosterCount;
    public CustomDialogScript customDialogScript;

    // Use this for initialization
    void Start()
    {
        // Shows the stored counts before any purchase touches the labels.
        updateBoosterCount();

        // The non-empty "+n" count string makes the card show its count badge and info button, and
        // isCoin true makes the price read in coins.
        fastItem.setData(FAST_ID, "موشک", "+" + BUYED_ITEM_COUNT_FAST, true,
            ConfigData.getLastConfig().fastBoosterOff, ConfigData.getLastConfig().fastBoosterPrice);
        shieldItem.setData(SHIELD_ID, "سپر ۵ ثانیه ای", "+" + BUYED_ITEM_COUNT_SHIELD, true,
            ConfigData.getLastConfig().shieldBoosterOff, ConfigData.getLastConfig().shieldBoosterPrice);
        errorItem.setData(ERROR_ID, "افزایش خطا", "+" + BUYED_ITEM_COUNT_ERROR, true, 
            ConfigData.getLastConfig().errorBoosterOff, ConfigData.getLastConfig().errorBoosterPrice);

        // Must follow setData, because getPrice reads the discount and base price that setData
        // stored; for example, a base of 200 at 25 off caches 150.
        FAST_PRICE = fastItem.getPrice();
        SHIELD_PRICE = shieldItem.getPrice();
        ERROR_PRICE = errorItem.getPrice();
    }

    /// <summary>
    /// Does not check the balance itself; itemSelected calls it only when the coins cover the
    /// price. Coins are taken before the switch, so an id outside the three cases still charges the
    /// price without granting anything.
    /// </summary>
    public void purchesBooster(int selectedId, int price)
    {
        HeartUtils.decreaseCoin(price);
        switch (selectedId)
        {
            case FAST_ID:
                HeartUtils.increaseFastBooster(BUYED_ITEM_COUNT_FAST);
                // Hands the bought amount and the count label to StringUtils.countTo, run as a
                // coroutine on this MonoBehaviour.
                StartCoroutine(StringUtils.countTo(BUYED_ITEM_COUNT_FAST, 1, fastBoosterCount));

                // Analytics errors are caught and printed, so they cannot interrupt a purchase
                // whose coins and boosters are already applied.
                try
                {
                    Parameter[] BoosterParameters = {
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, HeartUtils.Coin),
                        new Parameter(FirebaseAnalytics.ParameterValue, price),
                        new Parameter(FirebaseAnalytics.ParameterItemName, HeartUtils.FastBooster)
                    };

                    FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, BoosterParameters);
                    // A second, simpler event records the same spend under a custom name.
                    FirebaseHelper.getInstance().LogEvent("currency_coin", "spend", price);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                break;
            case SHIELD_ID:
                HeartUtils.increaseShieldBooster(BUYED_ITEM_COUNT_SHIELD);
                StartCoroutine(StringUtils.countTo(BUYED_ITEM_COUNT_SHIELD, 1, shieledBoosterCount));

                try
                {
                    Parameter[] BoosterParameters = {
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, HeartUtils.Coin),
                        new Parameter(FirebaseAnalytics.ParameterValue, price),
                        new Parameter(FirebaseAnalytics.ParameterItemName, HeartUtils.ShieldBooster)
                    };

                    FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, BoosterParameters);
                    FirebaseHelper.getInstance().LogEvent("currency_coin", "spend", price);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                break;
            case ERROR_ID:
                HeartUtils.increaseErrorBooster(BUYED_ITEM_COUNT_ERROR );
                StartCoroutine(StringUtils.countTo(BUYED_ITEM_COUNT_ERROR, 1, errorBoosterCount));

                try
                {
                    Parameter[] BoosterParameters = {
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, HeartUtils.Coin),
                        new Parameter(FirebaseAnalytics.ParameterValue, price),
                        new Parameter(FirebaseAnalytics.ParameterItemName, HeartUtils.ErrorBooster)
                    };

                    FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, BoosterParameters);
                    FirebaseHelper.getInstance().LogEvent("currency_coin", "spend", price);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                break;
        }
    }

    private void updateBoosterCount()
    {
        fastBoosterCount.text = HeartUtils.getFastBoosterCount().ToString();
        shieledBoosterCount.text = HeartUtils.getShieldBoosterCount().ToString();
        errorBoosterCount.text = HeartUtils.getErrorBoosterCount().ToString();
    }

    /// <summary>
    /// An id outside the three cases leaves price at 0, so the balance check passes and
    /// purchesBooster runs with no charge and no matching case. Example: 300 coins against a 450
    /// price give res -150, and the dialog is told that 150 are missing.
    /// </summary>
    public override void itemSelected(int selected)
    {
        int price = 0;
        switch (selected)
        {
            case FAST_ID:
                price = FAST_PRICE;
                break;
            case SHIELD_ID:
                price = SHIELD_PRICE;
                break;
            case ERROR_ID:
                price = ERROR_PRICE;
                break;
        }
        int res = HeartUtils.getCoinCount() - price;
        if (res >= 0)
        {
            purchesBooster(selected, price);
        }
        else
        {
            heartDialogScript.showNotEnoughCoins(-res);
        }
    }

    public override void infoSelected(int selected)
    {
        switch (selected)
        {
            case FAST_ID:
                customDialogScript.show("موشک", "مرحله اول هر آهنگ رو سریع طی میکنه و بازی از مرحله ۲ شروع میشه.\n مثل موشک سه ستاره رو بگیر." 
                    ,string.Empty
                    , Resources.Load<Sprite>("images/booster_fast_item"), null);
                break;
            case SHIELD_ID:
                customDialogScript.show("سپر ۵ ثانیه ای", "۵ ثانیه جلوی خطا رفتن توپ ها رو میگیره و لازم نیست توپ ها رو بزنی.\n" +
                                "به درد جاهای سخت آهنگ میخوره."
                    , string.Empty
                    , Resources.Load<Sprite>("images/booster_shield_item"), null);
                break;
            case ERROR_ID:
                // The number in this text comes from ConfigData.errorBoosterCount, which is
                // separate from the 3 boosters that one purchase grants.
                customDialogScript.show("افزایش خطا", "تعداد مجاز خطاها رو " + ConfigData.getLastConfig().errorBoosterCount + " تا افزایش میده." +
                    "\nبا خیال راحت تر بازی کن."
                    , string.Empty
                    , Resources.Load<Sprite>("images/booster_error_item"), null);
                break;
        }
    }
}
