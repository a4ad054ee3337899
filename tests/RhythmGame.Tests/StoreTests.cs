/*
 * Tests the store and the menu's info and score dialogs as a returning player. OpenStore adds
 * coins and opens a tab. The tests then click buy or info buttons and compare the stored coins,
 * hearts, boosters and active skin with the texts the store shows. Prices and discounts follow the
 * config served for levels, so the expected prices are the discounted ones. Paid purchases only go
 * through while AppStoreBilling.PaidForTests is set, and videos are counted from the ad lines in
 * Game.Output.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace RhythmGame.Tests
{
    // The store, the info and score dialogs and the heart timer, in the menu as a player opens them.
    public class StoreTests
    {
        /// <summary>
        /// Looked up on each use; the store script holds the message, counts, timer and panels the
        /// tests read.
        /// </summary>
        static HeartDialogScript Store => Game.Find<HeartDialogScript>();

        static StoreItem Item(string name) => Game.Obj(name).GetComponent<StoreItem>();

        // a returning player with these coins, on the store's tab (coin, heart, booster or item)
        static void OpenStore(int coins, string tab, string method)
        {
            Game.ReturningLaunch();
            // The expected totals assume the returning player starts with no coins: 600 coins less
            // 150 leaves 450.
            HeartUtils.increaseCoin(coins);
            // The short wait lets the tab's panel come up before it is read.
            Game.Do("click storeTab onStoreTabClicked", "click " + tab + "Tab " + method, "wait 0.1");
        }

        static void AssertMissing(int coins)
        {
            // The missing count is the price less the coins held, for example 560 - 450 = 110.
            Assert.True(Store.heartConfirmationPanel.activeSelf);
            Assert.Equal(coins + " سکه کم دارید", Store.heartConfirmationPanel_Text.text);
            // Closing the confirmation leaves the store ready for the next click.
            Game.Do("click heartConfirmationPanel_close onCloseHeartBuyConfirmationDialogClick");
        }

        /// <summary>
        /// Counts every ad line printed so far, so callers compare before and after.
        /// </summary>
        static int AdsShown() => Regex.Matches(Game.Output.ToString(), "ad shown").Count;

        // three videos an hour (the config's limit) each give the prize; a fourth is refused and the button counts down
        static void WatchVideosUntilTheLimit(string item, System.Func<int> prizes, int each)
        {
            int before = prizes(), ads = AdsShown();
            // Four presses, one second apart, of which only three should play an ad.
            for (int i = 1; i <= 4; i++)
                Game.Do("click " + item + " onBuyClicked", "wait 1");
            Assert.Equal(ads + 3, AdsShown());
            Assert.Equal(before + 3 * each, prizes());
            // After the fourth press the button counts down the hour, reading from 59:59 down to
            // 50:00 within this pattern.
            Assert.Matches(@"^5\d:\d\d$", Item(item).btnTitle.text);
        }

        static void StartSongOne()
        {
            // The two-second wait lets the list fill before song 1's start button is clicked.
            Game.Do("click listTab onListTabClicked", "wait 2", "click _start_button onStartBtnClicked", "wait 1",
                "click easyBtn onEasySelected", "wait 3");
            Assert.Equal("main", Game.Scene);
        }

        [Fact]
        public void ListScoreButtonShowsTheTotalScore_BoosterInfoShowsItsText_CloseHidesTheDialog()
        {
            Game.ReturningLaunch();
            DBUtils.setTrustedScore(1234);
            Game.Do("click listTab onListTabClicked", "click listScoreBtn onScoreClicked");
            Assert.True(Game.Shown("customDialog"));
            var dialog = Game.Find<CustomDialogScript>();
            // For the score, the dialog shows only a title and icon, with its action button
            // hidden.
            Assert.Equal("امتیاز شما: 1234", dialog.title.text);
            Assert.Equal("note_in_dialog", dialog.icon.sprite.name);
            Assert.False(dialog.btn.activeSelf);
            Game.Do("click customDialogCloseBtn onCloseClicked");
            Assert.False(Game.Shown("customDialog"));

            // The same dialog object is reused for the error booster's info, so dialog still
            // refers to it.
            Game.Do("click storeTab onStoreTabClicked", "click boosterTab onBoosterTabClicked", "click errorItem onInfoClicked");
            Assert.Equal("افزایش خطا", dialog.title.text);
            Assert.StartsWith("تعداد مجاز خطاها رو " + ConfigData.getLastConfig().errorBoosterCount + " تا", dialog.text.text);
            Assert.Equal("booster_error_item", dialog.icon.sprite.name);
            Game.Do("click customDialogCloseBtn onCloseClicked");
            Assert.False(Game.Shown("customDialog"));
        }

        [Fact]
        public void HeartsForCoinsAtTheConfigsPriceAndDiscount_TooFewCoinsSaysHowManyAreMissing()
        {
            OpenStore(600, "heart", "onHeartTabClicked");
            // the level server's config: 10 hearts for 150 (not the built-in 200), 35 hearts 700 at 20% off
            Assert.Equal("150 سکه", Item("heartItem1").btnTitle.text);
            Assert.Equal("560 سکه", Item("heartItem2").btnTitle.text);
            // The 20% label and the 560 price (700 less 20%) come from the same config discount.
            Assert.Equal("20%", Item("heartItem2").offLabelText.text);

            Game.Do("click heartItem1 onBuyClicked");
            // Fifteen hearts plus 10 make 25, and 600 - 150 leaves 450 coins.
            Assert.Equal(25, HeartUtils.getHeartCount());
            Assert.Equal(450, HeartUtils.getCoinCount());
            Assert.Equal("10 قلب اضافه شد", Store.messageText.text);
            Assert.Equal("25", Store.heartCount.text);
            Assert.Equal("450", Store.coinsCount.text);

            // The 560 pack against 450 coins fails and changes neither count.
            Game.Do("click heartItem2 onBuyClicked");
            AssertMissing(110);
            Assert.Equal(25, HeartUtils.getHeartCount());
            Assert.Equal(450, HeartUtils.getCoinCount());
        }

        [Fact]
        public void BoosterForCoinsAtTheConfigsPrice_TooFewCoinsSaysHowManyAreMissing()
        {
            OpenStore(100, "booster", "onBoosterTabClicked");
            // The fast booster takes 60 coins, so 100 becomes 40, and the stored count reaches 4.
            Game.Do("click fastItem onBuyClicked", "wait 1");
            Assert.Equal(40, HeartUtils.getCoinCount());
            Assert.Equal(4, HeartUtils.getFastBoosterCount());
            Assert.Equal("4", Game.Find<StoreBoosterPanel>().fastBoosterCount.text);

            // the shield at the config's 50% off 100
            Game.Do("click shieldItem onBuyClicked");
            // The shield's 50 against 40 coins leaves 10 missing, and no shield is added.
            AssertMissing(10);
            Assert.Equal(0, HeartUtils.getShieldBoosterCount());
        }

        [Fact]
        public void CoinPackUnpaidLeavesTheCoinsAndSaysSo_PaidAddsThePacksCoinsAndConsumesIt()
        {
            OpenStore(0, "coin", "onCoinsTabClicked");
            // Without the test payment flag the purchase ends unpaid, and no coins are added.
            Game.Do("click coinItem1 onBuyClicked");
            Assert.Contains("purchase: coins1200 unpaid", Game.Output.ToString());
            Assert.Equal(0, HeartUtils.getCoinCount());
            Assert.Equal("خرید انجام نشد", Store.messageText.text);

            // The flag is static, so the finally resets it and later tests stay on the unpaid
            // path.
            AppStoreBilling.PaidForTests = true;
            try
            {
                // the config gives the 2200 pack 10% off: the off product is bought and still gives 2200
                Game.Do("wait 2", "click coinItem2 onBuyClicked");
            }
            finally
            {
                AppStoreBilling.PaidForTests = false;
            }
            // The off product is paid for and then consumed, yet it adds the full pack's 2200.
            Assert.Contains("purchase: coins2200_off paid", Game.Output.ToString());
            Assert.Contains("consume: coins2200_off", Game.Output.ToString());
            Assert.Equal(2200, HeartUtils.getCoinCount());
            Assert.Equal("2200 سکه اضافه شد", Store.messageText.text);
            Assert.Equal("2200", Store.coinsCount.text);
        }

        [Fact]
        public void FreeCoinsByVideo_TwentyEach_ThreeAnHourThenACountdown()
        {
            OpenStore(0, "coin", "onCoinsTabClicked");
            WatchVideosUntilTheLimit("adCoinItem", HeartUtils.getCoinCount, 20);
        }

        [Fact]
        public void FreeHeartByVideo_OneEach_ThreeAnHourThenACountdown()
        {
            OpenStore(0, "heart", "onHeartTabClicked");
            WatchVideosUntilTheLimit("adHeartItem", HeartUtils.getHeartCount, 1);
            // Fifteen hearts plus three from videos shows 18.
            Assert.Equal("18", Store.heartCount.text);
        }

        [Fact]
        public void SkinBoughtWithCoinsDrawsTheNextGamesCircles_TooFewCoinsSaysHowMany_BoughtSkinActivatesFree()
        {
            OpenStore(250, "item", "onItemsTabClicked");
            // the moon costs 300; the ice 250 at the config's 20% off
            Game.Do("click vitualItem4 onBuyClicked");
            // The moon's 300 against 250 coins leaves 50 missing.
            AssertMissing(50);
            // The ice shows 200, which is 250 less 20%.
            Assert.Equal("200 سکه", Item("vitualItem3").btnTitle.text);
            Game.Do("click vitualItem3 onBuyClicked");
            Assert.Equal(50, HeartUtils.getCoinCount());
            // Buying a skin makes it the active one straight away.
            Assert.Equal(3, VitualItemsPanel.getActiveItemId());
            Assert.True(Item("vitualItem3").activeIcon.gameObject.activeSelf);

            // the flower is free at the config's 100% off
            Game.Do("click vitualItem2 onBuyClicked");
            // The free flower becomes active and the ice's icon turns off; the ice now offers
            // activation instead of a price.
            Assert.Equal(2, VitualItemsPanel.getActiveItemId());
            Assert.False(Item("vitualItem3").activeIcon.gameObject.activeSelf);
            Assert.Equal("فعال کن!", Item("vitualItem3").btnTitle.text);
            // Activating a skin already owned costs nothing, so coins stay at 50.
            Game.Do("click vitualItem3 onBuyClicked");
            Assert.Equal(3, VitualItemsPanel.getActiveItemId());
            Assert.Equal(50, HeartUtils.getCoinCount());

            StartSongOne();
            // Twelve seconds into play, circles are on screen, and each one uses the ice's sprite.
            Game.Do("click playButton onPlayButtonClick", "wait 12");
            var circles = Object.FindObjectsOfType<CircleScript>();
            Assert.NotEmpty(circles);
            Assert.All(circles, c => Assert.Equal("shining_circle_3", c.GetComponent<SpriteRenderer>().sprite.name));
        }

        [Fact]
        public void SpendingTheLastHeartStartsTheHour_ItGoesOnAfterARelaunch_ThenFiveHearts()
        {
            Game.ReturningLaunch();
            // Spends hearts down to one, so starting the song uses the last.
            for (int i = HeartUtils.getHeartCount(); i > 1; i--) HeartUtils.decreaseHeart();
            StartSongOne();
            Assert.Equal(0, HeartUtils.getHeartCount());

            // The timer keeps running across the relaunch and reads 59:5x a moment later.
            Game.Relaunch();
            Game.Do("wait 1");
            Assert.Matches(@"^59:5\d$", Store.heartTimer.text);
            // The label shows the config's number of hearts that the hour will bring.
            Assert.Equal("/+" + ConfigData.getLastConfig().numberOfHeartAfterOneHour, Store.numberOfHeartAfterOneHourText.text);
            Assert.Equal(0, HeartUtils.getHeartCount());

            // After 3600 simulated seconds five hearts arrive, and the timer panel hides.
            Game.Do("click homeTab onHomeTabClicked", "wait 3600");
            Assert.Equal(5, HeartUtils.getHeartCount());
            Assert.False(Store.heartTimerPanel.activeSelf);
            Assert.Equal("5", Store.heartCount.text);
        }
    }
}
