// The menu scene built in code: the tab bar, the home page, the song list, the store and the dialogs.
using UnityEngine;
using UnityEngine.UI;
using static GameStart.StoreBuilder;

namespace GameStart
{
    /// <summary>
    /// Builds the menu scene in code. Each script field a page needs is filled with a newly made
    /// child of the same name, so the scripts find their parts without a saved scene.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>
        /// The store dialog is built first because the menu, the tab bar and the list page all take
        /// the HeartDialogScript it returns.
        /// </summary>
        public static void Build()
        {
            // A camera tagged MainCamera, kept at the scene root outside the canvas.
            var cam = new GameObject("Main Camera");
            cam.AddComponent<Camera>();
            cam.tag = "MainCamera";

            // The menu object has no parent and carries the Canvas; its transform is the parent of
            // every page and dialog built below.
            var menu = Add<MenuPageScript>("menu", null);
            menu.gameObject.AddComponent<Canvas>();
            var canvas = menu.transform;

            var hd = StoreBuilder.Build(canvas, true);
            menu.heartDialogScript = hd;
            // Reuses the info dialog that StoreBuilder made for the booster panel, so the menu and
            // the store share one CustomDialogScript. GetComponent finds it because
            // boosterMainPanel is the object the StoreBoosterPanel was added to.
            menu.customDialogScript = hd.boosterMainPanel.GetComponent<StoreBoosterPanel>().customDialogScript;

            // the tab bar: click homeTab onHomeTabClicked, listTab onListTabClicked, storeTab onStoreTabClicked
            var tabbar = Add<TabbarScript>("tabbar", canvas);
            menu.tabbarScript = tabbar;
            // The store gets the same tab bar that the menu holds.
            hd.tabbar = tabbar;
            // The two arrays run in step, with tab i getting label i, so a new tab needs an entry
            // in both.
            string[] tabs = { "home", "list", "store" }, labels = { "خانه", "آهنگ‌ها", "فروشگاه" };
            for (int i = 0; i < tabs.Length; i++)
            {
                // For i = 0 this makes homeTab. The Fill below asks TabbarScript for its fields
                // homeBg, homeTxt and homeOutline and places them as children of that button, not
                // of the tab bar.
                var b = Add<TabButton>(tabs[i] + "Tab", tabbar.transform);
                b.menu = menu;
                b.tabbar = tabbar;
                Fill(tabbar, b.transform, tabs[i] + "Bg " + tabs[i] + "Txt " + tabs[i] + "Outline");
                // Reads back the Text that Fill just stored in the tab bar's field so the label
                // can be set on it.
                Field<Text>(tabbar, tabs[i] + "Txt").text = labels[i];
            }

            // Only the pages' GameObjects are kept on the menu. The list page is built second
            // because it needs the store dialog and the tab bar made above.
            menu.home = Home(canvas, menu).gameObject;
            menu.list = ListPage(canvas, menu, hd, tabbar).gameObject;
            // the first tab shows; MenuPageScript.Start opens the list after a game
            menu.home.SetActive(!MenuPageScript.openInList);
            // The list takes the flag as it is and home takes its negation, so exactly one page
            // starts active.
            menu.list.SetActive(MenuPageScript.openInList);

            var ad = Add<NativeAdDialogScript>("nativeAdDialog", canvas);
            menu.nativeAdDialogScript = ad;
            // The ad dialog's image and text fields become its direct children, while okButtonText
            // goes under the OK button.
            Fill(ad, ad.transform, "imageBg transparentBg banner icon title des");
            Fill(ad, Go("nativeAdOkBtn", ad.transform).transform, "okButtonText");
            Go("nativeAdCancelBtn", ad.transform);
            // The whole ad dialog starts hidden.
            Hide(ad.gameObject);

            // A DownloadHelper at the scene root, outside the canvas.
            Add<DownloadHelper>("DownloadHelper", null);
        }

        /// <summary>
        /// Builds the home page under the canvas, links it and the fortune wheel to each other, and
        /// leaves the loading marks, the panels and the wheel hidden.
        /// </summary>
        static MianPageCameraScript Home(Transform canvas, MenuPageScript menu)
        {
            var home = Add<MianPageCameraScript>("home", canvas);
            var t = home.transform;
            home.menuPageScript = menu;
            Fill(home, t, "scoreTxt scoreBtn scoreWating starsCount crownCount cupCount diamondCount");
            var video = Go("rewardedVideoBtn", t).transform;
            Fill(home, video, "rewardedVideoText rewardedVideoLoading rewardedVideoArrow1 rewardedVideoArrow2 rewardedVideoGiftBox");
            Fill(home, Go("fortuneWheelBtn", t).transform, "fortuneWheelBtnText");
            Fill(home, Go("nativeAdBtn", t).transform, "nativeAdBtnIcon nativeAdBtnText nativeAdBtnLoading nativeAdBtnNoNet");
            Go("rateBtn", t);
            Go("instaBtn", t);
            // These panels must be filled before the next lines, which read home.popupPanel and
            // the other panel fields to parent their children.
            Fill(home, t, "popupPanel downloadGooglePlayPanel unlimitedHeartChangedPanel");
            Fill(home, home.popupPanel.transform, "popupText");
            Go("popupCloseBtn", home.popupPanel.transform);
            Go("downloadGPSBtn", home.downloadGooglePlayPanel.transform);
            Go("downloadGPSBackBtn", home.downloadGooglePlayPanel.transform);
            Go("unlimitedHeartBtn", home.unlimitedHeartChangedPanel.transform);

            // the wheel: click spinBtn onSpinClicked, wheelCloseBtn hide
            var wheel = Add<FortuneWheelManager>("fortuneWheel", t);
            // The wheel is a child of home; home keeps it both as an object and as its manager,
            // and the manager points back through mianPageCameraScript.
            home.fortuneWheel = wheel.gameObject;
            home.fortuneWheelManager = wheel;
            wheel.mianPageCameraScript = home;
            Fill(wheel, wheel.transform, "wheel");
            Go("spinBtn", wheel.transform);
            Go("wheelCloseBtn", wheel.transform);

            // The buttons and counters stay visible; only the wait and loading marks, the three
            // panels and the wheel are hidden.
            Hide(home.scoreWating, home.rewardedVideoLoading, home.popupPanel, home.downloadGooglePlayPanel,
                home.unlimitedHeartChangedPanel, home.fortuneWheel);
            return home;
        }

        /// <summary>
        /// Builds the song list page: a scroll view with its List component, the ListController
        /// that drives it with its row prefab, and the level dialog.
        /// </summary>
        static CameraListScript ListPage(Transform canvas, MenuPageScript menu, HeartDialogScript hd, TabbarScript tabbar)
        {
            var page = Add<CameraListScript>("list", canvas);
            var t = page.transform;
            page.heartDialogScript = hd;
            page.menuPageScript = menu;
            Fill(page, Go("listScoreBtn", t).transform, "ScoreText");
            Go("listBackBtn", t);
            // scrollRect gets a ScrollRect component because Fill adds a component of each field's
            // type, and the lines below rely on that.
            Fill(page, t, "scrollRect loadingPanel");

            var sr = page.scrollRect;
            var viewport = Go("viewport", sr.transform).GetComponent<RectTransform>();
            // With the 80-high rows made in ListItem, this 640-high viewport shows eight rows at
            // once (640 / 80 = 8).
            viewport.sizeDelta = new Vector2(1080, 640);
            var content = Go("content", viewport).GetComponent<RectTransform>();
            sr.viewport = viewport;
            sr.content = content;
            // The List sits on the scroll view's object and is given the same viewport and content
            // as the ScrollRect.
            var list = sr.gameObject.AddComponent<AddComponent.List>();
            list._viewport = viewport;
            list._content = content;

            var lc = Add<ListController>("listController", t);
            // The controller gets its own AudioSource on its own object.
            lc.audioSource = lc.gameObject.AddComponent<AudioSource>();
            lc._list = list;
            lc.cameraListScript = page;
            lc.heartDialogScript = hd;
            lc.tabbarScript = tabbar;
            Fill(lc, lc.transform, "ScrolDownButton ScrolUpButton");
            Fill(lc, lc.ScrolDownButton.transform, "ScrolDownButtonText");
            // Each row keeps a reference to this controller, so the prefab is built once the
            // controller exists.
            lc._listItem = ListItem(lc);

            // the level dialog: click easyBtn onEasySelected, mediumBtn onMeduimSelected, hardBtn onHardSelected
            var sel = Add<SelectLevelScript>("selectLevel", t);
            var s = sel.transform;
            // controller is set through Set, which also reaches non-public fields and fields of
            // base classes.
            Set(sel, "controller", lc);
            lc.selectLevelDialog = sel.gameObject;
            // The page and the controller hold the same dialog object.
            page.selectLevelPanel = sel.gameObject;
            Fill(sel, s, "selectLevelDialogText selectLevelAnimator yourBest moreBtn loading");
            Fill(sel, Go("easyBtn", s).transform, "_star1 _star2 _star3 _crown1 _crown2 _crown3");
            Fill(sel, Go("mediumBtn", s).transform, "_medumBgEnable _medumBgdisable mediumLock _cup1 _cup2 _cup3");
            Fill(sel, Go("hardBtn", s).transform, "_hardBgEnables _hardBgdisable hardLock _skeltone1 _skeltone2 _skeltone3");
            Go("selectLevelBackBtn", s);

            // The loading panel, both scroll buttons and the level dialog start hidden.
            Hide(page.loadingPanel, lc.ScrolDownButton, lc.ScrolUpButton, sel.gameObject);
            return page;
        }

        // the song list's item prefab: click _start_button onStartBtnClicked, _download_button onDownloadClik,
        // _selecetPanel_play_sample_btn onPlaySampleClicked, _buy_button onUnlouckWithCoinClicked ...
        static MyListItem ListItem(ListController lc)
        {
            // Makes the row prefab, 1080 by 80. Each panel is filled before the lines that read it
            // back with Field to parent its own parts.
            var p = Engine.Prefab("MyListItem");
            var rt = p.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(1080, 80);
            var item = p.AddComponent<MyListItem>();
            Set(item, "_rectTransform", rt);
            item.listContoller = lc;
            var t = p.transform;
            Fill(item, t, "_musicItemPanel _adPanel _waitingPanel _not_downloade_header");
            // Reads back the panel Fill just made, so the row's parts go under it rather than
            // under the row itself.
            var m = Field<GameObject>(item, "_musicItemPanel").transform;
            Fill(item, m, "_cover _coverBg _title _subTtitle free lockText _bestScorePanel");
            Fill(item, Field<GameObject>(item, "_bestScorePanel").transform, "_bestScore");
            // The twelve medal names are used twice: Fill creates them, and the loop below adds an
            // Outline to each. Field<Image> throws if one of those fields is not an Image.
            const string medals = "_star1 _star2 _star3 _crown1 _crown2 _crown3 _cup1 _cup2 _cup3 _skeltone1 _skeltone2 _skeltone3";
            Fill(item, m, medals);
            foreach (var medal in medals.Split(' ')) Field<Image>(item, medal).gameObject.AddComponent<Outline>();
            Fill(item, m, "_selecetPanel_play_sample_btn _selecetPanel_pause_sample_btn _selecetPanel_loading_sample_btn");
            Fill(item, m, "_download_button _start_button _buy_button _open_with_video_btn");
            Fill(item, Field<GameObject>(item, "_buy_button").transform, "_buy_button_coins_count");
            Fill(item, Field<GameObject>(item, "_open_with_video_btn").transform, "_open_with_video_btn_title _open_with_video_btn_progress");
            Fill(item, Field<GameObject>(item, "_adPanel").transform, "_adPanel_image _adPanel_title _adPanel_subTitle _adPanel_btnTitle");
            Fill(item, Field<GameObject>(item, "_waitingPanel").transform, "_waitingPanel_text _waitingPanel_progress _waitingPanel_retry");
            // Only the video progress mark is hidden here; the row's panels stay active.
            Hide(Field<GameObject>(item, "_open_with_video_btn_progress"));
            return item;
        }

        // a tab button does what the scene's tab buttons do: switch the page and mark the tab
        public class TabButton : MonoBehaviour
        {
            /// <summary>
            /// Set by Build for each of the three buttons.
            /// </summary>
            public MenuPageScript menu;
            public TabbarScript tabbar;

            /// <summary>
            /// Switches the page first, then marks the tab on the tab bar.
            /// </summary>
            public void onHomeTabClicked()
            {
                menu.onHomeTabClicked();
                tabbar.onHomeTabClicked();
            }

            public void onListTabClicked()
            {
                menu.onListTabClicked();
                tabbar.onListTabClicked();
            }

            /// <summary>
            /// Unlike the two methods above, this passes the click only to the menu page.
            /// </summary>
            public void onStoreTabClicked()
            {
                menu.onStoreTabClicked();
            }
        }
    }
}
