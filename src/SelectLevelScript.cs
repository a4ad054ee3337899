/*
 * Fills the difficulty selection dialog for the track held in the static _selectedMusicItemWrapper
 * and starts a game at the chosen difficulty. OnEnable colors three icons per difficulty red or
 * gray from the level's earned counts, and it locks medium or hard with a hint text when the
 * wrapper reports them unavailable. Choosing a locked difficulty plays an animation instead of
 * starting. The more-details button signs in to Google Play Games, reports the locally stored
 * best, opens the leaderboard and then pulls the player's leaderboard score into local storage
 * when it is higher.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class SelectLevelScript : MonoBehaviour {
    /// <summary>
    /// Trigger hash for the animation played when a locked difficulty is chosen.
    /// </summary>
    private static readonly int start = Animator.StringToHash("start");
    /// <summary>
    /// Static, so it is shared across instances. OnEnable reads it each time the dialog is enabled
    /// and skips all refreshing when it is null, leaving only the hint text cleared.
    /// </summary>
    public static MusicItemWrapper _selectedMusicItemWrapper;
    [SerializeField] private Image _crown1;
    [SerializeField] private Image _crown2;
    [SerializeField] private Image _crown3;
    [SerializeField] private Image _cup1;
    [SerializeField] private Image _cup2;
    [SerializeField] private Image _cup3;
    [SerializeField] private Image _hardBgdisable;
    [SerializeField] private Image _hardBgEnables;
    [SerializeField] private Image _medumBgdisable;
    [SerializeField] private Image _medumBgEnable;
    /// <summary>
    /// Hard-difficulty icons, colored from DiamondCount.
    /// </summary>
    [SerializeField] private Image _skeltone1;
    [SerializeField] private Image _skeltone2;
    [SerializeField] private Image _skeltone3;
    [SerializeField] private Image _star1;
    [SerializeField] private Image _star2;
    [SerializeField] private Image _star3;
    [SerializeField] private ListController controller;
    [SerializeField] private Image hardLock;
    [SerializeField] private Image mediumLock;
    [SerializeField] private GameObject loading;
    [SerializeField] private GameObject moreBtn;
    [SerializeField] private Animator selectLevelAnimator;
    [SerializeField] private Text selectLevelDialogText;
    [SerializeField] private Text yourBest;

    void OnEnable() {
        // Cleared first so a hint from a previously shown track doesn't remain when both
        // difficulties are unlocked.
        this.selectLevelDialogText.text = string.Empty;
        if (_selectedMusicItemWrapper != null) {
            // A count of exactly 1, 2 or 3 lights that many icons red. Any other count, including
            // 0 or a value above 3, leaves all three gray. The same pattern repeats below for
            // stars, diamonds and cups.
            if (_selectedMusicItemWrapper.getLevel().crownCount == 3) {
                this._crown1.color = MyListItem.redColor;
                this._crown2.color = MyListItem.redColor;
                this._crown3.color = MyListItem.redColor;
            } else if (_selectedMusicItemWrapper.getLevel().crownCount == 2) {
                this._crown1.color = MyListItem.redColor;
                this._crown2.color = MyListItem.redColor;
                this._crown3.color = MyListItem.grayColor;
            } else if (_selectedMusicItemWrapper.getLevel().crownCount == 1) {
                this._crown1.color = MyListItem.redColor;
                this._crown2.color = MyListItem.grayColor;
                this._crown3.color = MyListItem.grayColor;
            } else {
                this._crown1.color = MyListItem.grayColor;
                this._crown2.color = MyListItem.grayColor;
                this._crown3.color = MyListItem.grayColor;
            }
            if (_selectedMusicItemWrapper.getLevel().starCount == 3) {
                this._star1.color = MyListItem.redColor;
                this._star2.color = MyListItem.redColor;
                this._star3.color = MyListItem.redColor;
            } else if (_selectedMusicItemWrapper.getLevel().starCount == 2) {
                this._star1.color = MyListItem.redColor;
                this._star2.color = MyListItem.redColor;
                this._star3.color = MyListItem.grayColor;
            } else if (_selectedMusicItemWrapper.getLevel().starCount == 1) {
                this._star1.color = MyListItem.redColor;
                this._star2.color = MyListItem.grayColor;
                this._star3.color = MyListItem.grayColor;
            } else {
                this._star1.color = MyListItem.grayColor;
                this._star2.color = MyListItem.grayColor;
                this._star3.color = MyListItem.grayColor;
            }
            // When hard is unlocked, its three icons are activated before coloring. When it is
            // locked, they keep whatever active state they had and are only grayed.
            if (_selectedMusicItemWrapper.isHardAvailable()) {
                this.hardLock.gameObject.SetActive(false);
                this._hardBgEnables.gameObject.SetActive(true);
                this._hardBgdisable.gameObject.SetActive(false);
                this._skeltone1.gameObject.SetActive(true);
                this._skeltone2.gameObject.SetActive(true);
                this._skeltone3.gameObject.SetActive(true);
                if (_selectedMusicItemWrapper.getLevel().DiamondCount == 3) {
                    this._skeltone1.color = MyListItem.redColor;
                    this._skeltone2.color = MyListItem.redColor;
                    this._skeltone3.color = MyListItem.redColor;
                } else if (_selectedMusicItemWrapper.getLevel().DiamondCount == 2) {
                    this._skeltone1.color = MyListItem.redColor;
                    this._skeltone2.color = MyListItem.redColor;
                    this._skeltone3.color = MyListItem.grayColor;
                } else if (_selectedMusicItemWrapper.getLevel().DiamondCount == 1) {
                    this._skeltone1.color = MyListItem.redColor;
                    this._skeltone2.color = MyListItem.grayColor;
                    this._skeltone3.color = MyListItem.grayColor;
                } else {
                    this._skeltone1.color = MyListItem.grayColor;
                    this._skeltone2.color = MyListItem.grayColor;
                    this._skeltone3.color = MyListItem.grayColor;
                }
            } else {
                this.hardLock.gameObject.SetActive(true);
                this._hardBgEnables.gameObject.SetActive(false);
                this._hardBgdisable.gameObject.SetActive(true);
                this._skeltone1.color = MyListItem.grayColor;
                this._skeltone2.color = MyListItem.grayColor;
                this._skeltone3.color = MyListItem.grayColor;
                // Hint for the locked hard level. The medium-locked branch below overwrites it
                // with a text that carries both hints, so with both locked only that combined text
                // shows.
                this.selectLevelDialogText.text = "برای باز شدن »سخت« به یک کاپ نیاز داردید.";
            }
            if (_selectedMusicItemWrapper.isMeduimAvailable()) {
                this.mediumLock.gameObject.SetActive(false);
                this._medumBgEnable.gameObject.SetActive(true);
                this._medumBgdisable.gameObject.SetActive(false);
                this._cup1.gameObject.SetActive(true);
                this._cup2.gameObject.SetActive(true);
                this._cup3.gameObject.SetActive(true);
                if (_selectedMusicItemWrapper.getLevel().cupCount == 3) {
                    this._cup1.color = MyListItem.redColor;
                    this._cup2.color = MyListItem.redColor;
                    this._cup3.color = MyListItem.redColor;
                } else if (_selectedMusicItemWrapper.getLevel().cupCount == 2) {
                    this._cup1.color = MyListItem.redColor;
                    this._cup2.color = MyListItem.redColor;
                    this._cup3.color = MyListItem.grayColor;
                } else if (_selectedMusicItemWrapper.getLevel().cupCount == 1) {
                    this._cup1.color = MyListItem.redColor;
                    this._cup2.color = MyListItem.grayColor;
                    this._cup3.color = MyListItem.grayColor;
                } else {
                    this._cup1.color = MyListItem.grayColor;
                    this._cup2.color = MyListItem.grayColor;
                    this._cup3.color = MyListItem.grayColor;
                }
            } else {
                this.mediumLock.gameObject.SetActive(true);
                this._medumBgEnable.gameObject.SetActive(false);
                this._medumBgdisable.gameObject.SetActive(true);
                this._cup1.color = MyListItem.grayColor;
                this._cup2.color = MyListItem.grayColor;
                this._cup3.color = MyListItem.grayColor;
                this.selectLevelDialogText.text = "برای باز شدن »متوسط« به سه ستاره نیاز دارید.\nبرای باز شدن »سخت« به یک کاپ نیاز داردید.";
            }
            // Best score stored locally for this track's id and msl pair.
            yourBest.text = DBUtils.getMusicBest(_selectedMusicItemWrapper.id, _selectedMusicItemWrapper.msl).ToString();
            // Restores the more-details button in case an earlier sign-in left the loading
            // indicator showing.
            showPrimaryBtn();
        }
    }

    /// <summary>
    /// Easy has no lock check and starts with difficulty 1.
    /// </summary>
    public void onEasySelected() {
        controller.startGame(_selectedMusicItemWrapper, 1);
    }

    public void onMeduimSelected() {
        // Starts difficulty 2 only when medium is available; otherwise it plays the locked
        // animation.
        if (_selectedMusicItemWrapper.isMeduimAvailable()) {
            controller.startGame(_selectedMusicItemWrapper, 2);
        } else {
            selectLevelAnimator.SetTrigger(start);
        }
    }

    public void onHardSelected() {
        if (_selectedMusicItemWrapper.isHardAvailable()) {
            controller.startGame(_selectedMusicItemWrapper, 3);
        } else {
            selectLevelAnimator.SetTrigger(start);
        }
    }

    public void onBackCliked() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Chain of callbacks: sign-in, then score report, then leaderboard UI and a score sync. The
    /// loading indicator stays until a callback calls showPrimaryBtn, and a failed sign-in returns
    /// to the button without reporting. Exceptions thrown while starting the chain are swallowed.
    /// </summary>
    public void onMoreDetailsClicked() {
        try {
            showLoadingBtn();

            Social.localUser.Authenticate(delegate(bool success) {
                if (success) {
                    Social.ReportScore(DBUtils.getMusicBest(_selectedMusicItemWrapper.id, _selectedMusicItemWrapper.msl),
                        _selectedMusicItemWrapper.leaderboardId,
                        delegate(bool isSuccess) {
                            showPrimaryBtn();
                            if (isSuccess) {
                                PlayGamesPlatform.Instance.ShowLeaderboardUI(_selectedMusicItemWrapper.leaderboardId);
                            }
                            // Runs whether or not the report succeeded, so the local best can
                            // still pick up a higher leaderboard score.
                            updateMusicScore();
                        });
                } else {
                    showPrimaryBtn();
                }
            });
        } catch (Exception) { }
    }

    /// <summary>
    /// Loads one public all-time score centered on the player. The local best only rises: with 120
    /// stored and 150 on the leaderboard, 150 is saved, and with 200 stored nothing changes. The
    /// displayed best is refreshed either way when the data is valid.
    /// </summary>
    private void updateMusicScore() {
        try {
            PlayGamesPlatform.Instance.LoadScores(_selectedMusicItemWrapper.leaderboardId,
                LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime,
                delegate(LeaderboardScoreData data) {
                    if (data.Valid) {
                        if (DBUtils.getMusicBest(_selectedMusicItemWrapper.id, _selectedMusicItemWrapper.msl) <
                            data.PlayerScore.value) {
                            // The leaderboard value is a long and is narrowed to int for storage.
                            DBUtils.setMusicBest(_selectedMusicItemWrapper.id, (int) data.PlayerScore.value,
                                _selectedMusicItemWrapper.msl);
                        }

                        yourBest.text =
                            DBUtils.getMusicBest(_selectedMusicItemWrapper.id, _selectedMusicItemWrapper.msl) + "";
                    }
                });
        } catch (Exception) { }
    }

    /// <summary>
    /// After either helper runs, exactly one of the more-details button and the loading indicator
    /// is active.
    /// </summary>
    private void showPrimaryBtn() {
        moreBtn.SetActive(true);
        loading.SetActive(false);
    }

    private void showLoadingBtn() {
        moreBtn.SetActive(false);
        loading.SetActive(true);
    }
}
