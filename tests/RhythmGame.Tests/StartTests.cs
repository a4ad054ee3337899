/*
 * Checks a first launch. It goes straight into the main scene as the tutorial, with 15 hearts and
 * song 1 stored, and after leaving through pause and home, a relaunch opens the menu.
 */
using UnityEngine;
using Xunit;

namespace RhythmGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchPlaysTheTutorialWithFifteenHeartsAndSongOneThenTheMenuOpens()
        {
            Game.FirstLaunch();
            Assert.Equal("main", Game.Scene);
            Assert.True(CameraScript.getIsTutorial());
            Assert.Equal(15, HeartUtils.getHeartCount());
            Assert.Contains(DBUtils.getDbMusic(), m => m.id == 1);

            Game.Do("click pauseButton onPauseClick", "click homeButton onHomeClick", "wait 1");
            Game.Relaunch();
            Assert.Equal("menu", Game.Scene);
        }
    }
}
