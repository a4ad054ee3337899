/*
 * Drives the whole game through host commands to check the in-song rules. Each test starts song 1
 * through StartSong: it launches a returning player, runs a setup that stores coins, boosters or
 * config changes, and picks a level from the list. Until then moves time forward frame by frame,
 * and when asked it taps lanes where a live circle sits over the button. The tests then check UI
 * texts, coin, heart and booster counts, audio state and Time.timeScale. StartSong must come first
 * because its launch resets the game's statics and copies the returning player's data folder.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace RhythmGame.Tests
{
    // Playing a song: misses and the error dialog, steps and medals, pause, boosters.
    public class GameRulesTests
    {
        /// <summary>
        /// Looked up on every use rather than cached, so each read finds whichever CameraScript the
        /// current scene holds.
        /// </summary>
        static CameraScript Cam => Game.Find<CameraScript>();
        /// <summary>
        /// Joins the count label and the limit label, so a reading such as "1/3" means one error
        /// against a limit of 3; the tests compare this string rather than numbers.
        /// </summary>
        static string Errors => Game.Text("errorCountText") + Game.Text("errorMaxCountText");
        /// <summary>
        /// Medals are what RewardsCanvasScript.getLevelCount reports for the running song.
        /// </summary>
        static int Medals => Game.Find<RewardsCanvasScript>().getLevelCount();

        // a returning player (set up first) starts the bundled song 1 from the list at a level
        static void StartSong(string level, Action setup = null)
        {
            // The launch must come before setup: it resets the statics and gives a fresh copy of
            // the returning player's folder, so anything stored before it would land in the
            // previous test's folder.
            Game.ReturningLaunch();
            // Setup runs in the menu before the list opens, so what it stores exists before the
            // game scene loads.
            setup?.Invoke();
            // The level argument is a whole click command, such as "easyBtn onEasySelected"; the
            // waits let the list fill, the level dialog open and the main scene load.
            Game.Do("click listTab onListTabClicked", "wait 2", "click _start_button onStartBtnClicked", "wait 1", "click " + level, "wait 3");
            // Fails here if the level did not start, for example when it is locked and the menu
            // stays active.
            Assert.Equal("main", Game.Scene);
        }

        // the config as the game stores it when the server sends it, with one change
        static void Config(Action<ConfigData> change)
        {
            // Reads the stored config, applies the one change and saves it back as JSON, the same
            // form in which the game stores the server's config.
            var config = ConfigData.getLastConfig();
            change(config);
            ConfigData.saveConfig(JsonUtility.ToJson(config));
        }

        // runs the game until the condition holds; a player who plays along taps the lane where a circle still shows (a hit one turns clear) over the button
        static void Until(Func<bool> done, bool play = false)
        {
            // The budget is 300 * 30 = 9000 frames past the current one; a condition not met by
            // then fails the test instead of looping forever.
            for (int end = Time.frameCount + 300 * 30; !done(); )
            {
                Assert.True(Time.frameCount < end, "timed out");
                // With play set, this takes the first of Button1 to Button6 whose collider area
                // overlaps a Circle-tagged object with sprite alpha above 0, so a circle already
                // hit is not tapped again; with play false it stays null.
                var lane = !play ? null : Enumerable.Range(1, 6).Select(i => Game.Obj("Button" + i)?.GetComponent<BoxCollider2D>()).FirstOrDefault(b => b != null &&
                    Physics2D.OverlapAreaAll(b.bounds.min, b.bounds.max).Any(c => c.tag == "Circle" && c.GetComponent<SpriteRenderer>().color.a > 0));
                // Without a lane to tap, a 0.03 second wait moves the frames on, so circles pass
                // untouched and count as errors.
                Game.Do(lane != null ? "tap " + lane.name : "wait 0.03");
            }
        }

        /// <summary>
        /// Plays along until the song's audio time reaches the given second; the medal checks use
        /// it to stop just before and just after a medal.
        /// </summary>
        static void PlayUntilAudio(float seconds) => Until(() => Cam.audioSource.time >= seconds, true);

        /// <summary>
        /// With 100 coins and a video chance of 0, the first resume costs 40 and leaves 60. The
        /// second asks 80, which 60 cannot pay, so the coin store opens over the error dialog.
        /// </summary>
        [Fact]
        public void MissesAndEmptyTapsCountErrors_PastTheLimitTheErrorDialog_ResumeCosts40Then80_TooFewCoinsOpenTheCoinStore()
        {
            StartSong("easyBtn onEasySelected", () => { HeartUtils.increaseCoin(100); Config(c => c.percentOfShowAddInError = 0); });
            Game.Do("click playButton onPlayButtonClick");
            // Waits for the starter circle to go, so the song is running before the empty tap.
            Until(() => !Game.Shown("StarterCircle"));
            Assert.Equal("0/3", Errors);
            // A tap on a lane with no circle counts as one error.
            Game.Do("tap Button1");
            Assert.Equal("1/3", Errors);

            // With no play along, missed circles raise the count until it passes the limit, at
            // 4/3.
            Until(() => Game.Shown("errorDialog"));
            Assert.Equal("4/3", Errors);
            Assert.False(Cam.audioSource.isPlaying);
            Assert.Equal("تا این مرحله فقط می تونستی 3 بار اشتباه کنی", Game.Text("textOfErrorDialog"));
            Assert.False(Game.Shown("bottunPanel"));
            // The cost text and the resume buttons are read after a one-second wait.
            Game.Do("wait 1");
            Assert.Equal("-40", Game.Text("errorHeartCountText"));
            // A chance of 0 percent leaves the video resume hidden.
            Assert.False(Game.Shown("videoResumeButtonpanel"));

            // Paying resumes the song: 100 - 40 = 60 coins are left and the error count starts
            // again from 0.
            Game.Do("click resumeButtonpanel onResumeInErrorClick");
            Assert.Equal(60, HeartUtils.getCoinCount());
            Assert.False(Game.Shown("errorDialog"));
            Assert.Equal("0/3", Errors);
            Until(() => Cam.audioSource.isPlaying);

            // The next overflow doubles the price to 80.
            Until(() => Game.Shown("errorDialog"));
            Game.Do("wait 1");
            Assert.Equal("-80", Game.Text("errorHeartCountText"));
            Game.Do("click resumeButtonpanel onResumeInErrorClick");
            // 60 coins cannot pay 80, so nothing is taken, the coin store opens and the error
            // dialog stays.
            Assert.Equal(60, HeartUtils.getCoinCount());
            Assert.True(Game.Shown("coinsMainPanel"));
            Assert.True(Game.Shown("errorDialog"));
        }

        /// <summary>
        /// A chance of 101 percent shows the video resume at the cost of 40, and that resume takes
        /// no coins. At 80 and 160 only the coin resume shows. Once the limit is passed again,
        /// neither resume shows and the end button opens the end dialog.
        /// </summary>
        [Fact]
        public void VideoResumeOnlyAtCost40ByTheConfigsChance_ResumeHiddenPast160_EndLeavesTheGame()
        {
            StartSong("easyBtn onEasySelected", () => { HeartUtils.increaseCoin(1000); Config(c => c.percentOfShowAddInError = 101); });
            Game.Do("click playButton onPlayButtonClick");
            Until(() => Game.Shown("errorDialog"));
            Game.Do("wait 1");
            Assert.True(Game.Shown("videoResumeButtonpanel"));
            // The ad appears in the host output as "ad shown".
            Game.Do("click videoResumeButtonpanel onResumeWithVideoClicked", "wait 0.2");
            Assert.Contains("ad shown", Game.Output.ToString());
            Assert.False(Game.Shown("errorDialog"));
            Assert.Equal(1000, HeartUtils.getCoinCount());
            Assert.Equal("0/3", Errors);

            // Each pass overflows the limit again and pays, so 1000 - 80 - 160 = 760 coins remain.
            foreach (var cost in new[] { 80, 160 })
            {
                Until(() => Game.Shown("errorDialog"));
                Game.Do("wait 1");
                Assert.Equal("-" + cost, Game.Text("errorHeartCountText"));
                Assert.False(Game.Shown("videoResumeButtonpanel"));
                Game.Do("click resumeButtonpanel onResumeInErrorClick");
            }
            Assert.Equal(1000 - 80 - 160, HeartUtils.getCoinCount());
            // After the 160 resume the dialog offers no resume at all, only the end button.
            Until(() => Game.Shown("errorDialog"));
            Game.Do("wait 1");
            Assert.False(Game.Shown("resumeButtonpanel"));
            Assert.False(Game.Shown("videoResumeButtonpanel"));
            Game.Do("click endGameButton onEndGameClick", "wait 1");
            Assert.True(Game.Shown("endDialog"));
        }

        /// <summary>
        /// On easy with the shield chosen and play along, medals come near 23.5 and 47 audio
        /// seconds, and the third comes at step 2. Step 2 raises the pitch to 1.3, the speed past 7
        /// and the limit to 5. At step 5 the description asks whether to go on, and going on keeps
        /// the music playing.
        /// </summary>
        [Fact]
        public void EasyStarsAt30And60PercentAndAtStep1sEnd_NextStepFaster_AfterTheLastStepTheCircleAsksToGoOn()
        {
            StartSong("easyBtn onEasySelected", () => HeartUtils.increaseShieldBooster(2));
            Game.Do("click shieldBoosterButton onShieldBoosterClicked", "click playButton onPlayButtonClick");
            // The first medal falls between audio 23 and 24 seconds; these checks sit on either
            // side of it.
            PlayUntilAudio(23);
            Assert.Equal(0, Medals);
            PlayUntilAudio(24);
            Assert.Equal(1, Medals);
            // The second medal falls between 46.5 and 47.5 seconds.
            PlayUntilAudio(46.5f);
            Assert.Equal(1, Medals);
            PlayUntilAudio(47.5f);
            Assert.Equal(2, Medals);
            // Reaching step 2 gives the third medal at once.
            Until(() => Cam.step == 2, true);
            Assert.Equal(3, Medals);
            // Compared to three decimal places, as the pitch is a float.
            Assert.Equal(1.3f, Cam.audioSource.pitch, 3);
            Assert.True(Cam.speed > 7);
            Assert.Equal("0/5", Errors);

            // Playing on to the end of the last step shows the description, with the play button
            // and the end circle image.
            Until(() => Game.Shown("description"), true);
            Assert.Equal(5, Cam.step);
            Assert.Equal(6, Medals);
            Assert.Contains("ادامه میدی؟", Game.Text("description"));
            Assert.True(Game.Shown("playButton") && Game.Shown("endGameCircleImage"));
            // Going on from the description restarts the music, and the shield count is 1: one of
            // the two was spent at the first play.
            Game.Do("click playButton onPlayButtonClick", "wait 1");
            Assert.False(Game.Shown("description"));
            Assert.True(Cam.audioSource.isPlaying);
            Assert.Equal(1, HeartUtils.getShieldBoosterCount());
        }

        /// <summary>
        /// A stored best of 345 shows in the pause dialog beside the current score. Resume counts
        /// 3, 2, 1 while the audio stays still. Restart takes one heart and sets the score to 0,
        /// and home opens the menu without taking another.
        /// </summary>
        [Fact]
        public void PauseShowsScoreAndBest_ResumeCountsDown_RestartTakesAHeart_HomeOpensTheMenu()
        {
            // Stores 345 as song 1's best score, with the msl of a new MusicItemWrapper.
            StartSong("easyBtn onEasySelected", () => DBUtils.setMusicBest(1, 345, new MusicItemWrapper().msl));
            Game.Do("click playButton onPlayButtonClick");
            PlayUntilAudio(12);
            Game.Do("click pauseButton onPauseClick");
            Assert.True(Game.Shown("pauseDialog"));
            Assert.NotEqual(0, Cam.scoreScript.getScoreNum());
            Assert.Equal(Cam.scoreScript.getScoreNum().ToString(), Game.Text("pauseCurrentScore"));
            Assert.Equal("345", Game.Text("pauseMyBestScore"));
            // The audio time at the pause, which the countdown must leave unchanged.
            float paused = Cam.audioSource.time;

            Game.Do("click resumeButton onResumeClick");
            Assert.False(Game.Shown("pauseDialog"));
            // At 0.8, 1.6 and 2.4 seconds after resume the counter reads 3, 2 and 1, and the audio
            // time still equals the paused one.
            foreach (var count in new[] { "3", "2", "1" })
            {
                Game.Do("wait 0.8");
                Assert.Equal(count, Game.Text("numberText"));
                Assert.Equal(paused, Cam.audioSource.time);
            }
            // 1.5 seconds later the countdown is over and the audio has moved past the paused
            // time.
            Game.Do("wait 1.5");
            Assert.False(Game.Shown("StarterCircle"));
            Assert.True(Cam.audioSource.time > paused);

            // Read now, after the song's own heart is spent, so only the restart's cost is
            // measured.
            int hearts = HeartUtils.getHeartCount();
            Game.Do("click pauseButton onPauseClick", "click restartButton onRestartClickInPause", "wait 1");
            Assert.Equal(hearts - 1, HeartUtils.getHeartCount());
            Assert.True(Game.Shown("playButton"));
            Assert.Equal(0, Cam.scoreScript.getScoreNum());

            // Going home keeps the count at hearts - 1.
            Game.Do("click pauseButton onPauseClick", "click homeButton onHomeClick", "wait 1");
            Assert.Equal("menu", Game.Scene);
            Assert.Equal(hearts - 1, HeartUtils.getHeartCount());
        }

        /// <summary>
        /// The back key pauses the game. With one heart left, which the song start spends, restart
        /// finds none and opens the heart store in the main scene. Back closes the store and shows
        /// the pause dialog again.
        /// </summary>
        [Fact]
        public void BackKeyPauses_AfterTheLastHeartRestartOpensTheHeartStore_BackKeyClosesIt()
        {
            // Leaves exactly one heart before the song starts.
            StartSong("easyBtn onEasySelected", () => { while (HeartUtils.getHeartCount() > 1) HeartUtils.decreaseHeart(); });
            Game.Do("click playButton onPlayButtonClick", "wait 2", "key escape");
            Assert.True(Game.Shown("pauseDialog"));
            Game.Do("click restartButton onRestartClickInPause", "wait 1");
            Assert.Equal("main", Game.Scene);
            Assert.True(Game.Shown("heartMainPanel"));
            // The count stays at 0, as the store opens instead of a restart.
            Assert.Equal(0, HeartUtils.getHeartCount());
            Game.Do("key escape");
            Assert.False(Game.Shown("heartMainPanel"));
            Assert.True(Game.Shown("pauseDialog"));
        }

        /// <summary>
        /// With errorBoosterCount set to 5 and no error booster owned, the button opens the booster
        /// store. With 2 owned, choosing it raises the limit from 3 to 3 + 5 = 8 and choosing again
        /// undoes it. Starting with it chosen spends one and hides the booster panel.
        /// </summary>
        [Fact]
        public void BoosterUsedIsCountedDown_NoneOwnedOpensTheBoosterStore_ErrorBoosterRaisesTheLimitByTheConfigsCount()
        {
            StartSong("easyBtn onEasySelected", () => Config(c => c.errorBoosterCount = 5));
            Game.Do("click errorBoosterButton onErrorBoosterClicked");
            Assert.True(Game.Shown("boosterMainPanel"));
            Assert.False(Game.Shown("errorBoosterSelected"));
            // Back from the store returns to the game without opening the heart dialog.
            Game.Do("click backItem onBackClickedInStore");
            Assert.False(Game.Shown("heartDialog"));

            HeartUtils.increaseErrorBooster(2);
            // The count label follows the owned count without a relaunch.
            Assert.Equal("2", Game.Text("errorBoosterCount"));
            Game.Do("click errorBoosterButton onErrorBoosterClicked");
            // 3 + 5 = 8, the limit raised by the config's count.
            Assert.Equal("0/8", Errors);
            Game.Do("click errorBoosterButton onErrorBoosterClicked");
            Assert.Equal("0/3", Errors);
            // Chosen a third time and played, so one of the two is spent and 1 remains.
            Game.Do("click errorBoosterButton onErrorBoosterClicked", "click playButton onPlayButtonClick");
            Assert.False(Game.Shown("boostersBtnPanel"));
            Assert.Equal(1, HeartUtils.getErrorBoosterCount());

            Until(() => Game.Shown("errorDialog"));
            // The dialog opens at 9, the first count past 8.
            Assert.Equal("9/8", Errors);
        }

        /// <summary>
        /// A single shield is spent at play and shows an in-game button. Pressing it shows the
        /// effect for about 5 audio seconds, and during that time errors stay at 1/3 while the
        /// score grows. Fast is offered only on easy: it runs step 1 at time scale 20 and counts no
        /// errors.
        /// </summary>
        [Fact]
        public void ShieldStopsErrorsFor5Seconds_FastOnlyOnEasyRunsStep1FastWithoutErrors()
        {
            StartSong("easyBtn onEasySelected", () => HeartUtils.increaseShieldBooster(1));
            Game.Do("click shieldBoosterButton onShieldBoosterClicked", "click playButton onPlayButtonClick");
            Assert.Equal(0, HeartUtils.getShieldBoosterCount());
            Assert.True(Game.Shown("inGameShiledBtn"));
            Until(() => Errors == "1/3");
            Game.Do("click inGameShiledBtn onInGameShiledClicked");
            Assert.True(Game.Shown("shieldBoosterEffect"));
            Assert.False(Game.Shown("inGameShiledBtn"));
            float start = Cam.audioSource.time;
            Until(() => !Game.Shown("shieldBoosterEffect"));
            // Measured in audio seconds, with 4.9 to 5.2 allowed for the steps of 0.03 seconds.
            Assert.InRange(Cam.audioSource.time - start, 4.9f, 5.2f);
            Assert.Equal("1/3", Errors);
            Assert.NotEqual(0, Cam.scoreScript.getScoreNum());
            Until(() => Errors == "2/3");

            // leaving during the fast step gives the next game the normal time back
            StartSong("easyBtn onEasySelected", () => HeartUtils.increaseFastBooster(2));
            // Each of the two plays spends a fast booster, and the restart from pause puts
            // Time.timeScale back to 1 before the second play.
            Game.Do("click fastBoosterUnSelected onFastBoosterClicked", "click playButton onPlayButtonClick",
                "click pauseButton onPauseClick", "click restartButton onRestartClickInPause", "wait 1");
            Assert.Equal(1f, Time.timeScale);
            Game.Do("click fastBoosterUnSelected onFastBoosterClicked", "click playButton onPlayButtonClick");
            Assert.Equal(0, HeartUtils.getFastBoosterCount());
            Assert.True(Game.Shown("boosterBg"));
            // Step 1 runs at a time scale of 20. At step 2 it is back to 1, with no errors
            // counted, 3 medals given and the booster background gone.
            Assert.Equal(20f, Time.timeScale);
            Until(() => Cam.step == 2);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("0/5", Errors);
            Assert.Equal(3, Medals);
            Assert.False(Game.Shown("boosterBg"));

            // Three stars on song 1 open medium, where the fast booster is neither offered nor
            // counted even though one is owned.
            StartSong("mediumBtn onMeduimSelected", () => { DBUtils.setStarsCount(1, 3); HeartUtils.increaseFastBooster(1); });
            Assert.False(Game.Shown("fastBoosterSelected") || Game.Shown("fastBoosterUnSelected"));
            Assert.False(Game.Shown("fastBoosterCount"));
        }
    }
}
