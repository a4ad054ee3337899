/*
 * Loads and caches Tapsell ads for the game and enforces per-type hourly and daily caps on how
 * many ads may be played. A single instance persists across scenes and initializes the SDK once.
 * Callers start a load method, which stores each successful result in a field, and later read it
 * back through a matching getter that returns null until a usable ad is stored. The caps live in
 * CryptoPrefs under keys suffixed with the ad type. canLoadAd rolls the hour and day windows
 * forward and reports any wait, and increaseAdCount records a play and logs an analytics event
 * when a wait has begun.
 */
using System;
using TapsellSDK;
using UnityEngine;

public class AdLoader : MonoBehaviour
{
    /// <summary>
    /// Set by the first AdLoader to wake; any later copy destroys its own game object, so this
    /// always points at the surviving instance.
    /// </summary>
    public static AdLoader Instance { get; private set; }

    /// <summary>
    /// Key prefixes for the capping state; each is joined with an ad type number, so TYPE_COIN (1)
    /// reads "PREF_NUM_OF_AD_PLAYED_IN_HOUR" + 1 = "PREF_NUM_OF_AD_PLAYED_IN_HOUR1", and each type
    /// keeps its own counters and window starts.
    /// </summary>
    private static string PREF_FIRST_TIME_AD_LOADED_IN_HOUR = "PREF_FIRST_TIME_AD_LOADED_IN_HOUR" ;
    private static string PREF_FIRST_TIME_AD_LOADED_IN_DAY = "PREF_FIRST_TIME_AD_LOADED_IN_DAY" ;
    private static string PREF_NUM_OF_AD_PLAYED_IN_HOUR = "PREF_NUM_OF_AD_PLAYED_IN_HOUR" ;
    private static string PREF_NUM_OF_AD_PLAYED_IN_DAY = "PREF_NUM_OF_AD_PLAYED_IN_DAY" ;

    /// <summary>
    /// Filled only by loadBannerAd's success callback and read through getBannerAd.
    /// </summary>
    private TapsellAd bannerAd;
    
    /// <summary>
    /// Guard that is true while a main page icon request is in flight, so repeated calls to
    /// loadMainPageNativeIcon do not start overlapping requests.
    /// </summary>
    private bool isLoadingMainPageNativeIconAd;
    private TapsellNativeBannerAd mainPageNativeIconAd;
    /// <summary>
    /// Static listeners for the main page icon request; they may be null and are checked before
    /// each invoke.
    /// </summary>
    public static Action<TapsellNativeBannerAd> mainPageNativeIconAd_onLoadComplete;
    public static Action mainPageNativeIconAd_onFail;
    public static Action mainPageNativeIconAd_onNoNet;
    
    

    void Awake()
    {
        // A second AdLoader, such as one in a scene that is loaded again, destroys itself so that
        // the SDK is initialized and the object is kept across scene loads only once.
        if (AdLoader.Instance != null && AdLoader.Instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            AdLoader.Instance = this;
            Tapsell.initialize ("YOUR_TAPSELL_APP_KEY");
            DontDestroyOnLoad(this.gameObject);
        }
    }
    
    
    
  
    /// <summary>
    /// Five slots for list ads, filled in order by loadNativeAdsInList and read by getNativeAd
    /// through getNativeAd5.
    /// </summary>
    TapsellNativeBannerAd nativeAd;
    TapsellNativeBannerAd nativeAd2;
    TapsellNativeBannerAd nativeAd3;
    TapsellNativeBannerAd nativeAd4;
    TapsellNativeBannerAd nativeAd5;
    public void loadNativeAdsInList ()
    {
        // Nothing is requested once ads have been removed, so the slots keep whatever they already
        // held.
        if (DBUtils.didRemoveAds ())
        {
            return;
        }
        // The five requests on the same zone run one after another: each success callback stores
        // its ad and only then starts the next request. A no-ad, error or no-network result at any
        // step only logs and ends the chain, so later slots keep their earlier value or stay null.
        Tapsell.requestNativeBannerAd (this, "YOUR_LIST_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result) {
            nativeAd = result;
            Tapsell.requestNativeBannerAd (this, "YOUR_LIST_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result2) {
                nativeAd2 = result2;
                Tapsell.requestNativeBannerAd (this, "YOUR_LIST_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result3) {
                    nativeAd3 = result3;
                    Tapsell.requestNativeBannerAd (this, "YOUR_LIST_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result4) {
                        nativeAd4 = result4;
                        Tapsell.requestNativeBannerAd (this, "YOUR_LIST_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result5) {
                            nativeAd5 = result5;
                        }, delegate (string zoneId) {
                            Debug.Log ("No Ad Available");
                        },
                            delegate (TapsellError error) {
                            Debug.Log (error.error);
                        },
                            delegate (string zoneId) {
                            Debug.Log ("No Network");
                        });
                    }, delegate (string zoneId) {
                        Debug.Log ("No Ad Available");
                    },
                        delegate (TapsellError error) {
                        Debug.Log (error.error);
                    },
                        delegate (string zoneId) {
                        Debug.Log ("No Network");
                    });
                }, delegate (string zoneId) {
                    Debug.Log ("No Ad Available");
                },
                    delegate (TapsellError error) {
                    Debug.Log (error.error);
                },
                    delegate (string zoneId) {
                    Debug.Log ("No Network");
                });
            }, delegate (string zoneId) {
                Debug.Log ("No Ad Available");
            },
                delegate (TapsellError error) {
                Debug.Log (error.error);
            },
                delegate (string zoneId) {
                Debug.Log ("No Network");
            });
        }, delegate (string zoneId) {
            Debug.Log ("No Ad Available");
        },
        delegate (TapsellError error) {
            Debug.Log ("ad Error");
            Debug.Log (error.error);
        },
        delegate (string zoneId) {
            Debug.Log ("No Network");
        });
    }
    
    public TapsellNativeBannerAd getNativeAd ()
    {
        // A stored ad counts as usable only if it has a title; otherwise callers get null rather
        // than an incomplete ad.
        if (nativeAd != null && nativeAd.title != null)
            return nativeAd;
        else
            return null;
    }
    
    public TapsellNativeBannerAd getNativeAd2 ()
    {
        if (nativeAd2 != null && nativeAd2.title != null)
            return nativeAd2;
        else
            return null;
    }
    
    public TapsellNativeBannerAd getNativeAd3 ()
    {
        if (nativeAd3 != null && nativeAd3.title != null)
            return nativeAd3;
        else
            return null;
    }
    
    public TapsellNativeBannerAd getNativeAd4 ()
    {
        if (nativeAd4 != null && nativeAd4.title != null)
            return nativeAd4;
        else
            return null;
    }
    
    public TapsellNativeBannerAd getNativeAd5 ()
    {
        if (nativeAd5 != null && nativeAd5.title != null)
            return nativeAd5;
        else
            return null;
    }
    
    private TapsellNativeBannerAd nativeBannerAd;
    public void loadNativeBannerAdAfterLevel ()
    {
        if (DBUtils.didRemoveAds ())
        {
            return;
        }
        // On success the ad is kept for getNativeBannerAdAfterLevel. Every failure path (no ad,
        // error, no network) falls back to requesting a plain banner through loadBannerAd, and the
        // earlier nativeBannerAd is left in place.
        Tapsell.requestNativeBannerAd (this, "YOUR_AFTER_LEVEL_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result) {
            nativeBannerAd = result;
        }, delegate (string zoneId) {
            Debug.Log ("No Ad Available");
            Instance.loadBannerAd();
        },
            delegate (TapsellError error) {
            Debug.Log (error.error);
            Instance.loadBannerAd();
        },
            delegate (string zoneId) {
            Debug.Log ("No Network");
            Instance.loadBannerAd();
        });
    }
    
    public TapsellNativeBannerAd getNativeBannerAdAfterLevel ()
    {
        if (nativeBannerAd != null && nativeBannerAd.title != null)
            return nativeBannerAd;
        else
            return null;
    }
    
    
    

    public void loadBannerAd ()
    {
        if (DBUtils.didRemoveAds ())
        {
            return;
        }
        // Only the success callback does anything, storing the ad; the no-ad, error, no-network
        // and final callbacks are left empty, so a failed request leaves bannerAd as it was.
        Tapsell.requestAd("YOUR_BANNER_ZONE_ID", true, delegate (TapsellAd result) {
            bannerAd = result;
        }, delegate (string zoneId) {
        },
        delegate (TapsellError error) {
        },
        delegate (string zoneId) {
        },
        delegate (TapsellAd result) {
        });
    }

    public TapsellAd getBannerAd ()
    {
        // An ad is returned only if its zoneId is non-empty.
        if (bannerAd != null && bannerAd.zoneId.Length > 0)
            return bannerAd;
        else
            return null;
    }

    public void loadMainPageNativeIcon ()
    {
        if (isLoadingMainPageNativeIconAd)
        {
            return;
        }

        // The flag is set before the request and cleared in each of the four callbacks. Each
        // callback notifies its listener before clearing the flag, so a listener that calls
        // loadMainPageNativeIcon again from inside the callback returns at the guard.
        isLoadingMainPageNativeIconAd = true;
        // No-ad and SDK error both map to mainPageNativeIconAd_onFail; only a network failure goes
        // to mainPageNativeIconAd_onNoNet.
        Tapsell.requestNativeBannerAd (this, "YOUR_MAIN_PAGE_NATIVE_ZONE_ID", delegate (TapsellNativeBannerAd result) {
            
            mainPageNativeIconAd = result;
            if (mainPageNativeIconAd_onLoadComplete != null)
            {
                mainPageNativeIconAd_onLoadComplete (result);
            }
            isLoadingMainPageNativeIconAd = false;
        }, delegate (string zoneId) {
           
            if (mainPageNativeIconAd_onFail != null)
            {
                mainPageNativeIconAd_onFail ();
            }
            isLoadingMainPageNativeIconAd = false;
        },
            delegate (TapsellError error) {
          
            if (mainPageNativeIconAd_onFail != null)
            {
                mainPageNativeIconAd_onFail ();
            }
            isLoadingMainPageNativeIconAd = false;
        },
            delegate (string zoneId) {
            if (mainPageNativeIconAd_onNoNet != null)
            {
                mainPageNativeIconAd_onNoNet ();
            }
            isLoadingMainPageNativeIconAd = false;
        });
    }

    public TapsellNativeBannerAd getMainPageNativeIcon ()
    {
        // Unlike the other getters, this returns the stored ad with no title check, including null
        // before any success.
        return mainPageNativeIconAd;
    }

    /// <summary>
    /// Ad type ids for canLoadAd, increaseAdCount and the limit lookups. The number is appended to
    /// every pref key, so each type is capped on its own.
    /// </summary>
    public const int TYPE_COIN = 1;
    public const int TYPE_HEART = 2;
    public const int TYPE_MAIN_PAGE = 3;

    // return -1 esle time in seconds
    public float canLoadAd (int type)
    {
        // Window starts are stored as millisecond strings with "0" as default, so on the first
        // check the elapsed time is the whole current clock value and both windows start at once.
        long firstTimeInHour = Int64.Parse (CryptoPrefs.GetString (PREF_FIRST_TIME_AD_LOADED_IN_HOUR + type, "0"));
        long firstTimeInDay = Int64.Parse (CryptoPrefs.GetString (PREF_FIRST_TIME_AD_LOADED_IN_DAY + type, "0"));
        int numOfAdPlayedInHour = CryptoPrefs.GetInt (PREF_NUM_OF_AD_PLAYED_IN_HOUR + type, 0);
        int numOfAdPlayedInDay = CryptoPrefs.GetInt (PREF_NUM_OF_AD_PLAYED_IN_DAY + type, 0);

        // Windows are fixed rather than sliding: once 86,400,000 ms (24 h) or 3,600,000 ms (1 h)
        // have passed since the stored start, the count resets to 0 and the window restarts at the
        // current time.
        if (TimeUtils.CurrentTimeMillis () - firstTimeInDay >= 24 * 60 * 60 * 1000)
        {
            CryptoPrefs.SetInt (PREF_NUM_OF_AD_PLAYED_IN_DAY + type, 0);
            CryptoPrefs.SetString (PREF_FIRST_TIME_AD_LOADED_IN_DAY + type, (TimeUtils.CurrentTimeMillis ()).ToString ());
        }
        if (TimeUtils.CurrentTimeMillis () - firstTimeInHour >= 60 * 60 * 1000)
        {
            CryptoPrefs.SetInt (PREF_NUM_OF_AD_PLAYED_IN_HOUR + type, 0);
            CryptoPrefs.SetString (PREF_FIRST_TIME_AD_LOADED_IN_HOUR + type, (TimeUtils.CurrentTimeMillis ()).ToString ());
        }

        // Values are read again because the resets above may have just changed them.
        firstTimeInHour = Int64.Parse (CryptoPrefs.GetString (PREF_FIRST_TIME_AD_LOADED_IN_HOUR + type, "0"));
        firstTimeInDay = Int64.Parse (CryptoPrefs.GetString (PREF_FIRST_TIME_AD_LOADED_IN_DAY + type, "0"));
        numOfAdPlayedInHour = CryptoPrefs.GetInt (PREF_NUM_OF_AD_PLAYED_IN_HOUR + type, 0);
        numOfAdPlayedInDay = CryptoPrefs.GetInt (PREF_NUM_OF_AD_PLAYED_IN_DAY + type, 0);

        // The day cap is checked first, so when both caps are reached the longer day wait is
        // reported. An unknown type gets a limit of 0 from the lookups, so the check is always
        // true and the remaining day time is returned.
        if (numOfAdPlayedInDay >= getAdLimitIn24Hour (type))
        {
            return ((24 * 60 * 60 * 1000 - (TimeUtils.CurrentTimeMillis () - firstTimeInDay)) / 1000f);
        }

        if (numOfAdPlayedInHour >= getAdLimitIn1Hour (type))
        {
            // Remaining hour wait in seconds. Example: with 3 plays against an hourly limit of 3
            // and a window started 1,200,000 ms ago, (3,600,000 − 1,200,000) / 1000 = 2400
            // seconds.
            return ((60 * 60 * 1000 - (TimeUtils.CurrentTimeMillis () - firstTimeInHour)) / 1000f);
        }

        return -1;
    }

    public void increaseAdCount (int type)
    {
        int numOfAdPlayedInHour = CryptoPrefs.GetInt (PREF_NUM_OF_AD_PLAYED_IN_HOUR + type, 0);
        int numOfAdPlayedInDay = CryptoPrefs.GetInt (PREF_NUM_OF_AD_PLAYED_IN_DAY + type, 0);

        // Both counters go up before the try block, so an exception below cannot undo the recorded
        // play.
        CryptoPrefs.SetInt (PREF_NUM_OF_AD_PLAYED_IN_HOUR + type, numOfAdPlayedInHour + 1);
        CryptoPrefs.SetInt (PREF_NUM_OF_AD_PLAYED_IN_DAY + type, numOfAdPlayedInDay + 1);

        try
        {
            // The hour wait can never exceed 3600 seconds, so a wait above that can only come from
            // the day cap and is logged as a day timer. Any wait from 0 up to 3600 seconds,
            // including a short remaining day wait, is logged as an hour timer.
            if (canLoadAd (type) > 60 * 60f)
            {
                switch (type)
                {
                    case TYPE_COIN:
                        FirebaseHelper.getInstance ().LogEvent ("coin_ad_day_timer_begin");
                        break;
                    case TYPE_HEART:
                        FirebaseHelper.getInstance ().LogEvent ("heart_ad_day_timer_begin");
                        break;
                    case TYPE_MAIN_PAGE:
                        FirebaseHelper.getInstance ().LogEvent ("mainpage_ad_day_timer_begin");
                        break;
                }
            }
            else if (canLoadAd (type) >= 0)
            {
                switch (type)
                {
                    case TYPE_COIN:
                        FirebaseHelper.getInstance ().LogEvent ("coin_ad_hour_timer_begin");
                        break;
                    case TYPE_HEART:
                        FirebaseHelper.getInstance ().LogEvent ("heart_ad_hour_timer_begin");
                        break;
                    case TYPE_MAIN_PAGE:
                        FirebaseHelper.getInstance ().LogEvent ("mainpage_ad_hour_timer_begin");
                        break;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Per-type daily caps come from the latest config; any other type returns 0, which canLoadAd
    /// treats as always capped.
    /// </summary>
    private int getAdLimitIn24Hour (int type)
    {
        switch (type)
        {
            case TYPE_COIN:
                return ConfigData.getLastConfig ().adLimitIn24HourCoin;
            case TYPE_HEART:
                return ConfigData.getLastConfig ().adLimitIn24HourHeart;
            case TYPE_MAIN_PAGE:
                return ConfigData.getLastConfig ().adLimitIn24HourMainPage;
        }

        return 0;
    }

    /// <summary>
    /// Per-type hourly caps from the latest config, with 0 for an unknown type, as in
    /// getAdLimitIn24Hour.
    /// </summary>
    private int getAdLimitIn1Hour (int type)
    {
        switch (type)
        {
            case TYPE_COIN:
                return ConfigData.getLastConfig ().adLimitIn1HourCoin;
            case TYPE_HEART:
                return ConfigData.getLastConfig ().adLimitIn1HourHeart;
            case TYPE_MAIN_PAGE:
                return ConfigData.getLastConfig ().adLimitIn1HourMainPage;
        }

        return 0;
    }
}
