/*
 * Checks the menu's song list from start to end. Each test launches a returning player and opens
 * the list tab, then reads the list through Items. Items turns each active child of the content
 * object into a title, "header", "ad" or the waiting text. Act sends the host commands and fails
 * whenever the output reports something not found. Server titles come from the shipped list file,
 * so expected orders follow that file. Items are reached by path under MyListItemN, where N is the
 * item's place in the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace RhythmGame.Tests
{
    /// <summary>The song list, downloads, previews, locks and starting a song.</summary>
    public class ListTests
    {
        /// <summary>
        /// Paths inside the list items. Item 0 is the bundled song 1 and item 1 the header, which
        /// the scroll check measures. The names S101 to S105 are the paths for items 2 to 6.
        /// </summary>
        const string Song1 = "MyListItem0/_musicItemPanel/", S101 = "MyListItem2/_musicItemPanel/", S102 = "MyListItem3/_musicItemPanel/",
            S103 = "MyListItem4/_musicItemPanel/", S104 = "MyListItem5/_musicItemPanel/", S105 = "MyListItem6/_musicItemPanel/";
        /// <summary>
        /// The level dialog's text while medium and hard are both locked; CupNeed, its second line
        /// alone, is shown once medium is open.
        /// </summary>
        const string BothNeeds = "برای باز شدن »متوسط« به سه ستاره نیاز دارید.\nبرای باز شدن »سخت« به یک کاپ نیاز داردید.";
        const string CupNeed = "برای باز شدن »سخت« به یک کاپ نیاز داردید.";

        static void OpenList()
        {
            Game.ReturningLaunch();
            Act("click listTab onListTabClicked", "wait 1");
        }

        static string Act(params string[] commands)
        {
            string printed = Game.Do(commands);
            // Any "not found" in the output means a command named an object or method that is not
            // there; Game.Do checks only for exceptions, so this catches the rest.
            Assert.DoesNotContain("not found", printed);
            return printed;
        }

        /// <summary>What each list item shows, top to bottom: a song's title, the header, an ad or the waiting text.</summary>
        static List<string> Items()
        {
            var shown = new List<string>();
            // Walks the content's children in order and skips inactive ones; part gives a child
            // only when it is active in the hierarchy.
            foreach (Transform item in Game.Obj("content").transform)
            {
                if (!item.gameObject.activeSelf) continue;
                Func<string, GameObject> part = p => item.Find(p) is Transform t && t.gameObject.activeInHierarchy ? t.gameObject : null;
                // The first active panel decides the item: a song panel gives its title, else the
                // header, else the ad, else the waiting panel's text, such as the retry text.
                if (part("_musicItemPanel") != null) shown.Add(part("_musicItemPanel/_title").GetComponent<UnityEngine.UI.Text>().text);
                else if (part("_not_downloade_header") != null) shown.Add("header");
                else if (part("_adPanel") != null) shown.Add("ad");
                else shown.Add(part("_waitingPanel/_waitingPanel_text").GetComponent<UnityEngine.UI.Text>().text);
            }
            return shown;
        }

        // the server's songs but the bundled song 1, which stays in the catalogue alone
        static IEnumerable<string> ServerTitles() => JsonHelper.FromJson<MusicItemWrapper>(File.ReadAllText(
                Path.Combine(AppContext.BaseDirectory, "levels/music-levels.example/api/e/list.css")))
            .Where(m => m.id != 1).Select(m => m.title.Split('-')[0].Trim());

        /// <summary>
        /// The part of the title before the first '-', trimmed, as the list shows it; Single fails
        /// if song 1 is missing or listed twice.
        /// </summary>
        static string Song1Title => DBUtils.getDbMusic().Single(m => m.id == 1).title.Split('-')[0].Trim();

        static void Download101()
        {
            // The one-second wait lets the download finish, after which the start button replaces
            // the download button.
            Act("click " + S101 + "_download_button onDownloadClik", "wait 1");
            Assert.True(Game.Shown(S101 + "_start_button"));
        }

        /// <summary>
        /// After one game and a return home, the list shows song 1, the header, the server songs
        /// and an ad, and the down counter reads 8. Scrolling down brings the header's top into
        /// view, with 80 units of leeway.
        /// </summary>
        [Fact]
        public void SongListShowsTheCatalogueTheHeaderTheServerSongsAndAnAdAndScrollsDownToTheHeader()
        {
            OpenList();
            // after a game the list's native ads are loaded and the menu opens in the list
            Act("click " + Song1 + "_start_button onStartBtnClicked", "click easyBtn onEasySelected", "wait 4");
            Assert.Equal("main", Game.Scene);
            Act("click pauseButton onPauseClick", "click homeButton onHomeClick", "wait 2");
            Assert.Equal("menu", Game.Scene);

            var expected = new List<string> { Song1Title, "header" };
            expected.AddRange(ServerTitles());
            expected.Add("ad");
            Assert.Equal(expected, Items());
            Assert.Equal("8", Game.Text("ScrolDownButtonText"));
            Assert.False(Game.Shown("ScrolUpButton"));

            Act("click ScrolDownButton onScrollDownClicked", "wait 1");
            // A positive content y means the list has scrolled down, since y 0 shows the content's
            // top.
            float y = Game.Obj("content").transform.localPosition.y;
            // An item placed below the content's top has a negative anchoredPosition.y, so its
            // negation is the header's distance from that top.
            float headerTop = -Game.Obj("MyListItem1").GetComponent<RectTransform>().anchoredPosition.y;
            Assert.True(y > 0);
            // The header's top must lie between 80 units above the viewport's top edge and 80
            // units above its bottom edge.
            Assert.InRange(headerTop, y - 80, y + Game.Obj("viewport").GetComponent<RectTransform>().rect.height - 80);
            Assert.True(Game.Shown("ScrolUpButton"));
            Assert.False(Game.Shown("ScrolDownButton"));
        }

        /// <summary>
        /// With the server down, the list shows only song 1 and the retry text and hides the down
        /// button; once the server is up again, retry fills the list as usual.
        /// </summary>
        [Fact]
        public void SongListWithTheServerDownShowsRetryAndRetryFillsIt()
        {
            Game.ReturningLaunch();
            // Stopped after the launch, which starts the server, so only the list request fails.
            Game.ServerUp(false);
            Act("click listTab onListTabClicked", "wait 1");
            Assert.Equal(new List<string> { Song1Title, "تلاش مجدد" }, Items());
            Assert.False(Game.Shown("ScrolDownButton"));

            Game.ServerUp(true);
            Act("click _waitingPanel_retry onRetryClicked", "wait 1");
            Assert.Equal(new[] { Song1Title, "header" }.Concat(ServerTitles()).ToList(), Items());
            Assert.Equal("8", Game.Text("ScrolDownButtonText"));
        }

        /// <summary>
        /// A download shows 0% at once and 10% one 0.03 second step later. After a second the start
        /// button shows, and the metadata, preview and music files of song 101 exist.
        /// </summary>
        [Fact]
        public void DownloadGoesThroughItsProgressAndEndsPlayableWithItsFiles()
        {
            OpenList();
            Act("click " + S101 + "_download_button onDownloadClik");
            Assert.Equal("0%", Game.Text(S101 + "lockText"));
            Assert.False(Game.Shown(S101 + "_download_button"));
            Act("wait 0.03");
            Assert.Equal("10%", Game.Text(S101 + "lockText"));

            Act("wait 1");
            Assert.True(Game.Shown(S101 + "_start_button"));
            Assert.False(Game.Shown(S101 + "lockText"));
            // The down counter drops from 8 to 7 once 101 is downloaded.
            Assert.Equal("7", Game.Text("ScrolDownButtonText"));
            var song = DBUtils.getDbMusic().Single(m => m.id == 101);
            Assert.True(File.Exists(DownloadHelper.getMusicMetadataFullPath(song)));
            Assert.True(File.Exists(DownloadHelper.getMusicPreviewFileFullPath(song)));
            Assert.True(new FileInfo(DownloadHelper.getMusicFileFullPath(song)).Length > 44);

            // the next launch lists it first among the downloaded songs, above the header
            Game.Relaunch();
            Act("click listTab onListTabClicked", "wait 1");
            // After a relaunch the downloaded song comes first, ahead of song 1 and the header.
            Assert.Equal(new[] { ServerTitles().First(), Song1Title, "header" }, Items().Take(3));
            Assert.Equal("7", Game.Text("ScrolDownButtonText"));
        }

        // a failure clears the download, so the button works again
        [Fact]
        public void FailedDownloadGivesTheDownloadButtonBackAndItCanBeDownloadedAgain()
        {
            OpenList();
            // Stopped after the list has loaded, so only the download fails.
            Game.ServerUp(false);
            Act("click " + S101 + "_download_button onDownloadClik", "wait 1");
            Assert.True(Game.Shown(S101 + "_download_button"));
            Assert.False(Game.Shown(S101 + "lockText"));
            // A failed download leaves no record of song 101 among the stored songs.
            Assert.DoesNotContain(DBUtils.getDbMusic(), m => m.id == 101);

            Game.ServerUp(true);
            // The same item downloads once the server is back.
            Download101();
        }

        [Fact]
        public void PreviewPlaysAndPauses()
        {
            OpenList();
            // Previews play through the ListController's own AudioSource.
            var audio = Game.Find<ListController>().GetComponent<AudioSource>();
            Act("click " + S101 + "_selecetPanel_play_sample_btn onPlaySampleClicked", "wait 1");
            Assert.True(Game.Shown(S101 + "_selecetPanel_pause_sample_btn"));
            Assert.True(audio.isPlaying);

            Act("click " + S101 + "_selecetPanel_pause_sample_btn onPauseSampleClicked");
            Assert.True(Game.Shown(S101 + "_selecetPanel_play_sample_btn"));
            Assert.False(audio.isPlaying);
        }

        // a downloaded song's preview (from its file) stops the server one and gives its play button back
        [Fact]
        public void SecondPreviewStopsTheFirstAndGivesItsPlayButtonBack()
        {
            OpenList();
            // A server preview of 101 first, then song 1's preview from its file.
            Act("click " + S101 + "_selecetPanel_play_sample_btn onPlaySampleClicked", "wait 1");
            Act("click " + Song1 + "_selecetPanel_play_sample_btn onPlaySampleClicked", "wait 1");
            Assert.True(Game.Shown(S101 + "_selecetPanel_play_sample_btn"));
            Assert.False(Game.Shown(S101 + "_selecetPanel_pause_sample_btn"));
            Assert.True(Game.Shown(Song1 + "_selecetPanel_pause_sample_btn"));
            Assert.True(Game.Find<ListController>().GetComponent<AudioSource>().isPlaying);

            // a preview started while another still loads: only the later one is playing
            Act("click " + S102 + "_selecetPanel_play_sample_btn onPlaySampleClicked",
                "click " + S101 + "_selecetPanel_play_sample_btn onPlaySampleClicked", "wait 1");
            // 102 was asked first and 101 while 102 still loaded, so 102's item must not report a
            // playing preview.
            Assert.False(Game.Obj("MyListItem3").GetComponent<MyListItem>().cerrentMusicItem.isPlayingPreviewNow());
            Assert.True(Game.Shown(S101 + "_selecetPanel_pause_sample_btn"));
        }

        [Fact]
        public void CoinUnlockTakesThePriceAndTooFewCoinsSaysHowManyAreMissing()
        {
            OpenList();
            // Song 102's unlock price is 150 coins.
            Assert.Equal("150", Game.Text(S102 + "_buy_button/_buy_button_coins_count"));
            // Leaves exactly 100 coins, 50 short of the price.
            HeartUtils.decreaseCoin(HeartUtils.getCoinCount());
            HeartUtils.increaseCoin(100);
            // The toast names the 50 missing coins, and nothing is taken.
            Assert.Contains("toast: 50 سکه کم دارید", Act("click " + S102 + "_buy_button onUnlouckWithCoinClicked"));
            Assert.Equal(100, HeartUtils.getCoinCount());
            Assert.True(Game.Shown(S102 + "_buy_button"));

            HeartUtils.increaseCoin(50);
            // 150 coins pay exactly and leave 0; the buy button gives way to the download button.
            Assert.Contains("toast: قفل این مرحله باز شد", Act("click " + S102 + "_buy_button onUnlouckWithCoinClicked"));
            Assert.Equal(0, HeartUtils.getCoinCount());
            Assert.False(Game.Shown(S102 + "_buy_button"));
            Assert.True(Game.Shown(S102 + "_download_button"));
            // A new wrapper holding only id 102 reports unlocked, so the unlock is kept by id
            // rather than on the shown item.
            Assert.True(new MusicItemWrapper { id = 102 }.isUnlocked());
        }

        [Fact]
        public void VideoUnlockOpensTheSong()
        {
            OpenList();
            // The ad appears in the output, and then song 103's video button gives way to the
            // download button.
            Assert.Contains("ad shown:", Act("click " + S103 + "_open_with_video_btn onUnlouckWithVideoClicked", "wait 1"));
            Assert.False(Game.Shown(S103 + "_open_with_video_btn"));
            Assert.True(Game.Shown(S103 + "_download_button"));
        }

        // the locks open at exactly the stars and the score they ask for (the song shows its stars)
        [Fact]
        public void StarAndScoreLocksOpenAtTheirCounts()
        {
            OpenList();
            // Song 104 asks for 3 stars and song 105 for a score of 500.
            Assert.Equal("داشتن 3 ستاره", Game.Text(S104 + "lockText"));
            Assert.Equal("رسیدن به امتیاز 500", Game.Text(S105 + "lockText"));
            Assert.False(Game.Shown(S104 + "_download_button"));

            // Exactly the asked counts: three stars on song 1 and a trusted score of 500.
            DBUtils.setStarsCount(1, 3);
            DBUtils.setTrustedScore(500);
            // Relaunched so the list is built again from the stored counts.
            Game.Relaunch();
            Act("click listTab onListTabClicked", "wait 1");
            Assert.False(Game.Shown(S104 + "lockText"));
            Assert.True(Game.Shown(S104 + "_download_button"));
            Assert.False(Game.Shown(S105 + "lockText"));
            Assert.True(Game.Shown(S105 + "_download_button"));
            Assert.True(Game.Shown(Song1 + "_star3"));
            // Song 1's third star shows in MyListItem.redColor.
            Assert.Equal(MyListItem.redColor, Game.Obj(Song1 + "_star3").GetComponent<UnityEngine.UI.Image>().color);
        }

        [Fact]
        public void WithNoHeartStartingShowsAToastAndTheHeartStore()
        {
            OpenList();
            while (HeartUtils.hasAnyHeart()) HeartUtils.decreaseHeart();
            // With no heart, the start button shows a toast and opens the heart store instead of
            // the level dialog, and the menu stays.
            string printed = Act("click " + Song1 + "_start_button onStartBtnClicked", "wait 1");
            Assert.Contains("toast: برای شروع بازی به یک قلب نیاز دارید", printed);
            Assert.True(Game.Shown("heartMainPanel"));
            Assert.False(Game.Shown("selectLevel"));
            Assert.Equal("menu", Game.Scene);
        }

        // medium needs three stars, hard a cup; the dialog names what is missing
        [Fact]
        public void LevelDialogLocksMediumBelowThreeStarsAndNamesTheNeeds()
        {
            OpenList();
            Act("click " + Song1 + "_start_button onStartBtnClicked", "wait 1");
            Assert.Equal(BothNeeds, Game.Text("selectLevelDialogText"));
            Assert.True(Game.Shown("mediumLock"));
            // A locked medium does nothing: after three seconds the menu is still active and all
            // 15 hearts remain.
            Act("click mediumBtn onMeduimSelected", "wait 3");
            Assert.Equal("menu", Game.Scene);
            Assert.Equal(15, HeartUtils.getHeartCount());

            // Three stars on song 1 open medium; hard still needs a cup.
            DBUtils.setStarsCount(1, 3);
            Act("click selectLevelBackBtn onBackCliked", "click " + Song1 + "_start_button onStartBtnClicked", "wait 1");
            Assert.Equal(CupNeed, Game.Text("selectLevelDialogText"));
            Assert.False(Game.Shown("mediumLock"));
            Assert.True(Game.Shown("hardLock"));
            Act("click mediumBtn onMeduimSelected", "wait 4");
            Assert.Equal("main", Game.Scene);
            // Medium is difficulty 2.
            Assert.Equal(2, CameraScript.dificaulty);
        }

        // a downloaded song
        [Fact]
        public void StartedSongSpendsExactlyOneHeartAndOpensTheGameWithThatSong()
        {
            OpenList();
            Download101();
            Act("click " + S101 + "_start_button onStartBtnClicked", "wait 1");
            // Opening the level dialog takes no heart, so 15 remain.
            Assert.Equal(15, HeartUtils.getHeartCount());
            Act("click easyBtn onEasySelected", "wait 4");
            Assert.Equal("main", Game.Scene);
            Act("wait 2");
            // The heart is spent once the game scene has run two seconds: 15 - 1 = 14.
            Assert.Equal(14, HeartUtils.getHeartCount());
            // The leaderboard id follows the song: board_song_101 for song 101.
            Assert.Equal("board_song_101", CameraScript.getCurrentLeaderboardId());
            // Easy is difficulty 1.
            Assert.Equal(1, CameraScript.dificaulty);
            // The game plays the downloaded file, whose path ends in 101.wav.
            Assert.EndsWith("101.wav", CameraScript.getCurrentMusicItem().musicUrl);
        }
    }
}
