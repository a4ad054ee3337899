/*
 * Sells heart packs for coins and grants one heart for a Tapsell rewarded video, with a cooldown
 * between videos. updateData fills the five cards from ConfigData and caches each pack's
 * discounted price. It runs again when a cooldown ends, so the cached prices are refreshed then as
 * well. itemSelected sends the ad card to the video flow; for the other cards it checks the coin
 * balance, deducts the price, adds the pack's hearts and logs the spend. checkAdTimer and Update
 * share adLimitRemainingTimeLeft and canLoadAd to block videos and show a countdown on the ad
 * card.
 */
using System;
using UnityEngine;

using TapsellSDK;
using Firebase.Analytics;

public class StoreHeartPanel : StorePanelInterface
{
    private const int AD_ID = 0;
    private const int ITEM_1_ID = 1;
    private const int ITEM_2_ID = 2;
    private const int ITEM_3_ID = 3;
    private const int ITEM_4_ID = 4;

    /// <summary>
    /// Discounted prices read back from the cards in updateData; they are 0 until Start has run.
    /// </summary>
    private int ITEM_1_PRICE;
    private int ITEM_2_PRICE;
    private int ITEM_3_PRICE;
    private int ITEM_4_PRICE;

    /// <summary>
    /// Hearts granted per card; AD_COUNT is the video reward.
    /// </summary>
    private const int AD_COUNT = 1;
    private const int ITEM_1_COUNT = 10;
    private const int ITEM_2_COUNT = 35;
    private const int ITEM_3_COUNT = 60;
    private const int ITEM_4_COUNT = 175;

    public HeartDialogScript heartDialogScript;

    public StoreItem adHeartItem;
    public StoreItem item1;
    public StoreItem item2;
    public StoreItem item3;
    public StoreItem item4;

    /// <summary>
    /// Seconds left until another video is allowed; a negative value means no countdown is running.
    /// </summary>
    private float adLimitRemainingTimeLeft = -1;
    private bool canLoadAd = true;

    // Use this for initialization
    void Start()
    {
        updateData();
    }

    /// <summary>
    /// Re-reads the cooldown each time the panel is shown.
    /// </summary>
    void OnEnable()
    {
        checkAdTimer();
    }

    void Update()
    {
        // Counts down on the ad card. Example: 4000 seconds shows "01:06:40", and 90 seconds shows
        // "01:30".
        if (adLimitRemainingTimeLeft >= 0)
        {
            adLimitRemainingTimeLeft -= Time.deltaTime;
            TimeSpan time = TimeSpan.FromSeconds(adLimitRemainingTimeLeft);
            string str;
            if (adLimitRemainingTimeLeft > 3600)
                str = string.Format("{0:D2}:{1:D2}:{2:D2}"
                                           , time.Hours
                                           , time.Minutes
                                           , time.Seconds);
            else
                str = string.Format("{0:D2}:{1:D2}"
                                   , time.Minutes
                                   , time.Seconds);

            adHeartItem.setPriceString(str);
        }
        else if (!canLoadAd)
        {
            canLoadAd = true;
            updateData();
        }
    }

    /// <summary>
    /// Re-reads the cooldown when the app comes back from the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            checkAdTimer();
        }
    }

    private void updateData()
    {
        // isCoin true makes the paid packs show coin prices, and the ad card's zero price makes
        // StoreItem label it free.
        adHeartItem.setData(AD_ID, "۱ قلب با مشاهده ویدیو", string.Empty, true, 0, 0);
        item1.setData(ITEM_1_ID, "بسته " + ITEM_1_COUNT + " تایی", string.Empty, true,
            ConfigData.getLastConfig().heart10Off, ConfigData.getLastConfig().heart10Price);
        item2.setData(ITEM_2_ID, "بسته " + ITEM_2_COUNT + " تایی", string.Empty, true,
            ConfigData.getLastConfig().heart35Off, ConfigData.getLastConfig().heart35Price);
        item3.setData(ITEM_3_ID, "بسته " + ITEM_3_COUNT + " تایی", string.Empty, true,
            ConfigData.getLastConfig().heart60Off, ConfigData.getLastConfig().heart60Price);
        item4.setData(ITEM_4_ID, "بسته " + ITEM_4_COUNT + " تایی", string.Empty, true,
            ConfigData.getLastConfig().heart175Off, ConfigData.getLastConfig().heart175Price);

        // Must come after setData, because getPrice uses the discount and base price that setData
        // stored.
        ITEM_1_PRICE = item1.getPrice();
        ITEM_2_PRICE = item2.getPrice();
        ITEM_3_PRICE = item3.getPrice();
        ITEM_4_PRICE = item4.getPrice();
    }

    void onFreeHeartClicked()
    {
        if (!canLoadAd)
        {
            return;
        }

        // Registered before the request. Only a view that is both rewarded and completed grants
        // the heart, counts the view in AdLoader under the heart type and restarts the cooldown.
        Tapsell.setRewardListener(result =>
        {
            if (result.rewarded)
            {
                if (result.completed)
                {
                    HeartUtils.increaseHeart(AD_COUNT);
                    heartDialogScript.showMessage(AD_COUNT + " قلب اضافه شد");
                    AdLoader.Instance.increaseAdCount(AdLoader.TYPE_HEART);
                    checkAdTimer();
                }
                else
                {
                    heartDialogScript.showMessage("لطفا ویدیو را تا انتها مشاهده کنید");
                }
            }
        });

        // Shows the card's spinner until a request callback calls showPrimary.
        adHeartItem.showLoading();

        Tapsell.requestAd("YOUR_HEART_ZONE_ID", false,
            (TapsellAd result) =>
            {
                adHeartItem.showPrimary();

                // Skips showing the ad if the panel was hidden while it loaded.
                if(gameObject.activeSelf)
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
                adHeartItem.showPrimary();
                heartDialogScript.showMessage("در حال حاضر ویدویی موجود نیست :(");
            },
            (TapsellError error) =>
            {
                adHeartItem.showPrimary();
                heartDialogScript.showMessage("در حال حاضر ویدویی موجود نیست :(");
            },
            (string zoneId) =>
            {
                adHeartItem.showPrimary();
                heartDialogScript.showMessage("عدم دسترسی به اینترنت");
            },
            (TapsellAd result) =>
            {
                adHeartItem.showPrimary();
                heartDialogScript.showMessage("در حال حاضر ویدویی موجود نیست :(");
            });
    }

    /// <summary>
    /// Only a positive remaining time blocks videos; canLoadAd is set back to true only in Update.
    /// </summary>
    private void checkAdTimer()
    {
        adLimitRemainingTimeLeft = AdLoader.Instance.canLoadAd(AdLoader.TYPE_HEART);
        if(adLimitRemainingTimeLeft > 0)
        {
            canLoadAd = false;
        }
    }

    public override void itemSelected(int selected)
    {
        if(selected == AD_ID)
        {
            onFreeHeartClicked();
            return;
        }

        // An unknown id keeps both price and count at 0, so the purchase path runs with no charge
        // and grants no hearts.
        int price = 0;
        int count = 0;
        switch (selected)
        {
            case ITEM_1_ID:
                price = ITEM_1_PRICE;
                count = ITEM_1_COUNT;
                break;
            case ITEM_2_ID:
                price = ITEM_2_PRICE;
                count = ITEM_2_COUNT;
                break;
            case ITEM_3_ID:
                price = ITEM_3_PRICE;
                count = ITEM_3_COUNT;
                break;
            case ITEM_4_ID:
                price = ITEM_4_PRICE;
                count = ITEM_4_COUNT;
                break;
        }

        // Example: 50 coins against a 120 price give res -70, so the dialog reports 70 missing;
        // with exactly 120 coins res is 0 and the purchase succeeds.
        int res = HeartUtils.getCoinCount() - price;
        if (res >= 0)
        {
            // Coins are deducted and hearts added before logging, so an analytics error cannot
            // undo them.
            HeartUtils.decreaseCoin(price);
            HeartUtils.increaseHeart(count);

            heartDialogScript.showMessage(count + " قلب اضافه شد");

            try
            {
                Parameter[] HeartParameters = {
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, HeartUtils.Coin),
                        new Parameter(FirebaseAnalytics.ParameterValue, price),
                        new Parameter(FirebaseAnalytics.ParameterItemName, HeartUtils.Heart + count)
                };

                FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, HeartParameters);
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

    /// <summary>
    /// Heart cards get an empty count string, so their info button stays hidden and nothing is
    /// shown here.
    /// </summary>
    public override void infoSelected(int id)
    {
    }
}
