/*
 * Runs the main page. Start fills the trophy counters and score from DBUtils, reads the wheel and
 * rewarded-ad countdowns, shows either the unlimited-heart notice or the fortune wheel, shows or
 * requests the native icon ad, and opens a configured popup unless it matches the last one closed.
 * Update turns the two remaining-time fields into on-screen countdowns and re-enables the wheel
 * and the rewarded button when they run out. OnApplicationPause re-reads both timers on resume.
 * The leaderboard flow checks for Play Games, authenticates, reports the trusted score, then syncs
 * per-music bests.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using TapsellSDK;
using UnityEngine;
using UnityEngine.UI;

public class MianPageCameraScript : MonoBehaviour
{
    /// <summary>
    /// Overall leaderboard for the trusted score; per-music bests go to each music's own
    /// leaderboardId.
    /// </summary>
    private static readonly string AllLeaderboardId = "YOUR_LEADERBOARD_ID";

    private static readonly string GOOGLE_GAMES_LOGIN = "GOOGLE_GAMES_LOGIN";

    private static readonly string GOOGLE_GAMES_IS_PUBLIC = "GOOGLE_GAMES_IS_PUBLIC";

    /// <summary>
    /// Lets Update reset the wheel label once after the countdown ends instead of on every frame.
    /// </summary>
    private bool canUseWheel = false;

    /// <summary>
    /// False while the main-page ad limit holds; onRewardVideoClick ignores taps then, and Update
    /// sets it back once the countdown drops below zero.
    /// </summary>
    private bool canLoadAd = true;
    public GameObject downloadGooglePlayPanel;
    /// <summary>
    /// Set while the Play Games download panel is shown; on resume OnApplicationPause retries the
    /// leaderboard flow if it is still set.
    /// </summary>
    private bool isInSettingProcess = false;
    /// <summary>
    /// Chosen randomly by updateReardedText; decides whether a completed video grants 20 coins or
    /// one heart.
    /// </summary>
    private bool isCoinRewarded = true;

    [Header("Layout")] public GameObject rewardedVideoLoading;

    public GameObject rewardedVideoArrow1;
    public GameObject rewardedVideoArrow2;
    public GameObject rewardedVideoGiftBox;

    public Text rewardedVideoText;

    public GameObject popupPanel;
    public Text popupText;
    /// <summary>
    /// Text now in the popup, stored as the last closed dialog string when the popup is dismissed.
    /// </summary>
    private string showingStringInPopup;

    public Text scoreTxt;

    public GameObject scoreWating;

    public GameObject scoreBtn;

    public Text starsCount;
    public Text crownCount;
    public Text cupCount;
    public Text diamondCount;

    public GameObject fortuneWheel;

    public Text fortuneWheelBtnText;

    public FortuneWheelManager fortuneWheelManager;

    public RawImage nativeAdBtnIcon;

    public Text nativeAdBtnText;

    public GameObject nativeAdBtnLoading;
    public GameObject nativeAdBtnNoNet;
    /// <summary>
    /// Seconds left, where a negative value means no countdown runs. Update subtracts frame time;
    /// e.g. 3725 s shows 01:02:05, while 125 s shows 02:05.
    /// </summary>
    private float wheeleRemainingTimeLeft = -1;
    private float adLimitRemainingTimeLeft = -1;
    public MenuPageScript menuPageScript;
    public GameObject unlimitedHeartChangedPanel;

    private static Action<bool> km;

    void Start()
    {
        var levelCounts = DBUtils.getAllMusicLevelCounts();
        starsCount.text = levelCounts.starCount.ToString();
        crownCount.text = levelCounts.crownCount.ToString();
        cupCount.text = levelCounts.cupCount.ToString();
        diamondCount.text = levelCounts.DiamondCount.ToString();

        scoreTxt.text = DBUtils.getTrustedScore() + string.Empty;

        checkWheelTimer();
        // A stored 1 shows the unlimited-heart notice instead of the wheel until the player
        // dismisses it.
        if (CryptoPrefs.GetInt("PREF_IS_UNLIMIT_HEART", 0) == 1)
            unlimitedHeartChangedPanel.SetActive(true);
        else
            fortuneWheelManager.showIfNeeded();

        // Uses the icon ad AdLoader already holds; otherwise shows the spinner and requests a
        // load, whose outcome arrives through the events wired in OnEnable.
        var nativeAd = AdLoader.Instance.getMainPageNativeIcon();
        if (nativeAd != null)
            onMainpageNativeIconLoaded(AdLoader.Instance.getMainPageNativeIcon());
        else
        {
            onMainpageNativeIconLoading();
            AdLoader.Instance.loadMainPageNativeIcon();
        }

        // The popup is skipped when the configured text equals the last text the player closed, so
        // each distinct message appears until it is dismissed once.
        ConfigData.getDialogString(dialogString =>
        {
            if (getLastCloseDialogString() == dialogString)
                return;
            showingStringInPopup = dialogString;
            popupText.text = dialogString;
            popupPanel.SetActive(true);
        });

        updateReardedText();
    }

    private void Update()
    {
        // Escape closes the topmost open panel in the order wheel, download panel, unlimited-heart
        // notice; only when none is open does it sign out of Play Games and quit.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (fortuneWheel.activeSelf)
            {
                fortuneWheelManager.hide();
            }
            else if (downloadGooglePlayPanel.activeSelf)
            {
                downloadGooglePlayPanel.SetActive(false);
            }
            else if (unlimitedHeartChangedPanel.activeSelf)
            {
                unlimitedHeartChangedPanel.SetActive(false);
            }
            else
            {
                ((PlayGamesPlatform) Social.Active).SignOut();
                Application.Quit();
            }
        }

        // Runs while the value is at least zero; at or below one hour only minutes and seconds are
        // shown.
        if (wheeleRemainingTimeLeft >= 0)
        {
            wheeleRemainingTimeLeft -= Time.deltaTime;
            var t = TimeSpan.FromSeconds(wheeleRemainingTimeLeft);

            string answer;
            if (wheeleRemainingTimeLeft > 3600)
                answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                    t.Hours,
                    t.Minutes,
                    t.Seconds);
            else
                answer = string.Format("{0:D2}:{1:D2}",
                    t.Minutes,
                    t.Seconds);
            fortuneWheelBtnText.text = answer;
        }
        else if (!canUseWheel)
        {
            canUseWheel = true;
            fortuneWheelBtnText.text = "چرخونه شانس";
        }

        if (adLimitRemainingTimeLeft >= 0)
        {
            adLimitRemainingTimeLeft -= Time.deltaTime;
            var t = TimeSpan.FromSeconds(adLimitRemainingTimeLeft);

            string answer;
            if (adLimitRemainingTimeLeft > 3600)
                answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                    t.Hours,
                    t.Minutes,
                    t.Seconds);
            else
                answer = string.Format("{0:D2}:{1:D2}",
                    t.Minutes,
                    t.Seconds);
            rewardedVideoText.text = answer;
        }
        else if (!canLoadAd)
        {
            canLoadAd = true;
            rewardedVideoArrow1.SetActive(true);
            rewardedVideoArrow2.SetActive(true);
            rewardedVideoGiftBox.SetActive(true);
            updateReardedText();
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static AdLoader events from
    /// reaching a disabled page; checkAdTimer runs on every enable so the button reflects the
    /// current limit.
    /// </summary>
    private void OnEnable()
    {
        AdLoader.mainPageNativeIconAd_onLoadComplete += onMainpageNativeIconLoaded;
        AdLoader.mainPageNativeIconAd_onFail += onMainpageNativeIconFailed;
        AdLoader.mainPageNativeIconAd_onNoNet += onMainpageNativeIconNoNet;
        checkAdTimer();
    }

    private void OnDisable()
    {
        if (AdLoader.mainPageNativeIconAd_onLoadComplete != null)
            AdLoader.mainPageNativeIconAd_onLoadComplete -= onMainpageNativeIconLoaded;
        if (AdLoader.mainPageNativeIconAd_onFail != null)
            AdLoader.mainPageNativeIconAd_onFail -= onMainpageNativeIconFailed;
        if (AdLoader.mainPageNativeIconAd_onNoNet != null)
            AdLoader.mainPageNativeIconAd_onNoNet -= onMainpageNativeIconNoNet;
    }

    /// <summary>
    /// Only on resume: retries the leaderboard if the player left to install Play Games, and
    /// re-reads both timers because the frame-based countdowns do not advance while paused.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (isInSettingProcess)
                onLeaderBordClick();

            checkWheelTimer();
            checkAdTimer();
        }
    }

    /// <summary>
    /// Loads the player's own row (one entry, player-centered, public, all time) from the overall
    /// board. A higher server score raises the local trusted score, e.g. local 120 and server 150
    /// give 150, so the local score never drops here. Then each music's best is reported to its own
    /// board and the results are ignored. Exceptions thrown while starting the request are
    /// swallowed.
    /// </summary>
    private void updateAllMusicScore()
    {
        try
        {
            PlayGamesPlatform.Instance.LoadScores(
                AllLeaderboardId,
                LeaderboardStart.PlayerCentered,
                1,
                LeaderboardCollection.Public,
                LeaderboardTimeSpan.AllTime,
                (data) =>
                {
                    if (data.Valid)
                    {
                        if (DBUtils.getTrustedScore() < data.PlayerScore.value)
                            DBUtils.setTrustedScore((int) data.PlayerScore.value);
                        scoreTxt.text = DBUtils.getTrustedScore() + string.Empty;
                    }

                    var list = DBUtils.getDbMusic();
                    foreach (var it in list)
                        Social.ReportScore(DBUtils.getMusicBest(it.id, it.msl), it.leaderboardId,
                            success =>
                            {
                            });
                });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Without Play Games this shows the download panel and marks isInSettingProcess so a resume
    /// retries. Otherwise it shows a spinner on the score button and authenticates. It reports the
    /// trusted score and opens the leaderboard UI only if that report succeeded, syncing per-music
    /// scores either way. The spinner is cleared whether authentication succeeds or fails.
    /// </summary>
    public void onLeaderBordClick()
    {
        try
        {
            if (!IsPlayServicesAvailable())
            {
                showdownloadGooglePlayGames();
                return;
            }

            isInSettingProcess = false;
            showLoadingForScoreBtn();
            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    Social.ReportScore(DBUtils.getTrustedScore(),
                        AllLeaderboardId,
                        msuccess =>
                        {
                            showPrimaryForScoreBtn();
                            if (msuccess)
                                Social.ShowLeaderboardUI();
                            updateAllMusicScore();
                        });
                }
                else
                {
                    showPrimaryForScoreBtn();
                }
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds an Android EDIT intent with a store details URI, limits it to that store's package,
    /// logs a rate event, then starts it from the current Unity activity; any exception is
    /// swallowed.
    /// </summary>
    public void onRateBtnClicked()
    {
        try
        {
            var curIntent = new AndroidJavaObject("android.content.Intent");
            var uri = new AndroidJavaClass("android.net.Uri");

            curIntent.Call<AndroidJavaObject>("setAction", "android.intent.action.EDIT");
            curIntent.Call<AndroidJavaObject>("setData",
                uri.CallStatic<AndroidJavaObject>("parse", "bazaar://details?id=com.norrirelgames.norrirel"));
            curIntent.Call<AndroidJavaObject>("setPackage", "com.farsitel.bazaar");

            FirebaseHelper.getInstance().LogEvent("rate_us", "type", "CAFE");
            var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", curIntent);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reopens the held main-page icon ad in the dialog with the transparent background; does
    /// nothing when none is held.
    /// </summary>
    public void onNativeAdBtnClicked()
    {
        var mnativeAd = AdLoader.Instance.getMainPageNativeIcon();
        if (mnativeAd != null)
            menuPageScript.showNativeBannerAdDialog(mnativeAd, true);
    }

    public void onWheelBtnClicked()
    {
        fortuneWheelManager.showIfNeeded();
    }

    /// <summary>
    /// Clearing the flag makes Start show the wheel next time; the 5000 coins are granted alongside
    /// the dismissal.
    /// </summary>
    public void onUnlimitedHeartChangedPanelBtnClicked()
    {
        if (unlimitedHeartChangedPanel != null)
        {
            unlimitedHeartChangedPanel.SetActive(false);
            CryptoPrefs.SetInt("PREF_IS_UNLIMIT_HEART", 0);
            HeartUtils.increaseCoin(5000);
        }
    }

    public void onInstaClick()
    {
        Application.OpenURL("https://www.instagram.com/norrirelgamesstudio/");
    }

    public void onRewardVideoClick()
    {
        if (!canLoadAd) return;

        // The listener is set before the request, so the shown ad's result lands here. A completed
        // rewarded view grants 20 coins or one heart according to isCoinRewarded, counts toward
        // the main-page limit and restarts the limit countdown; a rewarded but incomplete view
        // only shows a toast.
        Tapsell.setRewardListener(delegate(TapsellAdFinishedResult result)
        {
            if (result.rewarded)
            {
                if (result.completed)
                {
                    if (isCoinRewarded) HeartUtils.increaseCoin(20);
                    else HeartUtils.increaseHeart(1);
                    AdLoader.Instance.increaseAdCount(AdLoader.TYPE_MAIN_PAGE);
                    checkAdTimer();
                }
                else
                {
                    new ToastMessage().showToastOnUiThread("لطفا ویدئو را تا انتها مشاهده کنید");
                }
            }
        });

        // Every request callback restores the button from the loading spinner, whether an ad
        // arrived, failed or had no network.
        rewardedBtnShowLoading();
        Tapsell.requestAd("YOUR_TAPSELL_ZONE_ID", false, result =>
        {
            rewardedBtnShowPrimary();
            // The ad is skipped if this page was deactivated while it loaded.
            if (gameObject.activeSelf)
            {
                var showOptions = new TapsellShowOptions();
                showOptions.backDisabled = true;
                showOptions.immersiveMode = false;
                showOptions.rotationMode = TapsellShowOptions.ROTATION_UNLOCKED;
                showOptions.showDialog = false;
                Tapsell.showAd(result, showOptions);
            }
        }, error =>
        {
            rewardedBtnShowPrimary();
            new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
        }, error =>
        {
            rewardedBtnShowPrimary();
            new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
        }, error1 =>
        {
            rewardedBtnShowPrimary();
            new ToastMessage().showToastOnUiThread("عدم دسترسی به اینترنت");
        }, result =>
        {
            rewardedBtnShowPrimary();
            new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
        });
    }

    public void onClosePopupClick()
    {
        // Storing the text makes Start skip this same popup on later visits.
        dialogClosed(showingStringInPopup);
        popupPanel.SetActive(false);
    }

    public void onDownloadGPSClicked()
    {
        Application.OpenURL(
            "https://play.google.com/store/apps/details?id=com.google.android.play.games");
        downloadGooglePlayPanel.SetActive(false);
    }

    public void onBackInDownloadGooglePlayPanel()
    {
        downloadGooglePlayPanel.SetActive(false);
        // Clearing the flag stops a later resume from restarting the leaderboard flow.
        isInSettingProcess = false;
    }

    private void showLoadingForScoreBtn()
    {
        scoreBtn.SetActive(false);
        scoreWating.SetActive(true);
    }

    private void showPrimaryForScoreBtn()
    {
        scoreBtn.SetActive(true);
        scoreWating.SetActive(false);
    }

    private void showdownloadGooglePlayGames()
    {
        downloadGooglePlayPanel.SetActive(true);
        isInSettingProcess = true;
    }

    /// <summary>
    /// The native icon button shows one of three states: loading, loaded with icon and title, or
    /// the no-net marker used for both failure and missing network.
    /// </summary>
    private void onMainpageNativeIconLoading()
    {
        nativeAdBtnIcon.gameObject.SetActive(false);
        nativeAdBtnText.gameObject.SetActive(false);
        nativeAdBtnLoading.gameObject.SetActive(true);
        nativeAdBtnNoNet.gameObject.SetActive(false);
    }

    private void onMainpageNativeIconLoaded(TapsellNativeBannerAd nativeAd)
    {
        nativeAdBtnIcon.gameObject.SetActive(true);
        nativeAdBtnText.gameObject.SetActive(true);
        nativeAdBtnLoading.gameObject.SetActive(false);
        nativeAdBtnNoNet.gameObject.SetActive(false);
        nativeAdBtnText.text = nativeAd.getTitle();
        nativeAdBtnIcon.texture = nativeAd.getIcon();
    }

    private void onMainpageNativeIconFailed()
    {
        nativeAdBtnIcon.gameObject.SetActive(false);
        nativeAdBtnText.gameObject.SetActive(false);
        nativeAdBtnLoading.gameObject.SetActive(false);
        nativeAdBtnNoNet.gameObject.SetActive(true);
    }

    private void onMainpageNativeIconNoNet()
    {
        nativeAdBtnIcon.gameObject.SetActive(false);
        nativeAdBtnText.gameObject.SetActive(false);
        nativeAdBtnLoading.gameObject.SetActive(false);
        nativeAdBtnNoNet.gameObject.SetActive(true);
    }

    private void updateReardedText()
    {
        // Next(0, 2) returns 0 or 1, so coins and a heart are each offered half the time.
        if (new System.Random().Next(0, 2) == 0)
        {
            rewardedVideoText.text = "ویدئو ببین ۲۰ تا سکه جایزه بگیر";
            isCoinRewarded = true;
        }
        else
        {
            rewardedVideoText.text = "ویدئو ببین یک قلب جایزه بگیر";
            isCoinRewarded = false;
        }
    }

    private void rewardedBtnShowLoading()
    {
        rewardedVideoText.gameObject.SetActive(false);
        rewardedVideoLoading.gameObject.SetActive(true);
    }

    private void rewardedBtnShowPrimary()
    {
        rewardedVideoText.gameObject.SetActive(true);
        rewardedVideoLoading.gameObject.SetActive(false);
    }

    public void checkWheelTimer()
    {
        // A positive value locks the wheel and lets Update show the countdown; zero or less shows
        // the ready label right away.
        wheeleRemainingTimeLeft = fortuneWheelManager.getRemainingTimeInSecond();
        if (wheeleRemainingTimeLeft > 0)
        {
            canUseWheel = false;
        }
        else
        {
            canUseWheel = true;
            fortuneWheelBtnText.text = "چرخونه شانس";
        }
    }

    public static bool IsPlayServicesAvailable()
    {
        // Play Games counts as installed when the package manager returns a launch intent for its
        // package; a null intent or a Java exception counts as not installed.
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        var mPackageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject mIntent = null;
        try
        {
            mIntent = mPackageManager.Call<AndroidJavaObject>(
                "getLaunchIntentForPackage", "com.google.android.play.games");
        }
        catch (Exception)
        {
        }

        return mIntent != null;
    }

    public void checkAdTimer()
    {
        // AdLoader returns the seconds until another main-page ad is allowed; a positive value
        // locks the button and hides its decorations. This never sets canLoadAd back to true;
        // Update does that once the countdown falls below zero.
        adLimitRemainingTimeLeft = AdLoader.Instance.canLoadAd(AdLoader.TYPE_MAIN_PAGE);
        if (adLimitRemainingTimeLeft > 0)
        {
            canLoadAd = false;
            rewardedVideoArrow1.SetActive(false);
            rewardedVideoArrow2.SetActive(false);
            rewardedVideoGiftBox.SetActive(false);
        }
    }

    private void dialogClosed(string dialogString)
    {
        // Read back by getLastCloseDialogString under the same CryptoPrefs key.
        CryptoPrefs.SetString("LastClosedDialogString", dialogString);
    }

    private string getLastCloseDialogString()
    {
        return CryptoPrefs.GetString("LastClosedDialogString", string.Empty);
    }
}
