using System.Linq;
using UnityEngine;
using Xunit;

namespace RhythmGame.Tests
{
    public class PlayTests
    {
        static CameraScript Cam => Game.Find<CameraScript>();
        static int Score => int.Parse(Game.Find<InGameTotalScoreScript>().scoreText.text);
        static float SongTime => Cam.audioSource.time;

        /// <summary>From the menu as a player: the list tab, song 1's start button, a level, then play.</summary>
        static void PlaySongOne(string level, int stars = 0)
        {
            Game.ReturningLaunch();
            DBUtils.setStarsCount(1, stars);
            Game.Do("click listTab onListTabClicked", "wait 1", "click _start_button onStartBtnClicked", "wait 1",
                "click " + level, "wait 3");
            Assert.Equal("main", Game.Scene);
            Game.Do("click playButton onPlayButtonClick");
        }

        /// <summary>
        /// One frame of play: once the first circle not yet hit falls below y (2 points above -1.6, 1
        /// below), taps its lane and gives the points added (progress: its progress circle was on it).
        /// </summary>
        static int? Step(float y, out bool progress)
        {
            progress = false;
            var circle = GameObject.FindGameObjectsWithTag("Circle").FirstOrDefault(c =>
                c.transform.Find("overlayCircle").gameObject.activeSelf && c.transform.position.y < y && c.transform.position.y > -4);
            if (circle == null || Cam.isPaused)
            {
                Game.Do("wait 0.03");
                return null;
            }
            var marker = Game.Obj("ProgressCircle(Clone)");
            progress = marker != null && marker.transform.position == circle.transform.position;
            int before = Score;
            Game.Do("tap Button" + CameraScript.getColumnNumByPosiyionFromRight(circle.transform.position));
            return Score - before;
        }

        static int Hit(float y, out bool progress)
        {
            for (int frame = 0; frame < 3000; frame++)
            {
                int? points = Step(y, out progress);
                if (points != null) return points.Value;
            }
            throw new Xunit.Sdk.XunitException("no circle came");
        }

        static int Hit(float y) => Hit(y, out _);

        /// <summary>Hits every circle high until the song reaches the given second.</summary>
        static void HitAllUntil(float seconds)
        {
            while (SongTime < seconds) Step(0, out _);
        }

        [Fact]
        public void TutorialStopsAtTheFirstCircleWithItsHintATapOnTheLitLaneGoesOnAndTheEndShowsTheStars()
        {
            Game.FirstLaunch();
            Game.Do("click playButton onPlayButtonClick", "wait 8.5");
            Assert.Contains("روی مستطیل روشن شده بزنید", Game.Text("hintText"));
            Assert.Equal(Game.Obj("Button1").transform.position.x, Game.Obj("selectedMask").transform.position.x, 2);
            var circle = GameObject.FindWithTag("Circle");
            float y = circle.transform.position.y;

            // a tap in the hint's first second, or on another lane, does not go on
            Game.Do("tap Button1", "wait 1", "tap Button2", "wait 0.5");
            Assert.True(Game.Shown("tutorialCanvas"));
            Assert.Equal(y, circle.transform.position.y);
            Assert.Equal(0, Score);

            Game.Do("tap Button1", "wait 0.5");
            Assert.False(Game.Shown("tutorialCanvas"));
            Assert.Equal(1, Score);
            Assert.True(circle.transform.position.y < y);

            // the first long circle stops it again; a tap on the lit lane goes on to the end
            Game.Do("wait 55");
            Assert.Contains("نگه دارید", Game.Text("hintText"));
            Game.Do("wait 1", "tap Button1", "wait 20");
            Assert.True(Game.Shown("endDialog"));
            Assert.True(Game.Find<EndDialogScript>().animator.GetBool("3stars"));
            Assert.Equal(3, DBUtils.getStarsCount(1));
            Assert.Equal(Score.ToString(), Game.Text("levelScore"));
        }

        // song 1 from the menu on easy
        [Fact]
        public void SongOnEasyScoresHitsByPlaceAndProgressCircleRecoloursTheLinesAndDialogsShowTheTotal()
        {
            PlaySongOne("easyBtn onEasySelected");
            Assert.Equal(2, Hit(0));
            Assert.Equal(1, Hit(-1.8f));
            bool progress = false;
            int points = 0;
            while (!progress) points = Hit(0, out progress);
            Assert.Equal(2 * 13, points);

            // at the first colour change (30.666 s) the lines take the next game colour
            var lines = Cam.lines;
            HitAllUntil(30.3f);
            var before = lines.color;
            var colour = ColorUtils.getCurrentGameColor().id;
            HitAllUntil(30.9f);
            Assert.NotEqual(before, lines.color);
            Assert.NotEqual(colour, ColorUtils.getCurrentGameColor().id);
            Assert.Equal(ColorUtils.getCurrentGameColor().lines, lines.color);

            // a base beat pulses the circles that listen, not one whose object was switched off
            var circles = GameObject.FindGameObjectsWithTag("Circle");
            var off = circles[0];
            Assert.NotNull(off.GetComponent<Animation>()["changeSizeAnim"]);
            off.SetActive(false);
            HitAllUntil(32.9f);
            Assert.True(circles[1].GetComponent<Animation>().IsPlaying("changeSizeAnim"));
            Assert.False(off.GetComponent<Animation>().IsPlaying("changeSizeAnim"));
            off.SetActive(true);

            Game.Do("click pauseButton onPauseClick");
            Assert.Equal(Score.ToString(), Game.Text("pauseCurrentScore"));
            Game.Do("click resumeButton onResumeClick", "wait 4");

            // past the first star, misses open the error dialog; its end shows the end dialog
            Game.Do("wait 8");
            Assert.True(Game.Shown("errorDialog"));
            Game.Do("click endGameButton onEndGameClick", "wait 2.5");
            Assert.True(Game.Shown("endDialog"));
            Assert.Equal(Score.ToString(), Game.Text("levelScore"));
        }

        // medium's bonus, through the whole first step into the second
        [Fact]
        public void SongOnMediumAddsTwoToEachHitAndOneMoreInTheNextStep()
        {
            PlaySongOne("mediumBtn onMeduimSelected", 3);
            Assert.Equal(2 + 2, Hit(0));
            Assert.Equal(1 + 2, Hit(-1.8f));
            HitAllUntil(77.5f);
            Game.Do("wait 5");
            Assert.Equal(2, Cam.step);
            Assert.Equal(2 + 2 + 1, Hit(0));
        }
    }
}
