/*
 * Drives the menu scene as a player through Game. Each test starts on the home page with Menu,
 * then clicks named objects by their handler names, waits in simulated seconds, presses keys or
 * relaunches. It then checks which objects are shown, their texts and sprites, the counters kept
 * by DBUtils, HeartUtils and CryptoPrefs, and the lines printed to Game.Output or returned by
 * Game.Do. Values stored before Game.Relaunch are what the relaunched menu reads, so many tests
 * follow the order set, relaunch, assert. The static helpers read a child's text, a sprite name,
 * the menu's AudioSource, and one weighted sum of coins, hearts and boosters.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RhythmGame.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Launches as a returning player and requires the home page, so every test begins from the
        /// same screen. If the launch lands anywhere else, the test fails here, before any of its
        /// own steps.
        /// </summary>
        static void Menu()
        {
            Game.ReturningLaunch();
            Assert.True(Game.Shown("home"));
        }

        /// <summary>
        /// Opens the list, song 1's start button and then the easy level. The waits let each page
        /// transition and the scene load finish, so callers can check Game.Scene right after.
        /// </summary>
        static void StartSongOneEasy() => Game.Do("click listTab onListTabClicked", "wait 1",
            "click _start_button onStartBtnClicked", "wait 1", "click easyBtn onEasySelected", "wait 4");

        /// <summary>
        /// Finds the child by path under the named object. A missing child or Text component ends
        /// in a NullReferenceException, which fails the test.
        /// </summary>
        static string TextIn(string parent, string child) =>
            Game.Obj(parent).transform.Find(child).GetComponent<Text>().text;

        /// <summary>
        /// Tabs mark their selection by sprite, so tests compare the sprite name: selectedImage or
        /// unselectedImage.
        /// </summary>
        static string Sprite(string name) => Game.Obj(name).GetComponent<Image>().sprite.name;

        static AudioSource MenuMusic => Game.Obj("IntroAudio").GetComponent<AudioSource>();

        /// <summary>
        /// Weights the goods so one difference tells which prize came. A coin counts 1, a heart
        /// 1000 and any booster 100000: 50 coins add 50, three hearts 3000, one booster 100000.
        /// This only holds while the coin change stays under 1000 and the heart change under 100.
        /// </summary>
        static int Goods() => HeartUtils.getCoinCount() + 1000 * HeartUtils.getHeartCount() + 100000 *
            (HeartUtils.getFastBoosterCount() + HeartUtils.getShieldBoosterCount() + HeartUtils.getErrorBoosterCount());

        [Fact]
        public void ASongPlayedToItsEndFromTheMenuStoresMedalsBestAndTotal_TheGiftAddsItsCoins_AndTheWinningSoundPlays()
        {
            Menu();
            // Seeds the total score so the later check can see the song's score added to 100.
            DBUtils.setTrustedScore(100);
            HeartUtils.increaseFastBooster(1);
            // Coins are read before the song so the gift can be checked as a difference.
            int coins = HeartUtils.getCoinCount();
            StartSongOneEasy();
            Assert.Equal("main", Game.Scene);
            // the fast booster plays step 1 to its end; the first errors of step 2 then end the game
            Game.Do("click fastBoosterUnSelected onFastBoosterClicked", "click playButton onPlayButtonClick");
            // Waits one simulated second at a time, up to 90, for the error dialog. The loop
            // simply stops at 90, and the end dialog check then fails.
            for (int i = 0; i < 90 && !Game.Shown("errorDialog"); i++) Game.Do("wait 1");
            Game.Do("wait 1", "click endGameButton onEndGameClick", "wait 3");

            Assert.True(Game.Shown("endDialog"));
            int score = int.Parse(Game.Text("levelScore"));
            Assert.True(score > 0);
            // The completed first step is expected to give song 1 all three stars.
            Assert.Equal(3, DBUtils.getStarsCount(1));
            // The best score is stored per song and per the value CameraScript.getMsl returns, so
            // the same pair is read back.
            Assert.Equal(score, DBUtils.getMusicBest(1, CameraScript.getMsl()));
            Assert.Equal(score.ToString(), Game.Text("bestOfMe"));
            // The level's score is added to the seeded total. With a score of 240 the total
            // becomes 340.
            Assert.Equal(100 + score, DBUtils.getTrustedScore());
            Assert.True(MenuMusic.isPlaying);
            // At the end dialog the menu's audio source has switched to the winning clip.
            Assert.Equal("wining_1", MenuMusic.clip.name);

            Assert.True(Game.Shown("giftPanel"));
            Game.Do("click getRewardButton onGetRewardClick");
            // The expected gift is the last config's reward3 rather than a fixed amount, so the
            // test follows the config.
            int reward3 = ConfigData.getLastConfig().reward3;
            Assert.Equal("+" + reward3, Game.Text("RewardText"));
            // Only the gift changes coins in this test, so with 40 coins before and a reward3 of
            // 50 the balance is 90.
            Assert.Equal(coins + reward3, HeartUtils.getCoinCount());
            // Three seconds after the reward, the gift panel gives way to secondLevelDataPanel.
            Game.Do("wait 3");
            Assert.True(Game.Shown("secondLevelDataPanel"));
            Assert.False(Game.Shown("giftPanel"));
        }

        [Fact]
        public void TabsSwitchPages_TheBackKeyLeavesTheListThenClosesTheWheelThenQuits()
        {
            Menu();
            // Home is the opening page: the list is hidden and homeBg carries the selected sprite.
            Assert.False(Game.Shown("list"));
            Assert.Equal("selectedImage", Sprite("homeBg"));

            Game.Do("click listTab onListTabClicked");
            Assert.True(Game.Shown("list"));
            Assert.False(Game.Shown("home"));
            Assert.Equal("selectedImage", Sprite("listBg"));
            Assert.Equal("unselectedImage", Sprite("homeBg"));

            // the store opened over the list closes with the back key first, then the list leads home
            Game.Do("click storeTab onStoreTabClicked", "key escape");
            // bacground is the store's backdrop. Hidden here means the back key closed the store
            // while the list stayed open.
            Assert.False(Game.Shown("bacground"));
            // The second back key leaves the list, and the wait covers the page transition.
            Game.Do("key escape", "wait 1");
            Assert.True(Game.Shown("home"));
            Assert.False(Game.Shown("list"));
            // Returning home reopens the fortune wheel, so the next back key closes the wheel
            // rather than quitting.
            Assert.True(Game.Shown("fortuneWheel"));
            Game.Do("key escape");
            Assert.False(Game.Shown("fortuneWheel"));

            Game.Do("click storeTab onStoreTabClicked");
            Assert.True(Game.Shown("coinsMainPanel"));
            Assert.Equal("selectedImage", Sprite("storeBg"));
            Assert.Equal("unselectedImage", Sprite("homeBg"));
            Game.Do("click homeTab onHomeTabClicked");
            Assert.False(Game.Shown("bacground"));
            Assert.True(Game.Shown("home"));
            Assert.Equal("selectedImage", Sprite("homeBg"));

            // With nothing left open, escape on home requests a quit, which Engine.QuitRequested
            // records. The Play Games sign-out line is printed as part of it.
            Assert.False(Engine.QuitRequested);
            Game.Do("key escape");
            Assert.True(Engine.QuitRequested);
            Assert.Contains("play games: signed out", Game.Output.ToString());
        }

        [Fact]
        public void AfterALevelTheMenuOpensOnTheListWithTheNativeAd_ItsButtonOpensTheAdAndClosesIt()
        {
            Menu();
            StartSongOneEasy();
            // Leaving a level through pause and home is what makes the menu open on the list with
            // the after-level native ad.
            Game.Do("wait 1", "click pauseButton onPauseClick", "click homeButton onHomeClick", "wait 1");

            Assert.Equal("menu", Game.Scene);
            Assert.True(Game.Shown("list"));
            Assert.Equal("selectedImage", Sprite("listBg"));
            Assert.True(Game.Shown("nativeAdDialog"));
            // The after-level dialog uses imageBg, while the one opened from nativeAdBtn on home
            // uses transparentBg.
            Assert.True(Game.Shown("imageBg"));
            Assert.False(Game.Shown("transparentBg"));
            Assert.StartsWith("تبلیغ", TextIn("nativeAdDialog", "title"));
            // The printed line shows the dialog was filled from the after-level zone.
            Assert.Contains("native ad shown: YOUR_AFTER_LEVEL_NATIVE_ZONE_ID", Game.Output.ToString());

            // The OK button both reports a click on that zone and closes the dialog.
            Game.Do("click nativeAdOkBtn onOkButtonTapped");
            Assert.Contains("native ad clicked: YOUR_AFTER_LEVEL_NATIVE_ZONE_ID", Game.Output.ToString());
            Assert.False(Game.Shown("nativeAdDialog"));

            // the list's back key and back button still lead home
            Game.Do("key escape", "wait 1");
            Assert.True(Game.Shown("home"));
            // listBackBtn takes the same way home as the back key.
            Game.Do("click listTab onListTabClicked", "click listBackBtn onBackButtonClicked", "wait 1");
            Assert.True(Game.Shown("home"));
        }

        [Fact]
        public void HomeShowsTheMedalTotalsOfTheCatalogueAndTheTotalScore()
        {
            Menu();
            // Song 1's medals are written straight to storage. Home sums each kind over the
            // catalogue, so it shows 3, 2, 1 and 1.
            DBUtils.setStarsCount(1, 3);
            DBUtils.setCrownCount(1, 2);
            DBUtils.setCupCount(1, 1);
            DBUtils.setDiamondCount(1, 1);
            DBUtils.setStarsCount(999, 3); // a song not in the catalogue counts nothing
            DBUtils.setTrustedScore(1234);
            // Relaunching makes home read the stored counts and the total score afresh.
            Game.Relaunch();

            Assert.Equal("3", Game.Text("starsCount"));
            Assert.Equal("2", Game.Text("crownCount"));
            Assert.Equal("1", Game.Text("cupCount"));
            Assert.Equal("1", Game.Text("diamondCount"));
            Assert.Equal("1234", Game.Text("scoreTxt"));
        }

        [Fact]
        public void TheConfigPopupShowsItsTextUntilClosed_ThenNotAgain()
        {
            Menu();
            // The popup's text is the last config's dialog field, and it must not be empty for the
            // check to mean anything.
            Assert.True(Game.Shown("popupPanel"));
            Assert.Equal(ConfigData.getLastConfig().dialog, Game.Text("popupText"));
            Assert.NotEmpty(Game.Text("popupText"));

            // Relaunching without closing shows the popup again; only the close button marks it as
            // seen.
            Game.Relaunch();
            Assert.True(Game.Shown("popupPanel"));
            Game.Do("click popupCloseBtn onClosePopupClick");
            Assert.False(Game.Shown("popupPanel"));

            Game.Relaunch();
            // The wait gives the popup time to appear, so its absence is not just a matter of
            // timing.
            Game.Do("wait 1");
            Assert.False(Game.Shown("popupPanel"));
        }

        [Fact]
        public void TheUnlimitedHeartNoticeReplacesTheWheel_TheBackKeyLeavesIt_ItsButtonGives5000CoinsOnce()
        {
            Menu();
            // This stored flag, read on the next launch, puts the notice in place of the fortune
            // wheel.
            CryptoPrefs.SetInt("PREF_IS_UNLIMIT_HEART", 1);
            Game.Relaunch();
            Assert.True(Game.Shown("unlimitedHeartChangedPanel"));
            Assert.False(Game.Shown("fortuneWheel"));
            int coins = HeartUtils.getCoinCount();

            // The back key hides the notice without paying and is not taken as a quit.
            Game.Do("key escape");
            Assert.False(Game.Shown("unlimitedHeartChangedPanel"));
            Assert.Equal(coins, HeartUtils.getCoinCount());
            Assert.False(Engine.QuitRequested);

            // After leaving with the back key, the notice returns on relaunch, so only its button
            // settles it.
            Game.Relaunch();
            Game.Do("click unlimitedHeartBtn onUnlimitedHeartChangedPanelBtnClicked");
            Assert.False(Game.Shown("unlimitedHeartChangedPanel"));
            // The button pays 5000 coins, both in storage and in coinsCount: 120 coins become
            // 5120.
            Assert.Equal(coins + 5000, HeartUtils.getCoinCount());
            Assert.Equal((coins + 5000).ToString(), Game.Text("coinsCount"));

            // After the paid close the notice stays away, and the wheel is back in its place.
            Game.Relaunch();
            Assert.False(Game.Shown("unlimitedHeartChangedPanel"));
            Assert.True(Game.Shown("fortuneWheel"));
        }

        [Fact]
        public void TheHomeVideoGivesItsRewardThreeTimes_TheFourthIsRefusedWithACountdown()
        {
            Menu();
            // The home video gives either coins or hearts. The label's text tells which, and every
            // expectation below follows that choice.
            bool coin = Game.Text("rewardedVideoText").Contains("سکه");
            int coins = HeartUtils.getCoinCount(), hearts = HeartUtils.getHeartCount();
            for (int i = 1; i <= 3; i++)
            {
                string shown = Game.Do("click rewardedVideoBtn onRewardVideoClick", "wait 1");
                Assert.Contains("ad shown: YOUR_TAPSELL_ZONE_ID", shown);
                // Each video adds 20 coins or one heart, so after the third it is 60 coins or 3
                // hearts.
                Assert.Equal(coins + (coin ? 20 * i : 0), HeartUtils.getCoinCount());
                Assert.Equal(hearts + (coin ? 0 : i), HeartUtils.getHeartCount());
            }
            // After three videos the label becomes an mm:ss countdown and the gift box hides.
            Assert.Matches(@"^\d\d:\d\d$", Game.Text("rewardedVideoText"));
            Assert.False(Game.Shown("rewardedVideoGiftBox"));

            // A fourth press prints no ad and leaves the goods as they were after the third.
            Assert.DoesNotContain("ad shown", Game.Do("click rewardedVideoBtn onRewardVideoClick", "wait 1"));
            Assert.Equal(coins + (coin ? 60 : 0), HeartUtils.getCoinCount());
            Assert.Equal(hearts + (coin ? 0 : 3), HeartUtils.getHeartCount());

            // The limit and its countdown survive a relaunch.
            Game.Relaunch();
            Assert.Matches(@"^\d\d:\d\d$", Game.Text("rewardedVideoText"));
            Assert.DoesNotContain("ad shown", Game.Do("click rewardedVideoBtn onRewardVideoClick", "wait 1"));

            // the ninth of the day counts down in hours to the day's end
            CryptoPrefs.SetInt("PREF_NUM_OF_AD_PLAYED_IN_DAY" + AdLoader.TYPE_MAIN_PAGE, 9);
            Game.Relaunch();
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Game.Text("rewardedVideoText"));
        }

        [Fact]
        public void ASpinGivesOnePrizeAndClosesTheWheel_TheButtonCountsDown_AfterThePeriodTheWheelOpensAgain()
        {
            Menu();
            Assert.True(Game.Shown("fortuneWheel"));
            int goods = Goods();
            // a second press while the wheel turns gives nothing more
            string printed = Game.Do("click spinBtn onSpinClicked", "click spinBtn onSpinClicked", "wait 4");
            // The difference in Goods names the prize: 20, 50 or 100 coins, one heart (1000),
            // three hearts (3000) or one booster (100000). A second prize from the double press
            // would mostly give a sum outside this set, such as 20 + 50 = 70.
            int won = Goods() - goods;
            Assert.Contains(won, new[] { 20, 50, 100, 1000, 3000, 100000 });
            Assert.Contains("بردی", printed);
            Assert.False(Game.Shown("fortuneWheel"));
            // The button counts down the 24 hours from the spin, so right after it reads 23:59:ss.
            Assert.Matches(@"^23:59:\d\d$", Game.Text("fortuneWheelBtnText"));

            // During the countdown, neither the button nor a relaunch reopens the wheel.
            Game.Do("click fortuneWheelBtn onWheelBtnClicked");
            Assert.False(Game.Shown("fortuneWheel"));
            Game.Relaunch();
            Assert.False(Game.Shown("fortuneWheel"));

            // Stamps the last spin 24 hours and one second ago, 86,400,000 + 1000 ms before now.
            // The period is then over, so the wheel opens and the button shows its title again.
            long dayAgo = TimeUtils.CurrentTimeMillis() - 24L * 60 * 60 * 1000 - 1000;
            CryptoPrefs.SetString("PREF_WHEEL_LAST_SPIN_TIME", dayAgo.ToString());
            Game.Relaunch();
            Assert.True(Game.Shown("fortuneWheel"));
            Assert.Equal("چرخونه شانس", Game.Text("fortuneWheelBtnText"));
        }

        [Fact]
        public void TheLeaderboardButtonReportsTheTotalScoreAndShowsTheBoard_AHigherBoardScoreIsTakenBack()
        {
            Menu();
            // A stored total of 700 is reported to the board, and the board is shown. Both printed
            // lines carry the id and the score.
            DBUtils.setTrustedScore(700);
            Game.Relaunch();
            string shown = Game.Do("click scoreBtn onLeaderBordClick");
            Assert.Contains("score reported: YOUR_LEADERBOARD_ID 700", shown);
            Assert.Contains("leaderboards: YOUR_LEADERBOARD_ID 700", shown);
            Assert.True(Game.Shown("scoreBtn"));
            Assert.False(Game.Shown("scoreWating"));

            // The local total drops to 300 while the loaded board still holds 700. The click takes
            // the higher 700 back into storage and into scoreTxt.
            DBUtils.setTrustedScore(300);
            shown = Game.Do("click scoreBtn onLeaderBordClick");
            Assert.Contains("scores loaded: YOUR_LEADERBOARD_ID 700", shown);
            Assert.Equal(700, DBUtils.getTrustedScore());
            Assert.Equal("700", Game.Text("scoreTxt"));

            // without Play Games its download panel; back from installing it the board shows, and only once
            var installed = (string[])typeof(AndroidJavaObject).Assembly.GetType("UnityEngine.Android.Phone")
                .GetField("installedPackages", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // installedPackages is a private static array reached by reflection. Replacing its
            // first entry with none hides Play Games for one click, and the finally restores it
            // even if the click throws.
            installed[0] = "none";
            try { Game.Do("click scoreBtn onLeaderBordClick"); }
            finally { installed[0] = "com.google.android.play.games"; }
            Assert.True(Game.Shown("downloadGooglePlayPanel"));
            Game.Do("click downloadGPSBtn onDownloadGPSClicked");
            // The first resume after the download button shows the board and the second does not,
            // so the pending request is used only once.
            foreach (bool boardShown in new[] { true, false })
            {
                // The output's length is taken before each resume, so only the lines printed by
                // that resume are searched.
                int printed = Game.Output.ToString().Length;
                Engine.ApplicationPause(false);
                Assert.Equal(boardShown, Game.Output.ToString().Substring(printed).Contains("leaderboards: "));
            }

            // song 1's board comes with the server's list
            DBUtils.setMusicBest(1, 12, new MusicItemWrapper().msl);
            // With a best of 12 stored for song 1, the song page's more button prints song 1's
            // board with the player at first place.
            Game.Do("click listTab onListTabClicked", "wait 1", "click _start_button onStartBtnClicked", "wait 1");
            Assert.Contains("leaderboard board_song_1: 1. you 12", Game.Do("click moreBtn onMoreDetailsClicked"));
        }

        [Fact]
        public void RateOpensTheStorePage_InstagramOpensItsPage_TheHomeNativeAdOpensOnAClearBackground()
        {
            Menu();
            string shown = Game.Do("click rateBtn onRateBtnClicked", "click instaBtn onInstaClick");
            // Rating starts an EDIT intent on a store details page, and the Instagram button opens
            // a URL.
            Assert.Contains("start activity: Intent { act=android.intent.action.EDIT dat=bazaar://details?id=", shown);
            Assert.Contains("open url: https://www.instagram.com/", shown);

            Game.Do("click nativeAdBtn onNativeAdBtnClicked");
            Assert.True(Game.Shown("nativeAdDialog"));
            Assert.True(Game.Shown("transparentBg"));
            Assert.False(Game.Shown("imageBg"));
            // The home dialog's title is the same text as the label on its button.
            Assert.Equal(Game.Text("nativeAdBtnText"), TextIn("nativeAdDialog", "title"));
        }

        [Fact]
        public void TheMenuPlaysItsMusicAcrossTabs_StartingASongStopsIt()
        {
            Menu();
            Assert.True(MenuMusic.isPlaying);
            // The clip is kept so a reference check can show that switching tabs leaves the same
            // clip playing.
            var clip = MenuMusic.clip;
            Assert.StartsWith("intro_", clip.name);

            Game.Do("click listTab onListTabClicked", "wait 1", "click homeTab onHomeTabClicked");
            Assert.True(MenuMusic.isPlaying);
            Assert.Same(clip, MenuMusic.clip);

            // Pressing a song's start button already stops the menu music, before any level is
            // chosen.
            Game.Do("click listTab onListTabClicked", "click _start_button onStartBtnClicked");
            Assert.False(MenuMusic.isPlaying);
            Game.Do("click easyBtn onEasySelected", "wait 4");
            Assert.Equal("main", Game.Scene);
            Assert.False(MenuMusic.isPlaying);
        }
    }
}
