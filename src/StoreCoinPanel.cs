/*
 * Sells coin packs through an in-app store and grants a small coin reward for watching a Tapsell
 * rewarded video, with a cooldown between videos. updateData fills the five cards from ConfigData.
 * itemSelected either starts the video flow for the ad card or asks myketInAppStore to buy the
 * pack's product id, choosing the discounted id when the card has a discount.
 * coinsPurchesFinishSucsesfully turns a product id into a coin amount, credits it, and consumes
 * and logs paid products. checkAdTimer reads the remaining cooldown from AdLoader, and Update
 * counts it down on the ad card and restores the card when it runs out.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using TapsellSDK;

public class StoreCoinPanel : StorePanelInterface
{
    /// <summary>
    /// Product ids. Each pack has a regular id and a discounted id, and both map to the same coin
    /// amount in coinsPurchesFinishSucsesfully. COINS_20 is used only for the video reward and is
    /// never sent to the store.
    /// </summary>
    public static readonly string COINS_20 = "COINS_20";
    public static readonly string COINS_1200 = "coins1200";
    public static readonly string COINS_2200 = "coins2200";
    public static readonly string COINS_5000 = "coins5000";
    public static readonly string COINS_11400 = "coins11400";

    public static readonly string COINS_1200_OFF = "coins1200_off";
    public static readonly string COINS_2200_OFF = "coins2200_off";
    public static readonly string COINS_5000_OFF = "coins5000_off";
    public static readonly string COINS_11400_OFF = "coins11400_off";

    private const int AD_ID = 0;
    private const int ITEM_1_ID = 1;
    private const int ITEM_2_ID = 2;
    private const int ITEM_3_ID = 3;
    private const int ITEM_4_ID = 4;

    /// <summary>
    /// Coins granted per card; AD_COUNT is the video reward.
    /// </summary>
    private const int AD_COUNT = 20;
    private const int ITEM_1_COUNT = 1200;
    private const int ITEM_2_COUNT = 2200;
    private const int ITEM_3_COUNT = 5000;
    private const int ITEM_4_COUNT = 11400;

    public HeartDialogScript heartDialogScript;
    public InAppStore myketInAppStore;

    public StoreItem adCoinItem;
    public StoreItem item1;
    public StoreItem item2;
    public StoreItem item3;
    public StoreItem item4;

    /// <summary>
    /// Seconds left until another video is allowed; a negative value means no countdown is running.
    /// </summary>
    private float adLimitRemainingTimeLeft = -1;
    /// <summary>
    /// False while a cooldown runs, and onFreeCoinClicked ignores clicks then. Update sets it back
    /// to true and rebuilds the cards once the countdown passes zero.
    /// </summary>
    private bool canLoadAd = true;

    // Use this for initialization
    void Start()
    {
        updateData();
    }

    void Update()
    {
        // Example: 3725 seconds left is above 3600, so the label shows "01:02:05"; 125 seconds
        // shows "02:05".
        if (adLimitRemainingTimeLeft >= 0)
        {
            adLimitRemainingTimeLeft -= Time.deltaTime;

            TimeSpan time = TimeSpan.FromSeconds(adLimitRemainingTimeLeft);
            string str;
            if(adLimitRemainingTimeLeft > 3600)
                str = string.Format("{0:D2}:{1:D2}:{2:D2}"
                                           , time.Hours
                                           , time.Minutes
                                           , time.Seconds);
            else
                str = string.Format("{0:D2}:{1:D2}"
                                   , time.Minutes
                                   , time.Seconds);

            // Replaces the ad card's button label with the countdown; updateData later restores
            // the normal label.
            adCoinItem.setPriceString(str);
                
        }
        else if (!canLoadAd)
        {
            canLoadAd = true;
            updateData();
        }
    }

    /// <summary>
    /// Re-reads the cooldown from AdLoader when the app returns from the background, so the
    /// countdown matches it again.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            checkAdTimer();
        }
    }

    /// <summary>
    /// Also re-reads the cooldown whenever the panel is shown again.
    /// </summary>
    void OnEnable()
    {
        checkAdTimer();
    }

    private void updateData()
    {
        // The ad card has price 0, so StoreItem labels it free. isCoin is false on every card
        // here, so paid packs show their price in the non-coin unit.
        adCoinItem.setData(AD_ID, "۲۰ سکه با مشاهده ویدیو", string.Empty, false, 0, 0);
        item1.setData(ITEM_1_ID, "بسته " + ITEM_1_COUNT + " تایی", string.Empty, false,
            ConfigData.getLastConfig().coin1200Off, ConfigData.getLastConfig().coin1200Price);
        item2.setData(ITEM_2_ID, "بسته " + ITEM_2_COUNT + " تایی", string.Empty, false,
            ConfigData.getLastConfig().coin2200Off, ConfigData.getLastConfig().coin2200Price);
        item3.setData(ITEM_3_ID, "بسته " + ITEM_3_COUNT + " تایی", string.Empty, false,
            ConfigData.getLastConfig().coin5000Off, ConfigData.getLastConfig().coin5000Price);
        item4.setData(ITEM_4_ID, "بسته " + ITEM_4_COUNT + " تایی", string.Empty, false,
            ConfigData.getLastConfig().coin11400Off, ConfigData.getLastConfig().coin11400Price);
    }

    public void onFreeCoinClicked()
    {
        if (!canLoadAd)
        {
            return;
        }

        // The listener is registered before the request. Only a view that is both rewarded and
        // completed credits coins, counts the view in AdLoader and restarts the cooldown through
        // checkAdTimer; a rewarded but unfinished view only shows a message.
        Tapsell.setRewardListener(result =>
        {
            if (result.rewarded)
            {
                if (result.completed)
                {
                    coinsPurchesFinishSucsesfully(COINS_20);
                    AdLoader.Instance.increaseAdCount(AdLoader.TYPE_COIN);
                    checkAdTimer();
                }
                else
                {
                    heartDialogScript.showMessage("لطفا ویدیو را تا انتها مشاهده کنید");
                }
            }
        });

        // The card shows a spinner until one of the request callbacks below calls showPrimary.
        adCoinItem.showLoading();

        Tapsell.requestAd("YOUR_COIN_ZONE_ID", false,
            (TapsellAd result) =>
            {
                adCoinItem.showPrimary();

                // The ad is shown only if the panel is still active when it arrives, so leaving
                // the store while it loads drops it.
                if (gameObject.activeSelf)
                {
                    TapsellShowOptions showOptions = new TapsellShowOptions();
                    showOptions.backDisabled = true;
                    showOptions.immersiveMode = false;
                    showOptions.rotationMode = TapsellShowOptions.ROTATION_UNLOCKED;
                    showOptions.showDialog = false;

                    Tapsell.showAd(result, showOptions);
                }
            },
            (string zoneId) =>
            {
                // The remaining callbacks each restore the card and show a message instead of an
                // ad.
                adCoinItem.showPrimary();
                heartDialogScript.showMessage("در حال حاضر ویدویی موجود نیست :(");
            },
            (TapsellError error) =>
            {
                adCoinItem.showPrimary();
                heartDialogScript.showMessage("در حال حاضر ویدویی موجود نیست :(");
            },
            (string zoneId) =>
            {
                adCoinItem.showPrimary();
                heartDialogScript.showMessage("عدم دسترسی به اینترنت");
            },
            (TapsellAd result) =>
            {
                adCoinItem.showPrimary();
                heartDialogScript.showMessage("در حال حاضر ویدویی موجود نیست :(");
            });
    }

    /// <summary>
    /// An id that matches no pack leaves count at 0, so zero coins are credited and the message
    /// still appears.
    /// </summary>
    public void coinsPurchesFinishSucsesfully(string ProductId)
    {
        int count = 0;
        if (ProductId == COINS_20)
        {
            count = AD_COUNT;
        }
        else if (ProductId == COINS_1200 || ProductId == COINS_1200_OFF)
        {
            count = ITEM_1_COUNT;
        }
        else if (ProductId == COINS_2200 || ProductId == COINS_2200_OFF)
        {
            count = ITEM_2_COUNT;
        }
        else if (ProductId == COINS_5000 || ProductId == COINS_5000_OFF)
        {
            count = ITEM_3_COUNT;
        }
        else if (ProductId == COINS_11400 || ProductId == COINS_11400_OFF)
        {
            count = ITEM_4_COUNT;
        }
        HeartUtils.increaseCoin(count, false);
        heartDialogScript.showMessage(count + " سکه اضافه شد");

        // Only store purchases are consumed and logged; the video reward skips both.
        if (ProductId != COINS_20)
        {
            myketInAppStore.consume(ProductId);

            try
            {
                // Example: the 1200 pack logs the type "CAFE1200".
                FirebaseHelper.getInstance().LogEvent("purchase_inapp", "type", "CAFE" + count);
                FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventEcommercePurchase, FirebaseAnalytics.ParameterItemName, count.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// Stores whatever AdLoader returns as the remaining seconds. Only a positive value blocks new
    /// videos, so a result of 0 or less leaves canLoadAd unchanged.
    /// </summary>
    public void checkAdTimer()
    {
        adLimitRemainingTimeLeft = AdLoader.Instance.canLoadAd(AdLoader.TYPE_COIN);
        if (adLimitRemainingTimeLeft > 0)
        {
            canLoadAd = false;
        }
    }

    /// <summary>
    /// The ad card never goes to the store. The other cards pick the discounted product id when
    /// hasOff is true; for example, item1 with any discount buys "coins1200_off".
    /// </summary>
    public override void itemSelected(int selected)
    {
        if (selected == AD_ID)
        {
            onFreeCoinClicked();
            return;
        }

        string prodId = string.Empty;
        switch (selected)
        {
            case ITEM_1_ID:
                prodId = item1.hasOff() ? COINS_1200_OFF : COINS_1200;
                break;
            case ITEM_2_ID:
                prodId = item2.hasOff() ? COINS_2200_OFF : COINS_2200;
                break;
            case ITEM_3_ID:
                prodId = item3.hasOff() ? COINS_5000_OFF : COINS_5000;
                break;
            case ITEM_4_ID:
                prodId = item4.hasOff() ? COINS_11400_OFF : COINS_11400;
                break;
        }
        myketInAppStore.purchaseProduct(prodId);
    }

    /// <summary>
    /// Coin cards get an empty count string, so their info button stays hidden and there is nothing
    /// to show here.
    /// </summary>
    public override void infoSelected(int id)
    {
    }
}
