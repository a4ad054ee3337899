/*
 * Runs one level of a rhythm game: plays the chosen song and, frame by frame, compares its
 * playback position in milliseconds with the next due time in each list of the static MusicItem.
 * When a time is reached, it spawns pooled falling circles in fixed screen columns, pulses sizes,
 * drives the starter-circle countdown and switches colours. setMusicData must fill the static song
 * data before this component's Start runs. Start builds the column positions and resets every list
 * cursor, and resetGameDataForCurrentLevel repeats that reset between steps, which raise the audio
 * pitch and the fall speed. Misses count toward a per-step limit that opens a paid or ad-based
 * resume dialog, and three pre-level boosters (fast, shield, extra errors) are chosen before play
 * and consumed when play starts.
 */
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Collections;
using TapsellSDK;

public class CameraScript : MonoBehaviour
{
    /// <summary>
    /// Read by Start and by the column and spacing helpers to pick 4, 6 or 5 columns for 1, 2 or
    /// any other value, so it must be set before the level scene starts.
    /// </summary>
    public static int dificaulty = 2; //1-->Easy   2-->Normal   3-->Hard

    /// <summary>
    /// Song data shared through static fields so it outlives the menu scene that sets it; only
    /// setMusicData writes it, and unloadData clears the item.
    /// </summary>
    private static MusicItem currentMusicItem;
    private static string leaderboardId;
    private static long msl;
    private static AudioClip currentAudioClip;
    private static bool isTutorial;

    public AudioSource audioSource;
    public Image bgBtns;
    public GameObject boosterBg;
    public GameObject boosterRing;
    public GameObject boostersBtnPanel;
    public Sprite buttons5;
    public Sprite buttons6;
    public GameObject circle;
    private int circlesDeltaTime;
    private float circlesStartPosY;
    private int continusCircleLimitTime;
    private ChangeColorEventData currentColor;
    public Canvas dialogsCanvas;
    /// <summary>
    /// X centres of the playable columns, ordered from left to right, built once in Start.
    /// Spawning, miss-column lookup and the no-repeat fallbacks all index into this array, so its
    /// length has to match dificaulty.
    /// </summary>
    private static float[] randomLevels;
    /// <summary>
    /// FIFO pool of inactive circle objects: circles come back through deactiveCircle and
    /// createOrRuseCircle takes from the front.
    /// </summary>
    private readonly ArrayList deacivePool = new ArrayList();
    public EndDialogScript endDialog;
    public Text errorBoosterCount;
    public GameObject errorBoosterSelected;
    public GameObject errorBoosterUnSelected;
    public GameObject errordBoosterEffect;
    public ErrorDialogScript errorDialogScript;
    public Text fastBoosterCount;
    public GameObject fastBoosterSelected;
    public GameObject fastBoosterUnSelected;
    public AudioSource fastMusicAudioSource;
    private float fastMusicScale;
    public Animator gramaphoneDiskAnimator;
    public HeartDialogScript heartDialogScript;
    public GameObject inGameShiledBtn;
    private bool is20PercentWent;
    private bool is40PercentWent;
    private bool is60PercentWent;
    private bool is80PercentWent;

    public bool isEnd;
    private bool isFadingOutTutorial;
    private bool isFastBoosterEnabled;
    private bool isFirsCircleReleased;
    private bool isFirsLineCircleReleased;
    private bool isLevelEnded;
    public bool isPaused;
    public bool isRepeated;
    private bool isShieldBoosterEnabled;
    private bool isStarted;
    public bool isTesting;
    /// <summary>
    /// Starts at -1 so the first call to getNextNotRepeatedRand from getRandXPos compares against a
    /// value that is not a column centre.
    /// </summary>
    private float lastCircleXPosition = -1;
    /// <summary>
    /// Each last* int holds the next due time in song milliseconds for one list, and its *Index
    /// partner holds the next list position. int.MaxValue marks a list that is empty or used up, so
    /// the time comparison in Update can never fire for it again.
    /// </summary>
    private int lastBase1;
    private int lastBase1Index;
    private int lastBase2;
    private int lastBase2Index;
    private int lastBase3;
    private int lastBase3Index;
    private int lastBeat;
    private int lastBeatIndex;
    private int lastChangeColorFastList;
    private int lastChangeColorFastListIndex;
    private int lastChangeColorSlowList;
    private int lastChangeColorSlowListIndex;
    private int lastCircleTime;
    private int lastDoubleLongBeat;
    private int lastDoubleLongBeatIndex;
    private int lastLongBeat;
    private int lastLongBeatIndex;
    private int lastPrimarryStarterBeat;
    private int lastPrimarryStarterBeatIndex;
    private int lastSecondryStarterBeat;
    private int lastSecondryStarterBeatIndex;
    public Image lines;
    public Sprite lines5;
    public Sprite lines6;
    public Image linesOverlay;
    public Sprite linesOverlay5;
    public Sprite linesOverlay6;
    private Camera myCamera;
    /// <summary>
    /// Coin price of resuming after too many misses; it doubles before each error dialog is shown,
    /// so the first offer costs 40, then 80.
    /// </summary>
    private int numOfFailResumeHeart = 20;
    public NegetiveCountScript negetiveCountScriptInGame;
    public NegetiveCountScript negetiveCountScriptInPaues;
    public Text pauseCurrentScore;
    public GameObject pauseDialog;
    public GameObject pauseHeartCountText;
    public GameObject pauseInfiniteImage;
    public Text pauseMyBestScore;
    public GameObject playButton;
    public RewardsCanvasScript rewardsCanvasScript;
    public InGameTotalScoreScript scoreScript;
    public List<int> selectedCircles = new List<int>();
    public Text shieldBoosterCount;
    public GameObject shieldBoosterEffect;
    public GameObject shieldBoosterSelected;
    public Text shieldBoosterTimer;
    /// <summary>
    /// Seconds of shield left once it is activated; Update counts it down only while the shield is
    /// on.
    /// </summary>
    private float shieldRemainingTimeInSecond = 5f;
    public GameObject shieldBoosterUnSelected;
    /// <summary>
    /// Overwritten to 7 in Start and recomputed per step in startNextStepWithDelay, so the
    /// inspector value has no effect on play.
    /// </summary>
    public float speed = 30.0f;
    public int step = 1;
    public Image starsRewardLines;
    public GameObject StarterCircleGO;
    private StarterCircleCanvasScript StarterCircleScript;
    public Text textOfErrorDialog;
    public GameObject textOfErrorDialogVideoBtn;
    public GameObject loadingOfErrorDialogVideoBtn;
    public TutorialBackgroundScript tutorialPanel;
    public GameObject warning1;
    public GameObject warning2;
    public GameObject warning3;
    public GameObject warning4;
    public GameObject warning5;
    public GameObject warning6;

    /// <summary>
    /// Stores everything the level needs in the statics before the game scene loads; Start and
    /// resetGameDataForCurrentLevel read currentMusicItem directly, so calling this afterwards will
    /// not re-time a level that is already running.
    /// </summary>
    public static void setMusicData(MusicItem musicItem, string leaderboardId, long msl, AudioClip currentAudioClip, bool isTutorial, int dificaulty)
    {
        currentMusicItem = musicItem;
        CameraScript.leaderboardId = leaderboardId;
        CameraScript.msl = msl;
        CameraScript.currentAudioClip = currentAudioClip;
        CameraScript.isTutorial = isTutorial;
        CameraScript.dificaulty = dificaulty;
    }

    /// <summary>
    /// Unloads the song clip through Resources and drops the item, after which getCurrentMusicItem
    /// returns null.
    /// </summary>
    public static void unloadData()
    {
        Resources.UnloadAsset(currentAudioClip);
        currentMusicItem = null;
    }

    public static MusicItem getCurrentMusicItem()
    {
        return currentMusicItem;
    }

    public static string getCurrentLeaderboardId()
    {
        return leaderboardId;
    }

    public static long getMsl()
    {
        return msl;
    }

    public static bool getIsTutorial()
    {
        return isTutorial;
    }

    /// <summary>
    /// Order matters here: randomLevels and audioSource must exist before
    /// resetGameDataForCurrentLevel, because that method reads audioSource.pitch to time the
    /// circles.
    /// </summary>
    private void Start()
    {
        speed = 7;
        StarterCircleScript = StarterCircleGO.GetComponent<StarterCircleCanvasScript>();
        myCamera = GetComponent<Camera>();
        currentColor = ColorUtils.getCurrentGameColor();

        // Column centres are multiples of one column pitch, the button width plus the divider.
        // With a button width of 1 and a divider of 0.2 (pitch 1.2), the four easy columns sit at
        // -1.8, -0.6, 0.6 and 1.8. Only the 6- and 5-column branches swap the line and button
        // sprites; the easy layout keeps the sprites already on the images.
        if (dificaulty == 1)
        {
            randomLevels = new float[]
            {
            -1.5f * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
            -(SizeUtils.getBottomBottonSize().x / 2 + SizeUtils.getDividerWith() / 2),
            SizeUtils.getBottomBottonSize().x / 2 + SizeUtils.getDividerWith() / 2,
            1.5f * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith())
            };
        }
        else if (dificaulty == 2)
        {
            randomLevels = new float[]
                    {
                    -2.5f * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
                    -1.5f * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
                    -(SizeUtils.getBottomBottonSize().x / 2 + SizeUtils.getDividerWith() / 2),
                    SizeUtils.getBottomBottonSize().x / 2 + SizeUtils.getDividerWith() / 2,
                    1.5f * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
                    2.5f * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith())
                    };

            lines.sprite = lines6;
            linesOverlay.sprite = linesOverlay6;
            bgBtns.sprite = buttons6;
        }
        else
        {
            // The five-column layout is centred on 0, so with pitch 1.2 the centres are -2.4,
            // -1.2, 0, 1.2 and 2.4.
            randomLevels = new float[]
                    {
                    -2 * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
                    -1 * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
                    0 ,
                    1 * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith()),
                    2 * (SizeUtils.getBottomBottonSize().x + SizeUtils.getDividerWith())
                    };

            lines.sprite = lines5;
            linesOverlay.sprite = linesOverlay5;
            bgBtns.sprite = buttons5;
        }

        audioSource = GetComponent<AudioSource>();
        // Circles spawn just above the top edge: half a screen up, plus half a circle, plus the
        // configured centre offset.
        circlesStartPosY =
            SizeUtils.getScreenSizeInSpace().y / 2 + SizeUtils.getCircleWidthInSpace() / 2 + SizeUtils.getCircleCenterOffset().y;

        resetGameDataForCurrentLevel();
        updateBoosterCountsText();

        if (isTutorial)
        {
            boostersBtnPanel.SetActive(false);
        }

        // Keeps the booster count labels in step with purchases; OnDestroy removes the handler.
        HeartUtils.countsChanged += updateBoosterCountsText;

        // Ads are only preloaded outside the tutorial and only when the loader singleton exists.
        if (!isTutorial && AdLoader.Instance != null)
        {
            AdLoader.Instance.loadNativeAdsInList();
            AdLoader.Instance.loadNativeBannerAdAfterLevel();
            AdLoader.Instance.loadMainPageNativeIcon();
        }

        // Tells the menu whether to open in its list view when the player returns; after the
        // tutorial it does not.
        MenuPageScript.openInList = !isTutorial;

        // The fast booster is offered only on difficulty 1; on other difficulties both of its
        // buttons are hidden.
        if (dificaulty != 1)
        {
            fastBoosterSelected.SetActive(false);
            fastBoosterUnSelected.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Time.timeScale is restored here because the fast booster sets it to 20, and leaving the
        // scene mid-boost would otherwise carry that speed into the next scene.
        HeartUtils.countsChanged -= updateBoosterCountsText;
        Time.timeScale = 1f;
    }

    private void Update()
    {
        // Escape is handled even before the level starts. Shop panels close first. Otherwise the
        // game pauses if it is running; if it is already paused, only the end dialog reacts, by
        // going home, and the pause and error dialogs ignore the key.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (heartDialogScript.isShowingAnyAddtPanel())
            {
                heartDialogScript.closeAllPanels();
            }
            else
            {
                if (!isPaused)
                {
                    onPauseClick();
                }
                else
                {
                    if (pauseDialog.gameObject.activeSelf)
                    {
                    }
                    else if (endDialog.gameObject.activeSelf)
                    {
                        onHomeClick();
                    }
                    else if (errorDialogScript.gameObject.activeSelf)
                    {
                    }
                }
            }
        }

        if (!isStarted || isPaused)
        {
            return;
        }

        // The shield timer shows only the whole-seconds part of the remaining time, so 4.3 s
        // displays "4". Once the time drops below zero, the next frame clears every circle on
        // screen and removes the effect, and the shield cannot come back because its button was
        // destroyed on use.
        if (isShieldBoosterEnabled && shieldRemainingTimeInSecond >= 0) // workaround
        {
            shieldRemainingTimeInSecond -= Time.deltaTime;
            var remaining = TimeSpan.FromSeconds(shieldRemainingTimeInSecond);
            shieldBoosterTimer.text = string.Format("{0:D1}", remaining.Seconds);
        }
        else if (isShieldBoosterEnabled)
        {
            clearInPageCircle();
            isShieldBoosterEnabled = false;
            Destroy(shieldBoosterEffect);
        }

        // In the tutorial the music starts fading 2.5 s before the item's end time, without
        // stopping the clip.
        if (isTutorial && !isFadingOutTutorial && audioSource.time * 1000 >= currentMusicItem.endTime - 2500)
        {
            isFadingOutTutorial = true;
            StartCoroutine(AudioUtils.fadeOutAndNotStopClip(audioSource));
        }

        // The song clock in milliseconds that every list is compared against. With the fast
        // booster it is scaled: a 180 s clip gives fastMusicScale 180 / 5.43 ≈ 33.1, so one second
        // of audio position counts as about 33,100 ms of beat time. Without a playing clip it
        // stays 0, and nothing fires.
        var time = 0;

        if (isFastBoosterEnabled && fastMusicAudioSource && fastMusicAudioSource.clip)
        {
            time = (int)(audioSource.time * fastMusicScale * 1000);
        }
        else if (audioSource && audioSource.clip)
        {
            time = (int)(audioSource.time * 1000);
        }

        // Runs once per step, guarded by isLevelEnded. The tutorial finishes straight away with
        // one reward and the end dialog. Normal play hands over to startNextStepWithDelay. On the
        // frame the end is detected the spawning below still runs; on later frames the else branch
        // returns early until the next step clears the flag.
        if (!isLevelEnded && time >= currentMusicItem.endTime) // workaround
        {
            if (isTutorial)
            {
                isLevelEnded = true;
                rewardsCanvasScript.levelFinished(1);
                pause();
                onEndGameClick();
            }
            else
            {
                isLevelEnded = true;
                StartCoroutine(startNextStepWithDelay());

                try
                {
                    FirebaseHelper.getInstance().LogEvent("gamepage_end_step", "step", step.ToString());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        else if (isLevelEnded)
        {
            return;
        }

        // Spawn priority is plain beat, then long beat, then double long beat: at most one of them
        // fires per frame, and any other that is due waits for a later frame. Beat times are
        // shifted earlier by circlesDeltaTime so that a circle reaches the buttons on the beat.
        if (time >= lastBeat)
        {
            var circle1 = createOrRuseCircle();
            float circle1X;

            // The first tutorial circle always lands in column index 3, which exists in every
            // layout.
            if (isTutorial && !isFirsCircleReleased)
            {
                circle1X = randomLevels[3];
                isFirsCircleReleased = true;
            }
            else
            {
                circle1X = getRandXPos(time);
            }

            circle1.transform.position = new Vector2(circle1X, circlesStartPosY);

            {
                lastBeatIndex++;

                // A second circle is added either always (on the five-column difficulty) or when
                // the next beat has exactly the same time as this one. In the second case that
                // duplicate entry is consumed by the extra index increment, so it does not spawn
                // again on its own. Paired circles are plain taps, with lineDuration 0.
                if (dificaulty == 3 || (lastBeatIndex < currentMusicItem.beatList.Count && lastBeat == currentMusicItem.beatList[lastBeatIndex] - circlesDeltaTime))
                {
                    var circle2 = createOrRuseCircle();
                    float circle2X;

                    if (dificaulty == 3)
                    {
                        circle2X = getNextNotRepeatedRand(circle1X);
                    }
                    else
                    {
                        circle2X = getNextNotRepeatedRand(circle1X);
                        lastBeatIndex++;
                    }

                    circle2.transform.position = new Vector2(circle2X, circlesStartPosY);

                    var script1 = circle1.GetComponent<CircleScript>();
                    var script2 = circle2.GetComponent<CircleScript>();
                    script1.lineDuration = 0;
                    script2.lineDuration = 0;
                    script1.circleWillStarted();
                    script2.circleWillStarted();
                    script1.isStarted = true;
                    script2.isStarted = true;
                }
                else
                {
                    var script1 = circle1.GetComponent<CircleScript>();
                    script1.circleWillStarted();
                    script1.isStarted = true;

                    // In testing mode the circle is stamped with its unshifted beat time, which is
                    // the music time it should be hit at.
                    if (isTesting)
                    {
                        script1.time = lastBeat + circlesDeltaTime;
                    }
                }
            }

            // The check runs after the index has already moved past the beat just used, so the
            // cursor points at the next beat or is parked at int.MaxValue.
            if (lastBeatIndex >= currentMusicItem.beatList.Count)
            {
                lastBeat = int.MaxValue;
            }
            else
            {
                lastBeat = currentMusicItem.beatList[lastBeatIndex] - circlesDeltaTime;
            }
        }
        else if (time >= lastLongBeat)
        {
            var circle1 = createOrRuseCircle();
            float circle1X;

            if (isTutorial && !isFirsLineCircleReleased)
            {
                circle1X = randomLevels[3];
                isFirsLineCircleReleased = true;
            }
            else
            {
                circle1X = getRandXPos(time);
            }

            circle1.transform.position = new Vector2(circle1X, circlesStartPosY);

            var script1 = circle1.GetComponent<CircleScript>();
            script1.lineDuration = (currentMusicItem.longBeatList[lastLongBeatIndex + 1] - currentMusicItem.longBeatList[lastLongBeatIndex]) / 1000f;
            script1.circleWillStarted();
            script1.isStarted = true;

            lastLongBeatIndex++;
            lastLongBeatIndex++;

            if (lastLongBeatIndex >= currentMusicItem.longBeatList.Count)
            {
                lastLongBeat = int.MaxValue;
            }
            else
            {
                lastLongBeat = currentMusicItem.longBeatList[lastLongBeatIndex] - circlesDeltaTime;
            }
        }
        else if (time >= lastDoubleLongBeat)
        {
            {
                var circle1 = createOrRuseCircle();
                var circle1X = getRandXPos(time);
                circle1.transform.position = new Vector2(circle1X, circlesStartPosY);

                var circle2 = createOrRuseCircle();
                var circle2X = getNextNotRepeatedRand(circle1X);
                circle2.transform.position = new Vector2(circle2X, circlesStartPosY);

                var script1 = circle1.GetComponent<CircleScript>();
                var script2 = circle2.GetComponent<CircleScript>();
                script1.lineDuration =
                    (currentMusicItem.doubleLongBeatList[lastDoubleLongBeatIndex + 1] - currentMusicItem.doubleLongBeatList[lastDoubleLongBeatIndex]) /
                    1000f;
                script2.lineDuration =
                    (currentMusicItem.doubleLongBeatList[lastDoubleLongBeatIndex + 1] - currentMusicItem.doubleLongBeatList[lastDoubleLongBeatIndex]) /
                    1000f;
                script1.circleWillStarted();
                script2.circleWillStarted();
                script1.isStarted = true;
                script2.isStarted = true;

                lastDoubleLongBeatIndex++;
                lastDoubleLongBeatIndex++;

                if (lastDoubleLongBeatIndex >= currentMusicItem.doubleLongBeatList.Count)
                {
                    lastDoubleLongBeat = int.MaxValue;
                }
                else
                {
                    lastDoubleLongBeat = currentMusicItem.doubleLongBeatList[lastDoubleLongBeatIndex] - circlesDeltaTime;
                }
            }
        }

        // The three base lists fire size pulses of growing strength (1.15, 1.4, 2.1) on their
        // unshifted times, with base1 taking priority, then base2, then base3, at most one per
        // frame.
        if (time >= lastBase1)
        {
            EventManager.TriggerEvent("changeSizeEvent", new ChangeSizeEventData(1.15f));

            lastBase1Index++;

            if (lastBase1Index >= currentMusicItem.base1List.Count)
            {
                lastBase1 = int.MaxValue;
            }
            else
            {
                lastBase1 = currentMusicItem.base1List[lastBase1Index];
            }
        }
        else if (time >= lastBase2)
        {
            EventManager.TriggerEvent("changeSizeEvent", new ChangeSizeEventData(1.4f));

            lastBase2Index++;

            if (lastBase2Index >= currentMusicItem.base2List.Count)
            {
                lastBase2 = int.MaxValue;
            }
            else
            {
                lastBase2 = currentMusicItem.base2List[lastBase2Index];
            }
        }
        else if (time >= lastBase3)
        {
            EventManager.TriggerEvent("changeSizeEvent", new ChangeSizeEventData(2.1f));

            lastBase3Index++;

            if (lastBase3Index >= currentMusicItem.base3List.Count)
            {
                lastBase3 = int.MaxValue;
            }
            else
            {
                lastBase3 = currentMusicItem.base3List[lastBase3Index];
            }
        }

        //starters 

        if (time >= lastSecondryStarterBeat)
        {
            StarterCircleScript.OnSecendryStarterBeat();

            lastSecondryStarterBeatIndex++;

            if (lastSecondryStarterBeatIndex >= currentMusicItem.secondryStarterBeat.Count)
            {
                lastSecondryStarterBeat = int.MaxValue;
            }
            else
            {
                lastSecondryStarterBeat = currentMusicItem.secondryStarterBeat[lastSecondryStarterBeatIndex];
            }
        }
        else if (time >= lastPrimarryStarterBeat)
        {
            StarterCircleScript.OnPrimarryStarterBeat(currentMusicItem.primarryStarterBeat.Count - 1 == lastPrimarryStarterBeatIndex,
                lastPrimarryStarterBeatIndex);

            lastPrimarryStarterBeatIndex++;

            if (lastPrimarryStarterBeatIndex >= currentMusicItem.primarryStarterBeat.Count)
            {
                lastPrimarryStarterBeat = int.MaxValue;
            }
            else
            {
                lastPrimarryStarterBeat = currentMusicItem.primarryStarterBeat[lastPrimarryStarterBeatIndex];
            }
        }

        //colors

        if (time >= lastChangeColorSlowList)
        {
            ColorUtils.goToNextColor();
            currentColor = ColorUtils.getCurrentGameColor();
            currentColor.duration = 1.4f;
            EventManager.TriggerEvent("changeColorEvent", currentColor);

            lastChangeColorSlowListIndex++;

            if (lastChangeColorSlowListIndex >= currentMusicItem.changeColorSlowList.Count)
            {
                lastChangeColorSlowList = int.MaxValue;
            }
            else
            {
                lastChangeColorSlowList = currentMusicItem.changeColorSlowList[lastChangeColorSlowListIndex];
            }
        }
        else if (time >= lastChangeColorFastList)
        {
            ColorUtils.goToNextColor();
            currentColor = ColorUtils.getCurrentGameColor();
            currentColor.duration = 0.01f;
            EventManager.TriggerEvent("changeColorEvent", currentColor);

            lastChangeColorFastListIndex++;

            if (lastChangeColorFastListIndex >= currentMusicItem.changeColorFastList.Count)
            {
                lastChangeColorFastList = int.MaxValue;
            }
            else
            {
                lastChangeColorFastList = currentMusicItem.changeColorFastList[lastChangeColorFastListIndex];
            }
        }
    }

    /// <summary>
    /// Builds a new circle from the prefab at the origin and gives it a reference back to this
    /// component.
    /// </summary>
    private GameObject createNewCircle()
    {
        var newCircle = Instantiate(circle, new Vector2(0, 0), new Quaternion(0, 0, 0, 0));

        var script = newCircle.GetComponent<CircleScript>();
        script.cameraScript = this;
        script.setCustomSprite();

        return newCircle;
    }

    /// <summary>
    /// Hands out the oldest pooled circle. If the pool is empty, it creates one, adds it to the
    /// pool and calls itself once, and that second call finds the pool non-empty.
    /// </summary>
    private GameObject createOrRuseCircle()
    {
        if (deacivePool.Count != 0)
        {
            var pooledCircle = deacivePool[0] as GameObject;
            deacivePool.RemoveAt(0);

            var script = pooledCircle.GetComponent<CircleScript>();
            // This also zeroes the duration on the shared currentColor object.
            currentColor.duration = 0;
            // Progress is the audio position over the song end. The first circle handed out after
            // each 20% mark is tagged with that mark, at most one tag per call, and every other
            // circle gets 0. For example, at 45% with no marks used yet, this circle gets 20 and
            // the next one gets 40.
            var progress = audioSource.time * 1000 / getCurrentMusicItem().endTime;

            if (!is20PercentWent && progress >= 0.2)
            {
                is20PercentWent = true;
                script.percent = 20;
            }
            else if (!is40PercentWent && progress >= 0.4)
            {
                is40PercentWent = true;
                script.percent = 40;
            }
            else if (!is60PercentWent && progress >= 0.6)
            {
                is60PercentWent = true;
                script.percent = 60;
            }
            else if (!is80PercentWent && progress >= 0.8)
            {
                is80PercentWent = true;
                script.percent = 80;
            }
            else
            {
                script.percent = 0;
            }
            return pooledCircle;
        }

        deacivePool.Add(createNewCircle());
        return createOrRuseCircle();
    }

    /// <summary>
    /// Returns a circle to the back of the reuse queue; this method does not change its active
    /// state.
    /// </summary>
    public void deactiveCircle(GameObject circleObject)
    {
        deacivePool.Add(circleObject);
    }

    /// <summary>
    /// Called for a miss. While the fast or shield booster is active, a miss instead adds 2 to the
    /// score. Otherwise the column under the position flashes its warning for 0.3 s; position 0,
    /// the gap between buttons, has no warning to flash.
    /// </summary>
    public void createAndReleaseNegetiveScore(int score, Vector2 pos)
    {
        if (isFastBoosterEnabled || isShieldBoosterEnabled)
        {
            scoreScript.increaseScore(2);
        }
        else
        {
            switch (getColumnNumByPosiyionFromRight(pos))
            {
                case 1:
                    warning1.SetActive(true);
                    StartCoroutine(disactiveAfter(0.3f, warning1));
                    break;
                case 2:
                    warning2.SetActive(true);
                    StartCoroutine(disactiveAfter(0.3f, warning2));
                    break;
                case 3:
                    warning3.SetActive(true);
                    StartCoroutine(disactiveAfter(0.3f, warning3));
                    break;
                case 4:
                    warning4.SetActive(true);
                    StartCoroutine(disactiveAfter(0.3f, warning4));
                    break;
                case 5:
                    warning5.SetActive(true);
                    StartCoroutine(disactiveAfter(0.3f, warning5));
                    break;
                case 6:
                    warning6.SetActive(true);
                    StartCoroutine(disactiveAfter(0.3f, warning6));
                    break;
            }

            // Tutorial misses flash a warning but are not counted. Both counters are kept equal,
            // one shown in game and one in the pause dialog.
            if (!isTutorial)
            {
                negetiveCountScriptInGame.increase();
                negetiveCountScriptInPaues.increase();
            }

            // The check is for equality, so the error dialog opens only on the miss that is
            // exactly one over the limit. It pauses the game and offers a resume at double the
            // previous coin price.
            if (negetiveCountScriptInGame.numOfNegetives == negetiveCountScriptInGame.numOfNegetivesLimited + 1)
            {
                isRepeated = true;
                pause();

                numOfFailResumeHeart = numOfFailResumeHeart * 2;
                errorDialogScript.show(0.6f, numOfFailResumeHeart);

                dialogsCanvas.gameObject.SetActive(true);
                heartDialogScript.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the object after the given number of scaled seconds.
    /// </summary>
    IEnumerator disactiveAfter(float seconds, GameObject mobject)
    {
        yield return new WaitForSeconds(seconds);
        mobject.SetActive(false);
    }

    /// <summary>
    /// Returns without starting if the clip or the beat list is missing. If the song has no primary
    /// starter beats, the starter circle is hidden before it is told that play was pressed.
    /// </summary>
    public void onPlayButtonClick()
    {
        if (currentAudioClip == null || currentMusicItem.beatList == null)
        {
            return;
        }

        if (currentMusicItem.primarryStarterBeat == null || currentMusicItem.primarryStarterBeat.Count == 0)
        {
            StarterCircleScript.gameObject.SetActive(false);
        }

        StarterCircleScript.playButtonClicked();

        // Only the first step assigns the clip. Later steps reuse it and reopen the end-of-level
        // check that startNextStepWithDelay left closed.
        if (step==1)
        {
            audioSource.clip = currentAudioClip;
        }
        else
        {
            isLevelEnded = false;
        }

        audioSource.Play();
        gramaphoneDiskAnimator.enabled = true;
        isStarted = true;

        // Boosters are charged here, at play time, for each one whose selected state is shown, not
        // when they are toggled, and then the booster panel is hidden.
        if (fastBoosterSelected.activeInHierarchy)
        {
            HeartUtils.decreaseFastBoosterCount();
        }

        if (shieldBoosterSelected.activeInHierarchy)
        {
            HeartUtils.decreaseShieldBoosterCount();
        }

        if (errorBoosterSelected.activeInHierarchy)
        {
            HeartUtils.decreaseErrorBoosterCount();
        }

        boostersBtnPanel.SetActive(false);

        // The fast booster runs the game at 20 times speed with the real song muted, plays the
        // separate fast clip, and scales the beat clock by clip length / 5.43 (see Update).
        if (isFastBoosterEnabled)
        {
            fastMusicScale = audioSource.clip.length / 5.43f;
            Time.timeScale = 20f;
            audioSource.volume = 0;
            boosterBg.SetActive(true);
            boosterRing.SetActive(true);

            if (fastMusicAudioSource != null && fastMusicAudioSource.clip != null)
            {
                fastMusicAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// Ignored while already paused or once the step has ended. In testing mode it prints the
    /// selected circle ids joined with commas, for example "3,5,".
    /// </summary>
    public void onPauseClick()
    {
        if (isPaused || isLevelEnded)
        {
            return;
        }

        if (isTesting)
        {
            print("helooo");
            var circles = string.Empty;

            foreach (var c in selectedCircles)
            {
                circles = circles + c + ",";
            }

            print(circles);
        }

        pauseCurrentScore.text = scoreScript.getScoreNum().ToString();
        pauseMyBestScore.text = DBUtils.getMusicBest(getCurrentMusicItem().id, msl).ToString();
        pauseDialog.SetActive(true);
        dialogsCanvas.gameObject.SetActive(true);
        heartDialogScript.gameObject.SetActive(true);
        pause();
    }

    /// <summary>
    /// The tutorial resumes at once. Normal play first replays the four-beat starter countdown.
    /// </summary>
    public void onResumeClick()
    {
        pauseDialog.SetActive(false);
        dialogsCanvas.gameObject.SetActive(false);
        heartDialogScript.gameObject.SetActive(false);

        if (isTutorial)
        {
            isPaused = false;
            audioSource.Play();
            gramaphoneDiskAnimator.enabled = true;
        }
        else
        {
            StartCoroutine(showCounterAndResume());
        }
    }

    /// <summary>
    /// If coins are short, the coin shop opens and the game stays paused. Otherwise it pays,
    /// resumes, and then logs the spend; a logging exception is caught and printed, so it cannot
    /// undo the resume.
    /// </summary>
    public void onResumeInErrorClick()
    {
        if (HeartUtils.getCoinCount() < numOfFailResumeHeart)
        {
            //not  enogh coin try to buy
            heartDialogScript.onCoinsCountClick();
        }
        else
        {
            HeartUtils.decreaseCoin(numOfFailResumeHeart);
            resumeInError();

            try
            {
                var param = new Parameter[] {
                    new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName,
                        HeartUtils.Coin),
                    new Parameter(FirebaseAnalytics.ParameterValue, numOfFailResumeHeart),
                    new Parameter(FirebaseAnalytics.ParameterItemName, "ResuemInError")
                };

                FirebaseHelper.getInstance().LogEvent(
                    FirebaseAnalytics.EventSpendVirtualCurrency,
                    param
                    );

                FirebaseHelper.getInstance().LogEvent("currency_coin", "spend", numOfFailResumeHeart);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// The reward listener resumes only for a rewarded and completed view and shows a toast for a
    /// view that was not finished. The button shows loading until any callback of the request
    /// arrives. On success the ad is shown only if this object is still active; every other
    /// callback just restores the button and shows a toast.
    /// </summary>
    public void onResumeWithVideoClicked()
    {
        Tapsell.setRewardListener(result =>
        {
            if (result.rewarded)
            {
                if (result.completed)
                {
                   resumeInError();
                }
                else
                {
                    new ToastMessage().showToastOnUiThread("لطفا ویدئو را تا انتها مشاهده کنید");
                }
            }
        });
        rewardedBtnShowLoading();
        Tapsell.requestAd("YOUR_TAPSELL_ZONE_ID", false,
                result =>
                {
                    rewardedBtnShowPrimary();
                    if (gameObject.activeSelf)
                    {
                        var showOptions = new TapsellShowOptions();
                        showOptions.backDisabled = true;
                        showOptions.immersiveMode = false;
                        showOptions.rotationMode = TapsellShowOptions.ROTATION_UNLOCKED;
                        showOptions.showDialog = false;
                        Tapsell.showAd(result, showOptions);
                    }
                }, zoneId =>
                {
                    rewardedBtnShowPrimary();
                    new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");

                }, error =>
                {
                    rewardedBtnShowPrimary();
                    new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
                }, zoneId =>
                {
                    rewardedBtnShowPrimary();
                    new ToastMessage().showToastOnUiThread("عدم دسترسی به اینترنت");
                }, result =>
                {
                    rewardedBtnShowPrimary();
                    new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
                });
    }

    /// <summary>
    /// Clears every circle in view so the player does not resume into a miss, resets both miss
    /// counters to zero, closes the dialogs, and resumes through the countdown.
    /// </summary>
    private void resumeInError()
    {
        clearInPageCircle();
        negetiveCountScriptInGame.resetNegetiveCount();
        negetiveCountScriptInPaues.resetNegetiveCount();

        errorDialogScript.gameObject.SetActive(false);
        dialogsCanvas.gameObject.SetActive(false);
        heartDialogScript.gameObject.SetActive(false);

        StartCoroutine(showCounterAndResume());
    }

    private void rewardedBtnShowPrimary()
    {
        textOfErrorDialogVideoBtn.SetActive(true);
        loadingOfErrorDialogVideoBtn.SetActive(false);
    }

    private void rewardedBtnShowLoading()
    {
        textOfErrorDialogVideoBtn.SetActive(false);
        loadingOfErrorDialogVideoBtn.SetActive(true);
    }

    /// <summary>
    /// A restart costs one heart and reloads the game scene, which keeps the static song data.
    /// Without hearts, the heart shop opens instead.
    /// </summary>
    public void onRestartClickInPause()
    {
        if (!HeartUtils.hasAnyHeart())
        {
            heartDialogScript.onHeartCountClick();
        }
        else
        {
            HeartUtils.decreaseHeart();
            SceneManager.LoadScene("main", LoadSceneMode.Single);
        }
    }

    /// <summary>
    /// Same as the pause restart, but also stops the intro music if it is playing.
    /// </summary>
    public void onRestartClickInEnd()
    {
        if (!HeartUtils.hasAnyHeart())
        {
            heartDialogScript.onHeartCountClick();
        }
        else
        {
            HeartUtils.decreaseHeart();

            if (IntroAudioScript.Instance != null)
            {
                IntroAudioScript.Instance.StopMusic();
            }

            SceneManager.LoadScene("main", LoadSceneMode.Single);
        }
    }

    public void onHomeClick()
    {
        SceneManager.LoadScene("menu", LoadSceneMode.Single);
    }

    /// <summary>
    /// With no levels rewarded it goes straight to the menu. Otherwise it shows the end dialog and
    /// sets isPaused, which stops Update's game logic while the dialog is up; the audio itself is
    /// not paused here.
    /// </summary>
    public void onEndGameClick()
    {
        if (rewardsCanvasScript.getLevelCount() == 0)
        {
            onHomeClick();
        }
        else
        {
            dialogsCanvas.gameObject.SetActive(true);
            endDialog.gameObject.SetActive(true);
            heartDialogScript.gameObject.SetActive(true);
            errorDialogScript.gameObject.SetActive(false);
            pauseDialog.SetActive(false);
            isPaused = true;
        }
    }

    //Boosters

    public void onFastBoosterClicked()
    {
        // With none owned, the toggle opens the booster shop tab instead of selecting.
        if (HeartUtils.getFastBoosterCount() <= 0)
        {
            heartDialogScript.openBoosterTab();
            heartDialogScript.gameObject.SetActive(true);
            return;
        }

        if (fastBoosterSelected.activeSelf)
        {
            isFastBoosterEnabled = false;
            fastBoosterSelected.SetActive(false);
            fastBoosterUnSelected.SetActive(true);
        }
        else
        {
            isFastBoosterEnabled = true;
            fastBoosterSelected.SetActive(true);
            fastBoosterUnSelected.SetActive(false);
        }
    }

    /// <summary>
    /// Selecting the shield only shows the in-game shield button; the shield starts when that
    /// button is pressed (onInGameShiledClicked).
    /// </summary>
    public void onShieldBoosterClicked()
    {
        if (HeartUtils.getShieldBoosterCount() <= 0)
        {
            heartDialogScript.openBoosterTab();
            heartDialogScript.gameObject.SetActive(true);
            return;
        }

        if (shieldBoosterSelected.activeSelf)
        {
            inGameShiledBtn.SetActive(false);
            shieldBoosterSelected.SetActive(false);
            shieldBoosterUnSelected.SetActive(true);
        }
        else
        {
            inGameShiledBtn.SetActive(true);
            shieldBoosterSelected.SetActive(true);
            shieldBoosterUnSelected.SetActive(false);
        }
    }

    public void onErrorBoosterClicked()
    {
        if (HeartUtils.getErrorBoosterCount() <= 0)
        {
            heartDialogScript.openBoosterTab();
            heartDialogScript.gameObject.SetActive(true);
            return;
        }

        // The error booster raises or lowers the miss limit on both counters when it is toggled,
        // so the limit is already in place before play begins. The flash effect is hidden after
        // 0.5 s by name through Invoke, so renaming deactiveErrorEffect would break it silently.
        if (errorBoosterSelected.activeSelf)
        {
            negetiveCountScriptInGame.decreaseNegetiveLimit(NegetiveCountScript.Level.Booster, true);
            negetiveCountScriptInPaues.decreaseNegetiveLimit(NegetiveCountScript.Level.Booster, true);
            errorBoosterSelected.SetActive(false);
            errorBoosterUnSelected.SetActive(true);
            errordBoosterEffect.SetActive(false);
        }
        else
        {
            negetiveCountScriptInGame.increaseNegetiveLimit(NegetiveCountScript.Level.Booster, true);
            negetiveCountScriptInPaues.increaseNegetiveLimit(NegetiveCountScript.Level.Booster, true);
            errorBoosterSelected.SetActive(true);
            Invoke("deactiveErrorEffect", .5f);
            errorBoosterUnSelected.SetActive(false);
            errordBoosterEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the shop only while the pre-level booster panel is still visible.
    /// </summary>
    public void onBackClickedInStore()
    {
        if (boostersBtnPanel.activeSelf)
        {
            heartDialogScript.gameObject.SetActive(false);
        }
    }

    private void deactiveErrorEffect()
    {
        errordBoosterEffect.SetActive(false);
    }

    /// <summary>
    /// The shield cannot be started during the fast booster. The button is destroyed, so it works
    /// once per scene, and Update then counts down shieldRemainingTimeInSecond.
    /// </summary>
    public void onInGameShiledClicked()
    {
        if (isFastBoosterEnabled)
        {
            return;
        }

        isShieldBoosterEnabled = true;
        inGameShiledBtn.SetActive(false);
        Destroy(inGameShiledBtn);
        shieldBoosterEffect.SetActive(true);
    }

    private void updateBoosterCountsText()
    {
        fastBoosterCount.text = HeartUtils.getFastBoosterCount().ToString();
        shieldBoosterCount.text = HeartUtils.getShieldBoosterCount().ToString();
        errorBoosterCount.text = HeartUtils.getErrorBoosterCount().ToString();
    }

    /// <summary>
    /// Finds every collider in a screen-sized box centred on the world origin: circles are removed
    /// through their own DestroyMe, and exploding or score circles are destroyed outright. Any
    /// exception is swallowed, so a partial clear goes unreported.
    /// </summary>
    private void clearInPageCircle()
    {
        try
        {
            var colliders = Physics2D.OverlapAreaAll(
                new Vector2(-SizeUtils.getScreenSizeInSpace().x / 2, SizeUtils.getScreenSizeInSpace().y / 2),
                new Vector2(SizeUtils.getScreenSizeInSpace().x / 2, -SizeUtils.getScreenSizeInSpace().y / 2)
            );

            foreach (var col in colliders)
            {
                if (col.tag == "Circle")
                {
                    col.gameObject.GetComponent<CircleScript>().DestroyMe();
                }
                else if (col.tag == "exploringCircle" || col.tag == "ScoreCircle")
                {
                    Destroy(col.gameObject);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Numbers the columns from the right, starting at 1. A position counts as being in a column
    /// when it lies within half a button width of that column's centre, with the left edge included
    /// and the right edge excluded. A position in a divider gap, or off the layout, returns 0. For
    /// example, with the easy layout and pitch 1.2, x = 1.8 gives 1 and x = -0.6 gives 3.
    /// </summary>
    public static int getColumnNumByPosiyionFromRight(Vector2 pos)
    {
        if (dificaulty == 1)
        {
            if (pos.x >= (randomLevels[0] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[0] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 4;
            }
            if (pos.x >= (randomLevels[1] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[1] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 3;
            }
            if (pos.x >= (randomLevels[2] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[2] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 2;
            }
            if (pos.x >= (randomLevels[3] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[3] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 1;
            }

        }
        else if (dificaulty == 3)
        {
            if (pos.x >= (randomLevels[0] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[0] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 5;
            }
            if (pos.x >= (randomLevels[1] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[1] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 4;
            }
            if (pos.x >= (randomLevels[2] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[2] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 3;
            }
            if (pos.x >= (randomLevels[3] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[3] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 2;
            }
            if (pos.x >= (randomLevels[4] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[4] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 1;
            }

        }
        else if (dificaulty == 2)
        {
            if (pos.x >= (randomLevels[0] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[0] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 6;
            }
            if (pos.x >= (randomLevels[1] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[1] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 5;
            }
            if (pos.x >= (randomLevels[2] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[2] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 4;
            }
            if (pos.x >= (randomLevels[3] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[3] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 3;
            }
            if (pos.x >= (randomLevels[4] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[4] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 2;
            }
            if (pos.x >= (randomLevels[5] - SizeUtils.getBottomBottonSize().x / 2) && pos.x < (randomLevels[5] + SizeUtils.getBottomBottonSize().x / 2))
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Called from Start and before every later step, after pitch and speed change.
    /// circlesDeltaTime is the fall lead time in ms: with a screen height of 10, a button height of
    /// 2, a circle width of 1, speed 7 and pitch 1, it is (10 - 2 + 0.5) / 7 * 1000 ≈ 1214.
    /// continusCircleLimitTime is the time a circle takes to fall 1.5 circle widths, about 214 ms
    /// with the same values.
    /// </summary>
    private void resetGameDataForCurrentLevel()
    {

        circlesDeltaTime =
            (int)(((SizeUtils.getScreenSizeInSpace().y - SizeUtils.getBottomBottonSize().y + SizeUtils.getCircleWidthInSpace() / 2) / speed) * 1000 * audioSource.pitch);
        continusCircleLimitTime = (int)((SizeUtils.getCircleWidthInSpace() * 1.5f) / speed * 1000 * audioSource.pitch);
        // Each step raises the miss limit at its own level on both counters; step 1 passes false
        // and later steps pass true, and any step past 3 uses level Four.
        switch (step)
        {
            case 1:
                negetiveCountScriptInGame.increaseNegetiveLimit(NegetiveCountScript.Level.One, false);
                negetiveCountScriptInPaues.increaseNegetiveLimit(NegetiveCountScript.Level.One, false);
                break;
            case 2:
                negetiveCountScriptInGame.increaseNegetiveLimit(NegetiveCountScript.Level.Tow, true);
                negetiveCountScriptInPaues.increaseNegetiveLimit(NegetiveCountScript.Level.Tow, true);
                break;
            case 3:
                negetiveCountScriptInGame.increaseNegetiveLimit(NegetiveCountScript.Level.Three, true);
                negetiveCountScriptInPaues.increaseNegetiveLimit(NegetiveCountScript.Level.Three, true);
                break;
            default:
                negetiveCountScriptInGame.increaseNegetiveLimit(NegetiveCountScript.Level.Four, true);
                negetiveCountScriptInPaues.increaseNegetiveLimit(NegetiveCountScript.Level.Four, true);
                break;
        }
        textOfErrorDialog.text = "تا این مرحله فقط می تونستی " + negetiveCountScriptInGame.numOfNegetivesLimited + " بار اشتباه کنی";
        
        lastBeatIndex = 0;
        lastLongBeatIndex = 0;
        lastDoubleLongBeatIndex = 0;
        lastBase1Index = 0;
        lastBase2Index = 0;
        lastBase3Index = 0;
        lastSecondryStarterBeatIndex = 0;
        lastPrimarryStarterBeatIndex = 0;
        lastChangeColorSlowListIndex = 0;
        lastChangeColorFastListIndex = 0;

        if (currentMusicItem.beatList == null || currentMusicItem.beatList.Count == 0)
        {
            lastBeat = int.MaxValue;
        }
        else
        {
            // In the tutorial the first beat and the first long beat are moved earlier by half the
            // spacing limit, by writing into the shared MusicItem's lists in place.
            if (isTutorial)
            {
                currentMusicItem.beatList[0] = currentMusicItem.beatList[0] - (continusCircleLimitTime / 2);
            }
            lastBeat = currentMusicItem.beatList[lastBeatIndex] - circlesDeltaTime;
        }

        if (currentMusicItem.longBeatList == null || currentMusicItem.longBeatList.Count == 0)
        {
            lastLongBeat = int.MaxValue;
        }
        else
        {
            if (isTutorial)
            {
                currentMusicItem.longBeatList[0] = currentMusicItem.longBeatList[0] - (continusCircleLimitTime / 2);
            }
            lastLongBeat = currentMusicItem.longBeatList[lastLongBeatIndex] - circlesDeltaTime;
        }

        if (currentMusicItem.doubleLongBeatList == null || currentMusicItem.doubleLongBeatList.Count == 0)
        {
            lastDoubleLongBeat = int.MaxValue;
        }
        else
        {
            lastDoubleLongBeat = currentMusicItem.doubleLongBeatList[lastDoubleLongBeatIndex] - circlesDeltaTime;
        }

        if (currentMusicItem.base1List == null || currentMusicItem.base1List.Count == 0)
        {
            lastBase1 = int.MaxValue;
        }
        else
        {
            lastBase1 = currentMusicItem.base1List[lastBase1Index];
        }

        if (currentMusicItem.base2List == null || currentMusicItem.base2List.Count == 0)
        {
            lastBase2 = int.MaxValue;
        }
        else
        {
            lastBase2 = currentMusicItem.base2List[lastBase2Index];
        }

        if (currentMusicItem.base3List == null || currentMusicItem.base3List.Count == 0)
        {
            lastBase3 = int.MaxValue;
        }
        else
        {
            lastBase3 = currentMusicItem.base3List[lastBase3Index];
        }

        if (currentMusicItem.secondryStarterBeat == null || currentMusicItem.secondryStarterBeat.Count == 0)
        {
            lastSecondryStarterBeat = int.MaxValue;
        }
        else
        {
            lastSecondryStarterBeat = currentMusicItem.secondryStarterBeat[lastSecondryStarterBeatIndex];
        }

        if (currentMusicItem.primarryStarterBeat == null || currentMusicItem.primarryStarterBeat.Count == 0)
        {
            lastPrimarryStarterBeat = int.MaxValue;
        }
        else
        {
            lastPrimarryStarterBeat = currentMusicItem.primarryStarterBeat[lastPrimarryStarterBeatIndex];
        }

        if (currentMusicItem.changeColorSlowList == null || currentMusicItem.changeColorSlowList.Count == 0)
        {
            lastChangeColorSlowList = int.MaxValue;
        }
        else
        {
            lastChangeColorSlowList = currentMusicItem.changeColorSlowList[lastChangeColorSlowListIndex];
        }

        if (currentMusicItem.changeColorFastList == null || currentMusicItem.changeColorFastList.Count == 0)
        {
            lastChangeColorFastList = int.MaxValue;
        }
        else
        {
            lastChangeColorFastList = currentMusicItem.changeColorFastList[lastChangeColorFastListIndex];
        }
    }

    /// <summary>
    /// Between steps: the reward is granted at once, or after the boost ends when the fast booster
    /// is on. The waits use scaled time, so under timeScale 20 the first 3.5 s wait passes in about
    /// 0.175 s of real time. The fast booster is switched off after its first step.
    /// </summary>
    IEnumerator startNextStepWithDelay()
    {
        {
            if (!isFastBoosterEnabled)
            {
                rewardsCanvasScript.levelFinished(step);
            }

            yield return new WaitForSeconds(3.5f);

            if (isFastBoosterEnabled)
            {
                Time.timeScale = 1f;
                boosterBg.SetActive(false);
                boosterRing.SetActive(false);
                rewardsCanvasScript.levelFinished(step);
                yield return new WaitForSeconds(3.5f);
                audioSource.volume = 1;
                isFastBoosterEnabled = false;
            }

            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }

            // For step 2, pitch becomes 1.3 and speed 7 * 1.6 = 11.2; for step 3, pitch is 1.6 and
            // speed 13.3. The new values have to be set before resetGameDataForCurrentLevel, which
            // bases its timings on them.
            step++;
            audioSource.pitch = 1 + ((step - 1) * 0.3f);
            speed = 7 * (1 + (step * 0.3f));

            resetGameDataForCurrentLevel();
            ColorUtils.goToNextColor();
            currentColor = ColorUtils.getCurrentGameColor();
            currentColor.duration = 1.4f;
            EventManager.TriggerEvent("changeColorEvent", currentColor);

            // Difficulty 1 plays four steps and every other difficulty plays three. After the last
            // step the starter shows a final message instead of restarting the music, and
            // isLevelEnded stays set.
            if ((dificaulty == 1 && step != 5) || (dificaulty != 1 && step != 4))
            {
                StarterCircleScript.showAgain(false, false, null);
                yield return new WaitForSeconds(1f);
                isLevelEnded = false;
                audioSource.Play();
                gramaphoneDiskAnimator.enabled = true;
            }
            else
            {
                StarterCircleScript.showAgain(true, true, "آفرین، همه جایزه های این مرحله رو گرفتی. حالا برای بهبود رکوردت ادامه میدی؟");
            }
        }
    }

    /// <summary>
    /// Stops Update's game logic, the audio and the disk animation together; resuming has to undo
    /// all three.
    /// </summary>
    public void pause()
    {
        isPaused = true;
        audioSource.Pause();
        gramaphoneDiskAnimator.enabled = false;
    }

    /// <summary>
    /// If more than continusCircleLimitTime has passed since the last circle, any column may be
    /// picked. Otherwise it must differ from the last one. For example, with a 214 ms limit, a
    /// circle at 5100 ms after one at 5000 ms is forced into another column. Paired second circles
    /// do not update this record.
    /// </summary>
    private float getRandXPos(int time)
    {
        float circleX;

        if (time - lastCircleTime > continusCircleLimitTime)
        {
            circleX = randomLevels[UnityEngine.Random.Range(0, randomLevels.Length)];
        }
        else
        {
            circleX = getNextNotRepeatedRand(lastCircleXPosition);
        }

        lastCircleTime = time;
        lastCircleXPosition = circleX;

        return circleX;
    }

    /// <summary>
    /// Makes one random draw, and on a repeat falls back to a fixed, different column, so it never
    /// loops. The exact float comparison works because both values come from the same array.
    /// </summary>
    private float getNextNotRepeatedRand(float firstRand)
    {
        var secondRand = randomLevels[UnityEngine.Random.Range(0, randomLevels.Length)];
        if (firstRand != secondRand)
        {
            return secondRand;
        }
        else
        {
            // On four columns a repeat maps 0→2, 1→3, 2→0 and 3→1.
            if (dificaulty == 1)
            {
                if (firstRand == randomLevels[0])
                {
                    return randomLevels[2];
                }
                if (firstRand == randomLevels[1])
                {
                    return randomLevels[3];
                }
                if (firstRand == randomLevels[2])
                {
                    return randomLevels[0];
                }

                return randomLevels[1];
            }
            else if (dificaulty == 2)
            {
                if (firstRand == randomLevels[0])
                {
                    return randomLevels[2];
                }
                if (firstRand == randomLevels[1])
                {
                    return randomLevels[3];
                }
                if (firstRand == randomLevels[2])
                {
                    return randomLevels[0];
                }
                if (firstRand == randomLevels[3])
                {
                    return randomLevels[1];
                }
                if (firstRand == randomLevels[4])
                {
                    return randomLevels[2];
                }

                return randomLevels[3];
            }
            else
            {

                // On five columns a repeat maps 0→2, 1→3, 2→0, 3→1 and 4→2.
                if (firstRand == randomLevels[0])
                {
                    return randomLevels[2];
                }
                if (firstRand == randomLevels[1])
                {
                    return randomLevels[3];
                }
                if (firstRand == randomLevels[2])
                {
                    return randomLevels[0];
                }
                if (firstRand == randomLevels[3])
                {
                    return randomLevels[1];
                }

                return randomLevels[2];


            }
        }
    }

    /// <summary>
    /// Picks a column on the other side of centre: from 0 it picks index 0 or 4, from a negative x
    /// index 3 or 4, and from a positive x index 0 or 1. The indices assume at least five columns.
    /// </summary>
    private float getMirrorRand(float firstRand)
    {
        if (firstRand == 0)
        {
            return randomLevels[UnityEngine.Random.Range(0, 2) * 4];
        }

        if (firstRand < 0)
        {
            return randomLevels[UnityEngine.Random.Range(3, 5)];
        }

        if (firstRand > 0)
        {
            return randomLevels[UnityEngine.Random.Range(0, 2)];
        }

        return 0;
    }

    /// <summary>
    /// If the starter circle is hidden, it shows it and plays four countdown beats 0.8 scaled
    /// seconds apart, flagging the fourth as the last. If it is already active, the game resumes at
    /// once.
    /// </summary>
    IEnumerator showCounterAndResume()
    {
        if (!StarterCircleScript.isActiveAndEnabled)
        {
            StarterCircleScript.showAgain(false, false, null);

            for (var i = 0; i < 4; i++)
            {
                yield return new WaitForSeconds(.8f);
                StarterCircleScript.OnPrimarryStarterBeat(i == 3, i);
            }
        }

        isPaused = false;
        audioSource.Play();
        gramaphoneDiskAnimator.enabled = true;
    }


    private void onAddHeartFinished(EventData data)
    {
    }

    /// <summary>
    /// Tints the lane lines and the reward lines with the line colour of each broadcast colour
    /// change.
    /// </summary>
    private void changeColorEvent(EventData changeColorEventData)
    {
        lines.color = ((ChangeColorEventData)changeColorEventData).lines;
        starsRewardLines.color = ((ChangeColorEventData)changeColorEventData).lines;
    }

    private void OnEnable()
    {
        EventManager.StartListening("changeColorEvent", new UnityEngine.Events.UnityAction<EventData>(changeColorEvent));
        EventManager.StartListening("AddHeartFinished", new UnityEngine.Events.UnityAction<EventData>(onAddHeartFinished));
    }

    private void OnDisable()
    {
        // Removal uses new delegate objects, which still match the ones added in OnEnable because
        // C# delegates compare equal by target and method.
        EventManager.StopListening("changeColorEvent", new UnityEngine.Events.UnityAction<EventData>(changeColorEvent));
        EventManager.StopListening("AddHeartFinished", new UnityEngine.Events.UnityAction<EventData>(onAddHeartFinished));
    }
}
