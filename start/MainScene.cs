// Builds the game scene "main" in code: the camera with CameraScript and its canvases (dialogs,
// boosters, starter circle, rewards, tutorial, store), the lane buttons and dividers, and the
// circle prefabs. UI buttons sit under the camera so that their methods reach CameraScript.
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// Every object is created in whatever scene is active when Build runs. The class keeps no
    /// references once Build returns.
    /// </summary>
    public static class MainScene
    {
        /// <summary>
        /// CameraScript is added first, because almost every later part takes cs as its reference.
        /// cs.scoreScript must also be set before the ScoreCircle prefab reads it.
        /// </summary>
        public static void Build()
        {
            var cam = Obj("MainCamera", null);
            // The MainCamera tag is what makes Camera.main return this camera.
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            var camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            // An orthographic size of 5 makes the view 10 world units tall, centred on the origin,
            // because the camera sits at z -10 looking toward z 0.
            camera.orthographicSize = 5;
            var audio = cam.AddComponent<AudioSource>();
            // With playOnAwake off, nothing sounds when the scene starts; the music only plays
            // once code chooses a clip and plays it.
            audio.playOnAwake = false;
            var cs = cam.AddComponent<CameraScript>();
            cs.audioSource = audio;

            // A separate root object with its own AudioSource, so the fast booster sound can play
            // alongside the music on the camera's source.
            var fast = Obj("fastMusicAudioSource", null);
            cs.fastMusicAudioSource = fast.AddComponent<AudioSource>();
            cs.fastMusicAudioSource.playOnAwake = false;
            // Loaded from a Resources folder; a missing file leaves the clip null.
            cs.fastMusicAudioSource.clip = Resources.Load<AudioClip>("Musics/fast_booster");

            // The game's canvas: lines, lane warnings, boosters, pause button, score and errors.
            var game = UI("gameCanvas", cam, true);
            // The Canvas is added after UI has already given the object a RectTransform, so it
            // uses that one.
            game.AddComponent<Canvas>();
            // There are six warnings, one for each of the six lane buttons built below, and they
            // all start hidden.
            cs.warning1 = UI("warning1", game, false);
            cs.warning2 = UI("warning2", game, false);
            cs.warning3 = UI("warning3", game, false);
            cs.warning4 = UI("warning4", game, false);
            cs.warning5 = UI("warning5", game, false);
            cs.warning6 = UI("warning6", game, false);
            cs.boosterBg = UI("boosterBg", game, false);
            cs.boosterRing = UI("boosterRing", game, false);
            UI("pauseButton", game, true).AddComponent<Image>();
            cs.inGameShiledBtn = UI("inGameShiledBtn", game, false);
            cs.inGameShiledBtn.AddComponent<Image>();
            cs.shieldBoosterEffect = UI("shieldBoosterEffect", game, false);
            // The timer sits under the inactive effect object, so it shows only while that effect
            // is turned on.
            cs.shieldBoosterTimer = Txt("shieldBoosterTimer", cs.shieldBoosterEffect);
            cs.errordBoosterEffect = UI("errordBoosterEffect", game, false);

            cs.boostersBtnPanel = UI("boostersBtnPanel", game, true);
            // The fast booster's two states are its buttons, the count on the unselected one, so
            // nothing of it is left once CameraScript hides them (medium and hard).
            cs.fastBoosterSelected = UI("fastBoosterSelected", cs.boostersBtnPanel, false);
            cs.fastBoosterUnSelected = UI("fastBoosterUnSelected", cs.boostersBtnPanel, true);
            cs.fastBoosterCount = Txt("fastBoosterCount", cs.fastBoosterUnSelected);
            // The variable booster is reused, first for the shield button and then for the error
            // button. Unlike the fast booster, each of these has a parent button holding its
            // count, so the count stays visible whichever state is shown.
            var booster = UI("shieldBoosterButton", cs.boostersBtnPanel, true);
            cs.shieldBoosterSelected = UI("shieldBoosterSelected", booster, false);
            cs.shieldBoosterUnSelected = UI("shieldBoosterUnSelected", booster, true);
            cs.shieldBoosterCount = Txt("shieldBoosterCount", booster);
            booster = UI("errorBoosterButton", cs.boostersBtnPanel, true);
            cs.errorBoosterSelected = UI("errorBoosterSelected", booster, false);
            cs.errorBoosterUnSelected = UI("errorBoosterUnSelected", booster, true);
            cs.errorBoosterCount = Txt("errorBoosterCount", booster);

            var score = UI("inGameTotalScore", game, true);
            // Kept on cs so that the ScoreCircle prefab below gets this same score keeper.
            cs.scoreScript = score.AddComponent<InGameTotalScoreScript>();
            cs.negetiveCountScriptInGame = UI("negetiveCountScriptInGame", game, true).AddComponent<NegetiveCountScript>();

            // The countdown circle with the play button and, after the last step, the end button.
            var starter = UI("StarterCircle", cam, true);
            // The starter script and cs each hold a reference to the other, and cs also gets the
            // object itself and its play button.
            var starterScript = starter.AddComponent<StarterCircleCanvasScript>();
            starterScript.cameraScript = cs;
            cs.StarterCircleGO = starter;
            starterScript.counterCircle = UI("counterCircle", starter, true);
            starterScript.counterCircle.AddComponent<Animation>();
            starterScript.numberText = Txt("numberText", starter);
            // The number and description texts start hidden while the play button shows.
            starterScript.numberText.gameObject.SetActive(false);
            starterScript.description = Txt("description", starter);
            starterScript.description.gameObject.SetActive(false);
            starterScript.playButton = UI("playButton", starter, true).AddComponent<Image>();
            cs.playButton = starterScript.playButton.gameObject;
            // The end circle starts hidden; its icon child is active, so it appears together with
            // the circle.
            starterScript.endGameCircleImage = UI("endGameCircleImage", starter, false).AddComponent<Image>();
            starterScript.endGameCircleIconImage = UI("endGameCircleIconImage", starterScript.endGameCircleImage.gameObject, true).AddComponent<Image>();

            var rewards = UI("RewardsCanvas", cam, true).AddComponent<RewardsCanvasScript>();
            rewards.cameraScript = cs;
            // The three crowns start hidden under the active rewards canvas.
            rewards.centerCrown = UI("centerCrown", rewards.gameObject, false).AddComponent<Image>();
            rewards.leftCrown = UI("leftCrown", rewards.gameObject, false).AddComponent<Image>();
            rewards.rightCrown = UI("rightCrown", rewards.gameObject, false).AddComponent<Image>();
            cs.rewardsCanvasScript = rewards;

            // Dialogs: pause, end and error, shown over the game on the dialogs canvas.
            var dialogs = UI("dialogsCanvas", cam, false);
            // The dialogs canvas starts inactive, so a dialog under it is visible only while both
            // the dialog and the canvas are turned on.
            cs.dialogsCanvas = dialogs.AddComponent<Canvas>();

            cs.pauseDialog = UI("pauseDialog", dialogs, false);
            cs.pauseCurrentScore = Txt("pauseCurrentScore", cs.pauseDialog);
            cs.pauseMyBestScore = Txt("pauseMyBestScore", cs.pauseDialog);
            // The heart count and the infinite image both start active inside the hidden pause
            // dialog.
            cs.pauseHeartCountText = UI("pauseHeartCountText", cs.pauseDialog, true);
            cs.pauseInfiniteImage = UI("pauseInfiniteImage", cs.pauseDialog, true);
            cs.negetiveCountScriptInPaues = UI("negetiveCountScriptInPaues", cs.pauseDialog, true).AddComponent<NegetiveCountScript>();
            UI("resumeButton", cs.pauseDialog, true);
            UI("restartButton", cs.pauseDialog, true);
            UI("homeButton", cs.pauseDialog, true);

            var end = UI("endDialog", dialogs, false).AddComponent<EndDialogScript>();
            end.cameraScript = cs;
            cs.endDialog = end;
            // The gift panel starts hidden with its get step active and its reward step inactive,
            // so opening it shows the get step first.
            end.giftPanel = UI("giftPanel", end.gameObject, false);
            end.giftPanel_getPanel = UI("giftPanel_getPanel", end.giftPanel, true);
            UI("getRewardButton", end.giftPanel_getPanel, true);
            end.giftPanel_rewardPanel = UI("giftPanel_rewardPanel", end.giftPanel, false);
            end.RewardText = Txt("RewardText", end.giftPanel_rewardPanel);
            end.secondLevelDataPanel = UI("secondLevelDataPanel", end.gameObject, false);
            end.moreDetailsButton = UI("moreDetailsButton", end.gameObject, true);
            end.wating = UI("wating", end.gameObject, false);
            end.restBtn = UI("restBtn", end.gameObject, true);
            UI("homeButton", end.gameObject, true);

            var error = UI("errorDialog", dialogs, false).AddComponent<ErrorDialogScript>();
            cs.errorDialogScript = error;
            cs.textOfErrorDialog = Txt("textOfErrorDialog", error.gameObject);
            error.bottunPanel = UI("bottunPanel", error.gameObject, true);
            error.resumeButtonpanel = UI("resumeButtonpanel", error.bottunPanel, true);
            error.errorHeartCountText = Txt("errorHeartCountText", error.resumeButtonpanel);
            // Inside the error dialog, the heart resume panel starts shown and the video resume
            // panel hidden. Within the video panel, the text starts shown and the loading
            // indicator hidden.
            error.videoResumeButtonpanel = UI("videoResumeButtonpanel", error.bottunPanel, false);
            cs.textOfErrorDialogVideoBtn = UI("textOfErrorDialogVideoBtn", error.videoResumeButtonpanel, true);
            cs.loadingOfErrorDialogVideoBtn = UI("loadingOfErrorDialogVideoBtn", error.videoResumeButtonpanel, false);
            UI("endGameButton", error.bottunPanel, true);

            // The store (hearts, coins, boosters, items), opened over the game when needed.
            cs.heartDialogScript = StoreBuilder.Build(cam.transform, false);
            // The store is turned off right after it is built, so it never shows at scene start,
            // whatever state Build leaves it in.
            cs.heartDialogScript.gameObject.SetActive(false);

            // The tutorial's hint over the screen, with the lit first lane.
            var tutorialCanvas = UI("tutorialCanvas", cam, false);
            // The tutorial canvas is sized to the whole screen in world units, and the tutorial
            // script gets the same RectTransform.
            tutorialCanvas.GetComponent<RectTransform>().sizeDelta = SizeUtils.getScreenSizeInSpace();
            var tutorial = UI("tutorialPanel", tutorialCanvas, true).AddComponent<TutorialBackgroundScript>();
            tutorial.canvasRectTransform = tutorialCanvas.GetComponent<RectTransform>();
            // The hint text is a child of the canvas, not of the panel.
            tutorial.hintText = Txt("hintText", tutorialCanvas);
            UI("selectedMask", tutorial.gameObject, true).AddComponent<TutorialSelectedMaskScript>();
            cs.tutorialPanel = tutorial;

            // The prefabs of the falling circle and its score, burst and progress circles.
            var scoreParent = Obj("ScoreCircles", null).transform;

            var scoreCircle = Engine.Prefab("ScoreCircle");
            scoreCircle.tag = "ScoreCircle";
            // The renderer is kept so CircleScript is handed the ScoreCircle's SpriteRenderer
            // directly.
            var scoreSprite = scoreCircle.AddComponent<SpriteRenderer>();
            var scoreCircleScript = scoreCircle.AddComponent<ScoreCircleScript>();
            scoreCircleScript.cameraScript = cs;
            scoreCircleScript.inGameTotalScoreScript = cs.scoreScript;
            scoreCircleScript.addedScoreText = Obj("addedScoreText", scoreCircle).AddComponent<TextMesh>();
            scoreCircleScript.plusText = Obj("plusText", scoreCircle);
            scoreCircleScript.plusTextForTen = Obj("plusTextForTen", scoreCircle);

            var exploring = Engine.Prefab("ExploringCircle");
            exploring.tag = "exploringCircle";
            exploring.AddComponent<SpriteRenderer>();
            exploring.AddComponent<Animator>();
            var exploringScript = exploring.AddComponent<ExploringCircleScript>();
            exploringScript.particle = Obj("particle", exploring).AddComponent<ParticleSystem>();

            var progress = Engine.Prefab("ProgressCircle");
            progress.AddComponent<Animator>();
            var progressScript = progress.AddComponent<ProgressCircleScript>();
            progressScript.text = Obj("text", progress).AddComponent<TextMesh>();

            var circle = Engine.Prefab("Circle");
            circle.tag = "Circle";
            circle.AddComponent<SpriteRenderer>();
            var collider = circle.AddComponent<BoxCollider2D>();
            // The width is 0.2 divided by the circle scale; for example, a scale of 0.5 gives a
            // local width of 0.4.
            collider.size = new Vector2(.2f / SizeUtils.getCircleScale(), SizeUtils.getCircleWidthInSpace());
            // The box is moved down by half its height, which puts its top edge at the pivot, and
            // then further down by half of the centre offset divided by the scale. For example,
            // height 1, offset y 0.4 and scale 0.5 give -0.5 - 0.4 = -0.9.
            collider.offset = new Vector2(0, -(collider.size.y / 2f) - SizeUtils.getCircleCenterOffset().y / SizeUtils.getCircleScale() / 2f);
            circle.AddComponent<Animation>();
            circle.AddComponent<LineRenderer>();
            var circleScript = circle.AddComponent<CircleScript>();
            circleScript.colider = collider;
            circleScript.overlayCircle = Obj("overlayCircle", circle);
            circleScript.overlayCircle.AddComponent<SpriteRenderer>();
            circleScript.border = Obj("border", circle);
            circleScript.border.AddComponent<SpriteRenderer>();
            // The border starts hidden, while the overlay stays active.
            circleScript.border.SetActive(false);
            // CircleScript gets the score parent, the score circle with its renderer, and the
            // burst and progress scripts built above.
            circleScript.ParentForScorScript = scoreParent;
            circleScript.ScoreCircle = scoreCircle;
            circleScript.ScoreCircleSprite = scoreSprite;
            circleScript.generalExploringCircle = exploringScript;
            circleScript.generalProgressCircleScript = progressScript;
            cs.circle = circle;

            // The lane buttons (1 is the rightmost) and the dividers between them; their scripts
            // size and place them for the difficulty when they start.
            var size = SizeUtils.getBottomBottonSize();
            for (var i = 1; i <= 6; i++)
            {
                var button = Obj("Button" + i, null);
                // Each lane gets its own tag, Button1 to Button6. Unity throws if a tag is not
                // defined in the project, and the same holds for the other tags set here.
                button.tag = "Button" + i;
                button.transform.localScale = size;
                // The x centre steps left from the right screen edge by button widths and divider
                // gaps. For example, with a screen width of 6, a button width of 1 and a divider
                // of 0.1, i = 1 gives 2.5 and i = 2 gives 1.4. The y value puts each button's
                // bottom edge on the bottom of the screen.
                button.transform.position = new Vector2(SizeUtils.getScreenSizeInSpace().x / 2 - (2 * i - 1) * size.x / 2 - (i - 1) * SizeUtils.getDividerWith(), size.y / 2 - SizeUtils.getScreenSizeInSpace().y / 2);
                // A collider of size one in local units, scaled by localScale = size, covers the
                // button exactly.
                button.AddComponent<BoxCollider2D>().size = Vector2.one;
                button.AddComponent<SpriteRenderer>();
                var buttonScript = button.AddComponent<BottomButttonScript>();
                // Each button gets its own AudioSource, which stays silent at start.
                buttonScript.noiseAudioSourcce = button.AddComponent<AudioSource>();
                buttonScript.noiseAudioSourcce.playOnAwake = false;
                buttonScript.positionNumberFromRight = i;
                buttonScript.cameraScript = cs;
                // The selected and error images are RectTransform children of a plain object and
                // both start hidden.
                buttonScript.selectedImage = UI("selectedImage", button, false);
                buttonScript.errorImage = UI("errorImage", button, false);
            }

            // Five dividers for the five gaps between six buttons, numbered from the right like
            // the buttons.
            for (var i = 1; i <= 5; i++)
            {
                var divider = Obj("Divider" + i, null);
                divider.AddComponent<SpriteRenderer>();
                divider.AddComponent<DividerScript>().positionNumberFromRight = i;
            }
        }

        /// <summary>
        /// A null parent leaves the object at the scene root. With worldPositionStays false, the
        /// child keeps its default local position, rotation and scale under its parent.
        /// </summary>
        private static GameObject Obj(string name, GameObject parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Unlike Obj, UI needs a non-null parent, since it reads parent.transform without a check.
        /// </summary>
        private static GameObject UI(string name, GameObject parent, bool active)
        {
            // Passing the RectTransform type at creation makes it replace the plain Transform.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            // The active flag is set after parenting, and an inactive object also hides all of its
            // children.
            go.SetActive(active);
            return go;
        }

        private static Text Txt(string name, GameObject parent)
        {
            // Text objects are always created active, so whether they show depends only on their
            // parent chain.
            return UI(name, parent, true).AddComponent<Text>();
        }
    }
}
