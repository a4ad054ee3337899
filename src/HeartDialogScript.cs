/*
 * Drives the store dialog and the heart and coin counters, and runs a one-hour refill timer for
 * hearts. HeartUtils events feed the dialog: count changes refresh the labels, and a start-timer
 * event begins a countdown. The countdown is stored in CryptoPrefs as an active flag plus a start
 * timestamp, so it survives restarts and pauses. Update counts timeLeft down each frame. Once
 * timeLeft is below zero while the flag is set, it clears the flag and adds the configured number
 * of hearts. The tab methods switch which store panel and tab highlight are visible.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeartDialogScript : MonoBehaviour {
    /// <summary>
    /// Key for the timer's start moment, stored as the string form of DateTime.ToBinary.
    /// </summary>
    private static readonly string PREF_START_TIME = "startTime";
    
    /// <summary>
    /// Key for the active-timer flag: 1 while a refill countdown runs, 0 or absent otherwise.
    /// </summary>
    private static readonly string PREF_HAS_ACTIVE_TIMER = "has_active_timer";
    
    public bool isInManeMenu;
    
    public TabbarScript tabbar;
    
    public GameObject bacground;
    
    public GameObject backItem;
    
    public GameObject messagePanel;
    public Text messageText;
    
    public Text heartCount;
    
    public GameObject heartTimerPanel;
    
    public Text heartTimer;
    
    public Text numberOfHeartAfterOneHourText;
    
    public Animator heartCountPanelAnimator;
    
    /// <summary>
    /// Hashed once so the count-drop animation trigger is not looked up by name on each use.
    /// </summary>
    private readonly int start = Animator.StringToHash("start");
    
    public Text coinsCount;
    
    public GameObject tabs;
    
    public GameObject coinTabSelected;
    
    public GameObject heartTabSelected;
    
    public GameObject boosterTabSelected;
    
    public GameObject itemTabSelected;
    
    public StoreCoinPanel coinsMainPanel;
    
    public GameObject heartMainPanel;
    
    public GameObject boosterMainPanel;
    
    public GameObject itemMainPanel;
    
    public GameObject heartConfirmationPanel;
    
    public GameObject heartConfirmationPanel_btn;
    
    public Text heartConfirmationPanel_Text;
    
    private int heartConfirmationPanel_selectedCoins;
    
    private int heartConfirmationPanel_selectedHeart;

    private int numberOfHeartAfterOneHour;

    /// <summary>
    /// Seconds left in the countdown; any negative value means no countdown is being shown.
    /// </summary>
    private float timeLeft = -1;

    /// <summary>
    /// Subscribes to HeartUtils events, which OnDestroy removes. It also resumes a countdown stored
    /// by an earlier session. If more than an hour has passed, timeLeft comes out negative, and the
    /// next Update grants the hearts at once.
    /// </summary>
    private void Start() {
        HeartUtils.countsChanged += onHeartNumChanged;
        HeartUtils.startTimer += startTimer;
        numberOfHeartAfterOneHour = ConfigData.getLastConfig().numberOfHeartAfterOneHour;
        numberOfHeartAfterOneHourText.text = "/+"+numberOfHeartAfterOneHour;
        if (hasActiveTimer()) {
            timeLeft = getRemainingTimeInSec();
        }
    }
        
    private void Update() {
        // The remaining time is shown as minutes and seconds only; for example, 3000 s left shows
        // 50:00.
        if (timeLeft >= 0) {
            heartTimerPanel.SetActive(true);
            timeLeft -= Time.deltaTime;
            TimeSpan time = TimeSpan.FromSeconds(timeLeft);
            heartTimer.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds); 
        } else {
            heartTimerPanel.gameObject.SetActive(false);
            // The flag check makes the reward happen once: clearing it stops later frames from
            // adding hearts again.
            if (hasActiveTimer()) {
                CryptoPrefs.SetInt(PREF_HAS_ACTIVE_TIMER, 0);
                HeartUtils.increaseHeart(numberOfHeartAfterOneHour);
            }
        }
    }

    /// <summary>
    /// Ignored while a countdown is already active, so a repeated event does not restart the hour.
    /// </summary>
    private void startTimer() {
        if (!hasActiveTimer()) {
            CryptoPrefs.SetInt(PREF_HAS_ACTIVE_TIMER, 1);
            CryptoPrefs.SetString(PREF_START_TIME, DateTime.Now.ToBinary().ToString());
            timeLeft = getRemainingTimeInSec();
        }
    }

    private bool hasActiveTimer() {
        return CryptoPrefs.GetInt(PREF_HAS_ACTIVE_TIMER, 0) == 1;
    }

    /// <summary>
    /// Gives one hour minus the time since the stored start. For example, a start 600 s ago gives
    /// 3000. A missing or unparsable timestamp makes Convert throw; -1 is then returned, which
    /// Update treats as a finished timer.
    /// </summary>
    private float getRemainingTimeInSec() {
        try {
            DateTime startTime = DateTime.FromBinary(Convert.ToInt64(CryptoPrefs.GetString(PREF_START_TIME, string.Empty)));
            DateTime endTime = DateTime.Now; 
            TimeSpan span = endTime - startTime;
            return 3600-(float)span.TotalSeconds;
        } catch (Exception e) {
            print(e.ToString());
            return -1;
        }
    }

    /// <summary>
    /// Frame time does not advance while the app is paused. On resume, timeLeft is therefore
    /// recomputed from the wall clock.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
        } else {
            if (hasActiveTimer()) {
                timeLeft = getRemainingTimeInSec();
            }
        }
    }
        
    void OnEnable() {
        onHeartNumChanged();
    }
        
    void OnDestroy() {
        HeartUtils.countsChanged -= onHeartNumChanged;
        HeartUtils.startTimer -= startTimer;
    }
    
    /// <summary>
    /// Outside the main menu, the dialog's background is stretched to the bottom edge and a back
    /// control is shown. Inside the main menu, the tab bar switches to its store tab instead.
    /// </summary>
    public void onCoinsCountClick() {
        if (!isInManeMenu) {
            RectTransform rt = bacground.GetComponent<RectTransform>();
            rt.offsetMin = new Vector2(rt.offsetMin.x, 0);
            backItem.SetActive(true);
        }
        else {
            tabbar.goToStoreTab();
        }
        onCoinsTabClicked();

    }

    public void onHeartCountClick(){
        if (!isInManeMenu) {
            RectTransform rt = bacground.GetComponent<RectTransform>();
            rt.offsetMin = new Vector2(rt.offsetMin.x, 0);
            backItem.SetActive(true);
        }
        else {
            tabbar.goToStoreTab();
        }
        onHeartTabClicked();
    }

    public void openBoosterTab() {
        if (!isInManeMenu) {
            RectTransform rt = bacground.GetComponent<RectTransform>();
            rt.offsetMin = new Vector2(rt.offsetMin.x, 0);
            backItem.SetActive(true);
        }
        else {
            tabbar.goToStoreTab();
        }
        onBoosterTabClicked();
    }
    
    /// <summary>
    /// Reuses the buy-confirmation panel as a notice showing the number of coins needed, with its
    /// confirm button hidden.
    /// </summary>
    public void showNotEnoughCoins(int coinsCountNeeded) {
        heartConfirmationPanel_Text.text = coinsCountNeeded + " سکه کم دارید";
        heartConfirmationPanel_btn.SetActive(false);
        heartConfirmationPanel.SetActive(true);
    }
    
    public void onOkHeartBuyConfirmationDialogClick() {
        heartConfirmationPanel.SetActive(false);
        HeartUtils.decreaseCoin(heartConfirmationPanel_selectedCoins);
    }
    
    public void onCloseHeartBuyConfirmationDialogClick() {
        heartConfirmationPanel.SetActive(false);
    }
    
    public void coinsPurchesFinishSucsesfully(string ProductId){
        coinsMainPanel.coinsPurchesFinishSucsesfully(ProductId);
    }
    
    public void showMessage(string text) {
        StartCoroutine(showAndHideMEssage(text));
    }
    
    /// <summary>
    /// Coroutine that shows the message for 1.5 seconds, then hides it.
    /// </summary>
    private IEnumerator showAndHideMEssage(string text) {
        messageText.text = text;
        messagePanel.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        messagePanel.SetActive(false);
    }

    public void closeAllPanels() {
        bacground.SetActive(false);
    }

    public bool isShowingAnyAddtPanel() {
        return heartMainPanel.activeInHierarchy || coinsMainPanel.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Shows both counters and refreshes them from HeartUtils. The previous heart label is parsed
    /// to spot a decrease. If parsing fails, the old value counts as 0, so no animation plays. The
    /// animator is triggered only when the count went down, for example from 5 to 4.
    /// </summary>
    private void onHeartNumChanged() {
        heartCount.gameObject.SetActive(true);
        coinsCount.gameObject.SetActive(true);
        int newValue = HeartUtils.getHeartCount();
        int oldValue = 0;
        try {
            oldValue = int.Parse(heartCount.text);
        } catch (Exception) {
        }
        heartCount.text = newValue.ToString();
        if (oldValue > newValue) {
            heartCountPanelAnimator.SetTrigger(start);
        }
        coinsCount.text = HeartUtils.getCoinCount().ToString();
    }

    /// <summary>
    /// Each tab method shows the background and tab strip. It then turns on exactly one tab
    /// highlight and one content panel, and turns off the other three of each.
    /// </summary>
    public void onItemsTabClicked() {
        bacground.SetActive(true);
        tabs.SetActive(true);

        coinTabSelected.SetActive(false);
        heartTabSelected.SetActive(false);
        boosterTabSelected.SetActive(false);
        itemTabSelected.SetActive(true);

        coinsMainPanel.gameObject.SetActive(false);
        heartMainPanel.SetActive(false);
        boosterMainPanel.SetActive(false);
        itemMainPanel.SetActive(true);
    }

    public void onBoosterTabClicked() {
        bacground.SetActive(true);
        tabs.SetActive(true);

        coinTabSelected.SetActive(false);
        heartTabSelected.SetActive(false);
        boosterTabSelected.SetActive(true);
        itemTabSelected.SetActive(false);

        coinsMainPanel.gameObject.SetActive(false);
        heartMainPanel.SetActive(false);
        boosterMainPanel.SetActive(true);
        itemMainPanel.SetActive(false);
    }

    public void onHeartTabClicked() {
        bacground.SetActive(true);
        tabs.SetActive(true);

        coinTabSelected.SetActive(false);
        heartTabSelected.SetActive(true);
        boosterTabSelected.SetActive(false);
        itemTabSelected.SetActive(false);
        
        coinsMainPanel.gameObject.SetActive(false);
        heartMainPanel.SetActive(true);
        boosterMainPanel.SetActive(false);
        itemMainPanel.SetActive(false);
    }

    public void onCoinsTabClicked() {
        bacground.SetActive(true);
        tabs.SetActive(true);

        coinTabSelected.SetActive(true);
        heartTabSelected.SetActive(false);
        boosterTabSelected.SetActive(false);
        itemTabSelected.SetActive(false);

        coinsMainPanel.gameObject.SetActive(true);
        heartMainPanel.SetActive(false);
        boosterMainPanel.SetActive(false);
        itemMainPanel.SetActive(false);
    }
}
