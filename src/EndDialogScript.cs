/*
 * Runs the end-of-song result screen. Start calls setRewards, which reads the final score and
 * level count, chooses crown, cup or diamond art and a star animation, stores medals, the best
 * score and the running total, and fixes the coin gift. Update then counts the shown score up from
 * zero over two seconds and opens the gift panel when it arrives. Claiming the gift adds the coins
 * and later swaps in the second data panel. The leaderboard button signs in to Play Games, reports
 * the stored best, opens the board and pulls the player's public score back into the local best.
 */
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndDialogScript : MonoBehaviour
{
    public Animator animator;


    public CameraScript cameraScript;
    public Sprite centerCrown;
    public Sprite centerCup;
    public Sprite centerDiamond;
    public Image centerPosition;
    public Sprite leftCrown;
    public Sprite leftCup;
    public Sprite leftDiamond;
    public Image leftPosition;
    public Sprite rightCrown;
    public Sprite rightCup;
    public Sprite rightDiamond;
    public Image rightPosition;
    public Sprite crownBg;
    public Sprite cupBg;
    public Sprite diamondBg;
    public Image tripleBg;
    public Text title;

    public Text levelScore;
    public GameObject giftPanel;
    public GameObject giftPanel_getPanel;
    public GameObject giftPanel_rewardPanel;
    public Text RewardText;
    public GameObject secondLevelDataPanel;
    public Text bestOfMe;

    public GameObject moreDetailsButton;
    public GameObject wating;

    public GameObject restBtn;

    /// <summary>
    /// Start time of the score count-up; Update measures elapsed time from here.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Score currently shown while counting up; it ends equal to scoreWithReward.
    /// </summary>
    private int shownScore;
    private int levelCount;
    /// <summary>
    /// Target of the count-up, set in setRewards; zero or below means no animation and no gift
    /// panel.
    /// </summary>
    private int scoreWithReward;
    /// <summary>
    /// Coins granted when the gift is claimed; it stays 0 when the level count falls outside 1 to
    /// 12.
    /// </summary>
    private int rewardedCoin;

    private void Start()
    {
        startTime = Time.time;
        // setRewards must come first because it fills levelCount, which chooses the winning sound
        // below.
        setRewards();
        showPrimaryBtn();
        levelScore.text = 0.ToString();
        // Update never animates toward a target of zero or less, so such a score is written here
        // directly.
        if (cameraScript.scoreScript.getScoreNum() <= 0) levelScore.text = cameraScript.scoreScript.getScoreNum().ToString();

        if (CameraScript.getIsTutorial()) restBtn.SetActive(false);

        if (cameraScript != null && cameraScript.audioSource != null)
        {
            cameraScript.audioSource.Stop();
            cameraScript.audioSource.pitch = 1f;
        }

        // Level counts 1 to 3, 7 and 10 play the first winning sound; every other count, including
        // 0, plays the second.
        if (levelCount <= 3 || levelCount == 7 || levelCount == 10)
        {
            if (IntroAudioScript.Instance != null) StartCoroutine(IntroAudioScript.Instance.PlayWinning1());
        }
        else
        {
            if (IntroAudioScript.Instance != null) StartCoroutine(IntroAudioScript.Instance.PlayWinning2());
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Runs only while the shown score differs from a positive target; once they match, the
        // block is skipped on every later frame.
        if (shownScore != scoreWithReward && scoreWithReward > 0)
        {
            var elapsedTime = Time.time - startTime;
            // The rate is scoreWithReward/2 per second, so the count always takes two seconds. For
            // a score of 500, at 1.2 s it shows floor(1.2*500/2) = 300.
            shownScore = Mathf.FloorToInt(elapsedTime * scoreWithReward / 2f);
            // Clamps the last frame's overshoot and opens the gift panel once the target is
            // reached.
            if (shownScore >= scoreWithReward)
            {
                shownScore = scoreWithReward;
                levelScore.text = shownScore.ToString();
                giftPanel.SetActive(true);
            }
            else
            {
                levelScore.text = shownScore.ToString();
            }
        }
    }

    private void setRewards()
    {
        var score = cameraScript.scoreScript.getScoreNum();
        levelCount = cameraScript.rewardsCanvasScript.getLevelCount();

        // A score above getMsl() is replaced by 69 before it is shown, added or stored.
        if (score > CameraScript.getMsl()) score = 69;

        // Levels 4 to 6 use crown art, 7 to 9 cups and 10 to 12 diamonds. Below 4, the images keep
        // the sprites they already had.
        if (levelCount >= 4 && levelCount <= 6)
        {
            tripleBg.sprite = crownBg;
            leftPosition.sprite = leftCrown;
            centerPosition.sprite = centerCrown;
            rightPosition.sprite = rightCrown;
        }
        else if (levelCount >= 7 && levelCount <= 9)
        {
            tripleBg.sprite = cupBg;
            leftPosition.sprite = leftCup;
            centerPosition.sprite = centerCup;
            rightPosition.sprite = rightCup;
        }
        else if (levelCount >= 10 && levelCount <= 12)
        {
            tripleBg.sprite = diamondBg;
            leftPosition.sprite = leftDiamond;
            centerPosition.sprite = centerDiamond;
            rightPosition.sprite = rightDiamond;
        }

        // Inside each tier of three levels, the first level sets one star, the second two and the
        // third three, and that count is stored as the tier's medal for this song. For example,
        // level 8 sets 2stars, stores a cup count of 2 and grants reward8. Crown levels also store
        // three stars.
        if (levelCount == 12)
        {
            animator.SetBool(Animator.StringToHash("3stars"), true);
            DBUtils.setDiamondCount(CameraScript.getCurrentMusicItem().id, 3);
            rewardedCoin = ConfigData.getLastConfig().reward12;
        }
        else if (levelCount == 11)
        {
            animator.SetBool(Animator.StringToHash("2stars"), true);
            DBUtils.setDiamondCount(CameraScript.getCurrentMusicItem().id, 2);
            rewardedCoin = ConfigData.getLastConfig().reward11;
        }
        else if (levelCount == 10)
        {
            animator.SetBool(Animator.StringToHash("1star"), true);
            DBUtils.setDiamondCount(CameraScript.getCurrentMusicItem().id, 1);
            rewardedCoin = ConfigData.getLastConfig().reward10;
        }
        else if (levelCount == 9)
        {
            animator.SetBool(Animator.StringToHash("3stars"), true);
            DBUtils.setCupCount(CameraScript.getCurrentMusicItem().id, 3);
            rewardedCoin = ConfigData.getLastConfig().reward9;
        }
        else if (levelCount == 8)
        {
            animator.SetBool(Animator.StringToHash("2stars"), true);
            DBUtils.setCupCount(CameraScript.getCurrentMusicItem().id, 2);
            rewardedCoin = ConfigData.getLastConfig().reward8;
        }
        else if (levelCount == 7)
        {
            animator.SetBool(Animator.StringToHash("1star"), true);
            DBUtils.setCupCount(CameraScript.getCurrentMusicItem().id, 1);
            rewardedCoin = ConfigData.getLastConfig().reward7;
        }
        else if (levelCount == 6)
        {
            animator.SetBool(Animator.StringToHash("3stars"), true);
            DBUtils.setCrownCount(CameraScript.getCurrentMusicItem().id, 3);
            DBUtils.setStarsCount(CameraScript.getCurrentMusicItem().id, 3);
            rewardedCoin = ConfigData.getLastConfig().reward6;
        }
        else if (levelCount == 5)
        {
            animator.SetBool(Animator.StringToHash("2stars"), true);
            DBUtils.setCrownCount(CameraScript.getCurrentMusicItem().id, 2);
            DBUtils.setStarsCount(CameraScript.getCurrentMusicItem().id, 3);
            rewardedCoin = ConfigData.getLastConfig().reward5;
        }
        else if (levelCount == 4)
        {
            animator.SetBool(Animator.StringToHash("1star"), true);
            DBUtils.setCrownCount(CameraScript.getCurrentMusicItem().id, 1);
            DBUtils.setStarsCount(CameraScript.getCurrentMusicItem().id, 3);
            rewardedCoin = ConfigData.getLastConfig().reward4;
        }
        else if (levelCount == 3)
        {
            animator.SetBool(Animator.StringToHash("3stars"), true);
            DBUtils.setStarsCount(CameraScript.getCurrentMusicItem().id, 3);
            rewardedCoin = ConfigData.getLastConfig().reward3;
        }
        else if (levelCount == 2)
        {
            animator.SetBool(Animator.StringToHash("2stars"), true);
            DBUtils.setStarsCount(CameraScript.getCurrentMusicItem().id, 2);
            rewardedCoin = ConfigData.getLastConfig().reward2;
        }
        else if (levelCount == 1)
        {
            animator.SetBool(Animator.StringToHash("1star"), true);
            DBUtils.setStarsCount(CameraScript.getCurrentMusicItem().id, 1);
            rewardedCoin = ConfigData.getLastConfig().reward1;
        }

        // The possibly capped score becomes the count-up target and is added to the trusted-score
        // total.
        scoreWithReward = score;

        DBUtils.setTrustedScore(DBUtils.getTrustedScore() + scoreWithReward);

        DBUtils.setMusicBest(CameraScript.getCurrentMusicItem().id, scoreWithReward, CameraScript.getMsl());
        // The best is read back after it is stored, so the label shows the kept best and not just
        // this run.
        bestOfMe.text = DBUtils.getMusicBest(CameraScript.getCurrentMusicItem().id, CameraScript.getMsl()).ToString();
        title.text = CameraScript.getCurrentMusicItem().title;

        // An analytics failure is only written to the console and doesn't stop the dialog from
        // filling in.
        try
        {
            FirebaseHelper.getInstance().LogEvent("gamepage_final_step", "step", levelCount.ToString());
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Called by name through Invoke in onGetRewardClick, so renaming it breaks that call without
    /// an error.
    /// </summary>
    public void showSecondDataPanel()
    {
        secondLevelDataPanel.SetActive(true);
        giftPanel.SetActive(false);
    }

    /// <summary>
    /// The button shows the waiting view until sign-in fails or the score report returns, and both
    /// paths restore it. A failed report skips the leaderboard UI but still refreshes the local
    /// best.
    /// </summary>
    public void onMoreDetailsClicked()
    {
        try
        {
            showLoadingBtn();
            Social.localUser.Authenticate(success =>
            {
                if (success)
                    Social.ReportScore(DBUtils.getMusicBest(CameraScript.getCurrentMusicItem().id, CameraScript.getMsl()),
                        CameraScript.getCurrentLeaderboardId(), isSuccess =>
                        {
                            showPrimaryBtn();
                            if (isSuccess)
                                GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(CameraScript
                                    .getCurrentLeaderboardId());
                            updateMusicScore();
                        });
                else
                    showPrimaryBtn();
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Loads one public all-time entry centred on the player. If that score beats the stored best,
    /// it replaces it, so the label never shows less than the leaderboard holds.
    /// </summary>
    private void updateMusicScore()
    {
        try
        {
            GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(CameraScript.getCurrentLeaderboardId(),
                LeaderboardStart.PlayerCentered,
                1,
                LeaderboardCollection.Public,
                LeaderboardTimeSpan.AllTime,
                data =>
                {
                    if (data.Valid)
                    {
                        if (DBUtils.getMusicBest(CameraScript.getCurrentMusicItem().id,
                                CameraScript.getMsl()) < data.PlayerScore.value)
                            DBUtils.setMusicBest(CameraScript.getCurrentMusicItem().id, (int) data.PlayerScore.value,
                                CameraScript.getMsl());
                        bestOfMe.text = DBUtils.getMusicBest(CameraScript.getCurrentMusicItem().id,
                            CameraScript.getMsl()) + string.Empty;
                    }
                });
        }
        catch (Exception)
        {
        }
    }

    private void showPrimaryBtn()
    {
        moreDetailsButton.SetActive(true);
        wating.SetActive(false);
    }

    private void showLoadingBtn()
    {
        moreDetailsButton.SetActive(false);
        wating.SetActive(true);
    }

    /// <summary>
    /// Hiding the get panel removes the claim view. The reward panel then shows the amount for 2.5
    /// seconds before showSecondDataPanel replaces the gift panel.
    /// </summary>
    public void onGetRewardClick()
    {
        giftPanel_getPanel.SetActive(false);
        giftPanel_rewardPanel.SetActive(true);
        RewardText.text = "+" + rewardedCoin;
        HeartUtils.increaseCoin(rewardedCoin);
        Invoke("showSecondDataPanel", 2.5f);
    }
}
