/*
 * Builds and drives the song list screen. Entries read through DBUtils, native ad entries and
 * placeholder rows are kept in one list whose indexes match the UI rows, and
 * HandleOnItemLoadedHandler binds each row from it. Start shows the local entries with a loading
 * row, then fetches the first server page; the result is cached in a static field and merged by
 * updateListWithServerItems, which appends server songs missing locally under a header row. Update
 * switches between the scroll-up and scroll-down buttons relative to that header. Preview playback
 * and game start go through coroutines, the latter loading song data and then the main scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AddComponent;
using TapsellSDK;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Application = UnityEngine.Application;
using Random = UnityEngine.Random;

public class ListController : MonoBehaviour {

    /// <summary>
    /// Row container; Create and ResetList take the entry count and _listItem, and its onItemLoaded
    /// callback is set in Start.
    /// </summary>
    public List _list;
    public ListItemBase _listItem;
    public CameraListScript cameraListScript;
    public HeartDialogScript heartDialogScript;
    public GameObject ScrolDownButton;
    public Text ScrolDownButtonText;
    public GameObject ScrolUpButton;
    public GameObject selectLevelDialog;
    public TabbarScript tabbarScript;
    /// <summary>
    /// Passed to downloadHelper.downloadPreviewClip as completion callbacks; Start subscribes
    /// onDownloadPreviewFinished and onDownloadPreviewFail to them.
    /// </summary>
    public Action<MusicItemWrapper> onFailDownloadPreview;
    public Action<AudioClip, MusicItemWrapper> onSuccessDownloadPreview;
    /// <summary>
    /// Raised with a song whose preview state changed, both when a new preview starts playing and
    /// for the previous song when another is chosen.
    /// </summary>
    public Action<MusicItemWrapper> onSampleAudioPlayStateChanged;
    public AudioSource audioSource;
    private AudioClip clip;
    private DownloadHelper downloadHelper;
    private bool isNativeAd1Shown;
    private bool isNativeAd2Shown;
    private bool isNativeAd3Shown;
    private bool isNativeAd4Shown;
    private bool isNativeAd5Shown;
    /// <summary>
    /// Entries in row order; negative ids mark non-song rows: -1 the not-downloaded header, -2 an
    /// ad, -4 the loading row and -5 the failed-load row.
    /// </summary>
    private List<MusicItemWrapper> musicsItemListData;
    private MusicItemWrapper notDownloadedHeaderMusicItemWrapper;
    /// <summary>
    /// Static, so the first server page survives this component being destroyed and recreated; when
    /// already set, Start rebuilds from it instead of fetching again.
    /// </summary>
    private static MusicItemWrapper[] serverMusicsList;
    private MusicItemWrapper currentPlayingSampleMusicItem;
    /// <summary>
    /// Count of server songs appended as not downloaded in the last rebuild, lowered by one on each
    /// download-success event; it sizes the ad slots and the scroll-down badge.
    /// </summary>
    private int numOfNotDownloadedMusic;


    // Use this for initialization
    void Start () {

        isNativeAd1Shown = false;
        isNativeAd2Shown = false;
        isNativeAd3Shown = false;
        isNativeAd4Shown = false;
        isNativeAd5Shown = false;

        // Needs a scene object with exactly this name carrying a DownloadHelper, otherwise
        // GetComponent is called on null.
        var downloadHelperObj = GameObject.Find("DownloadHelper");
        this.downloadHelper = downloadHelperObj.GetComponent<DownloadHelper>();

        // Set before Create so the rows it builds can be bound from musicsItemListData.
        _list.onItemLoaded = HandleOnItemLoadedHandler;
        _list.gameObject.SetActive(true);

        if (serverMusicsList == null) {
            this.musicsItemListData = DBUtils.getDbMusic(true, true);
            addAdInDownloadedList();

            // The loading row sits last; firstPageListFailed and onRetryClicked look for it at the
            // final index to switch its id between -4 and -5.
            var downloadingPoster = new MusicItemWrapper();
            downloadingPoster.id = -4;
            this.musicsItemListData.Add(downloadingPoster);
            _list.Create(this.musicsItemListData.Count, _listItem);

            var successAction = new Action<MusicItemWrapper[]>((musicList) => {
                this.firstPageListLoaded(musicList);
            });
            var failAction = new Action(() => {
                this.firstPageListFailed();
            });
            StartCoroutine(this.downloadHelper.getFirstPageListIEnumerator(successAction, failAction));
        } else {
            updateListWithServerItems();
        }
        DownloadHelper.onDownloadFail += onDowloadFail;
        DownloadHelper.onDownloadSuccess += onDowloadSuccess;
        DownloadHelper.onDownloadProgressChanged += onDowloadProgressChange;
        this.onSuccessDownloadPreview += onDownloadPreviewFinished;
        this.onFailDownloadPreview += onDownloadPreviewFail;
        this.audioSource = GetComponent<AudioSource>();
    }

    void Update () {
        if (this.notDownloadedHeaderMusicItemWrapper != null) {
            // The threshold is the header's position from getItemPosition, less 100. Once the
            // content offset reaches it, or the list is scrolled to its end (content height minus
            // viewport height), only the up button shows; otherwise the down button shows with its
            // count.
            var scrollUpThreshold = _list.getItemPosition(this.musicsItemListData.IndexOf(this.notDownloadedHeaderMusicItemWrapper), 80) - 80 - 20;
            if (_list._content.localPosition.y >= scrollUpThreshold || _list._content.localPosition.y >= _list._content.sizeDelta.y - _list._viewport.rect.height) {
                this.showScrollUp();
            } else {
                this.showAndSyncScrollDown();
            }
        }
    }

    void OnDestroy () {
        // Static events keep a reference to this component's handlers until removed, so removing
        // them here keeps a destroyed controller from being called after a scene change.
        if (DownloadHelper.onDownloadFail != null) {
            DownloadHelper.onDownloadFail -= this.onDowloadFail;
        }
        if (DownloadHelper.onDownloadSuccess != null) {
            DownloadHelper.onDownloadSuccess -= this.onDowloadSuccess;
        }
        if (DownloadHelper.onDownloadProgressChanged != null) {
            DownloadHelper.onDownloadProgressChanged -= this.onDowloadProgressChange;
        }
        if (this.onSuccessDownloadPreview != null) {
            this.onSuccessDownloadPreview -= this.onDownloadPreviewFinished;
        }
        if (this.onFailDownloadPreview != null) {
            this.onFailDownloadPreview -= this.onDownloadPreviewFail;
        }
    }

    private void HandleOnItemLoadedHandler(ListItemBase item)
    {
        // item.Index is the row's position in musicsItemListData, so the list must be rebuilt
        // through Create or ResetList whenever that list changes size. The cast assumes every row
        // is a MyListItem.
        var musicItemWrapper = this.musicsItemListData[item.Index];
        var myItem = (MyListItem)item;
        if(musicItemWrapper.id == -1)
        {
            myItem.setNotDownloadHeader();
        } else if (musicItemWrapper.id == -2)
        {
            myItem.setAd(musicItemWrapper.getNativeAd(), musicItemWrapper.isThisAdInDownloaded());
        } else if (musicItemWrapper.id == -4)
        {
            myItem.setWaiting(false);
        } else if (musicItemWrapper.id == -5)
        {
            myItem.setWaiting(true);
        } else if (musicItemWrapper.getDownloadProgress() != -1 && musicItemWrapper.getDownloadProgress() != 1.1f)
        {
            myItem.setData(musicItemWrapper);
        } else
        {
            myItem.setData(musicItemWrapper);
        }        
    }

    public void onStartBtnClicked(MusicItemWrapper item)
    {
        // Song 1 ships in Resources, so its file check is skipped; any other song without its
        // files on disk starts a download instead of a game.
        if (item.id != 1 && !this.downloadHelper.checkMuiscFiles(item)) {
            this.onDownloadClicked(item);
        }
        else if (HeartUtils.hasAnyHeart()) {
            if (IntroAudioScript.Instance != null) {
                IntroAudioScript.Instance.StopMusic();
            }
            StartCoroutine(LoadAsyncPreview(item));
            this.showLevelDialog(item);
        } else {
            new ToastMessage().showToastOnUiThread("برای شروع بازی به یک قلب نیاز دارید");
            cameraListScript.onIncreaseHeartClick();
            heartDialogScript.onHeartCountClick();
        }
    }

    public void startGame(MusicItemWrapper musicItemWrapper, int dificalty) {
        this.hideLevelDialog();
        ColorUtils.goToNextColor();
        StartCoroutine(this.cameraListScript.speedupParticleForOpenScene());
        // Logging runs inside try so an analytics failure cannot stop the scene load that follows.
        try {
            FirebaseHelper.getInstance().LogEvent("list_start_music", "title", musicItemWrapper.title);
        } catch (Exception e) {
            Console.WriteLine(e);
        }
        StartCoroutine(LoadAsyncMusic(musicItemWrapper, dificalty));
    }

    IEnumerator LoadAsyncMusic(MusicItemWrapper musicItemWrapper, int dificalty)
    {
        AudioClip currentAudioClip = null;
        MusicItem currentMusicItem = null;
        // Song 1 reads its clip from Musics/1 and its beat data from data/1 in Resources, polling
        // each request once per frame.
        if (musicItemWrapper.id == 1)
        {
            var predownloadedMusicRequest = Resources.LoadAsync<AudioClip>("Musics/" + musicItemWrapper.id);
            while (!predownloadedMusicRequest.isDone)
            {
                yield return null;
            }
            currentAudioClip = (AudioClip)predownloadedMusicRequest.asset;

            var predownloadedMusicDataRequest = Resources.LoadAsync<TextAsset>("data/" + musicItemWrapper.id);
            while (!predownloadedMusicDataRequest.isDone)
            {
                yield return null;
            }
            var predownloadedMusicData = (TextAsset)predownloadedMusicDataRequest.asset;
            currentMusicItem = JsonUtility.FromJson<MusicItem>(predownloadedMusicData.text);
        } else
        {
            // Other songs come from local files: the clip is decoded as compressed MPEG, and the
            // metadata text is passed through AndroidCaller.decrypt before JSON parsing.
            var uwr = new WWW("File://" + DownloadHelper.getMusicFileFullPath(musicItemWrapper));
            yield return uwr;
            currentAudioClip = uwr.GetAudioClipCompressed(false, AudioType.MPEG);
            
            UnityWebRequest www = UnityWebRequest.Get("File://" + DownloadHelper.getMusicMetadataFullPath(musicItemWrapper));
            yield return www.SendWebRequest();
            // On a request error currentMusicItem stays null and is still handed to
            // CameraScript.setMusicData.
            if (!(www.isNetworkError || www.isHttpError))
            {
                var jsonData = AndroidCaller.decrypt(www.downloadHandler.text);
                currentMusicItem = JsonUtility.FromJson<MusicItem>(jsonData);
            }
            www.Dispose();
        }
        CameraScript.setMusicData(currentMusicItem, musicItemWrapper.leaderboardId, musicItemWrapper.msl, currentAudioClip, false, dificalty);
        tabbarScript.gameObject.SetActive(false);

        StartCoroutine(LoadAsyncScene());
    }

    IEnumerator LoadAsyncScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("main");
        // Holding activation keeps the current scene up until the block below lets the load
        // through.
        asyncLoad.allowSceneActivation = false;

        while (!asyncLoad.isDone)
        {
            // Setting allowSceneActivation inside the block makes it run only once per load, so
            // decreaseHeart is called once; the two-second wait gives the preview fade time to run
            // before the switch.
            if (asyncLoad.progress >= 0.09f && !asyncLoad.allowSceneActivation)
            {
                HeartUtils.decreaseHeart();
                if (this.audioSource.isPlaying) {
                    StartCoroutine(AudioUtils.fadeOutAndStopPreview(this.audioSource));
                }
                yield return new WaitForSeconds(2f);
                asyncLoad.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    IEnumerator LoadAsyncPreview(MusicItemWrapper musicItemWrapper) {
        // Stops any preview still playing; song 1 reads Musics/Previews/1 from Resources and other
        // songs read their local preview file.
        if (audioSource.isPlaying) {
            audioSource.Stop();
        }
        AudioClip clip;
        if (musicItemWrapper.id == 1)
        {
            var predownloadedMusicRequest = Resources.LoadAsync<AudioClip>("Musics/Previews/" + musicItemWrapper.id);
            while (!predownloadedMusicRequest.isDone)
            {
                yield return null;
            }
            clip = (AudioClip)predownloadedMusicRequest.asset;
        }
        else
        {
            WWW www = new WWW("File://" + DownloadHelper.getMusicPreviewFileFullPath(musicItemWrapper));
            yield return www;
            clip = www.GetAudioClipCompressed(false, AudioType.MPEG);
        }
        audioSource.volume = 1;

        // The flags are flipped before PlayOneShot, and the change is then reported through
        // onSampleAudioPlayStateChanged if anything is subscribed.
        musicItemWrapper.setIsDownloadingPreview(false);
        musicItemWrapper.setIsPlayingPreview(true);
        if (IntroAudioScript.Instance != null)
        {
            IntroAudioScript.Instance.StopMusic();
        }
        audioSource.PlayOneShot(clip);

        if (this.onSampleAudioPlayStateChanged != null) {
            this.onSampleAudioPlayStateChanged(musicItemWrapper);
        }

    }

    void showLevelDialog(MusicItemWrapper item) {
        // The chosen song is handed to the dialog through a static field, which is set before the
        // dialog is activated.
        SelectLevelScript._selectedMusicItemWrapper = item;
        this.selectLevelDialog.SetActive(true);
    }

    void hideLevelDialog() {
        this.selectLevelDialog.SetActive(false);
    }

    public void onScrollDownClicked() {
        if (this.notDownloadedHeaderMusicItemWrapper == null) {
            return;
        }
        StartCoroutine(this.onScrollByAnim(_list.getItemPosition(this.musicsItemListData.IndexOf(this.notDownloadedHeaderMusicItemWrapper), 80) - 20));
    }

    /// <summary>
    /// Moves the content in steps of about 50 units per frame and then snaps to the exact target,
    /// clamped to the furthest scroll offset. Example: from 0 to 230 gives 4 steps of 57.5,
    /// reaching 230. Below 50 units stepCount is 0 and the division yields infinity or NaN, but the
    /// loop is skipped and the final assignment jumps straight to the target.
    /// </summary>
    IEnumerator onScrollByAnim(float desPosition) {
        _list.stopMovement();
        desPosition = Mathf.Min(desPosition, _list._content.sizeDelta.y - _list._viewport.rect.height);
        var currentPosition = _list._content.localPosition.y;
        var stepCount = Math.Abs((int)(desPosition - _list._content.localPosition.y)) / 50;
        var scrollStep = (desPosition - _list._content.localPosition.y) / stepCount;
        
        for (int i = 0; i < stepCount; i++) {
            currentPosition += scrollStep;
            _list._content.localPosition = new Vector2(_list._content.localPosition.x, currentPosition);
            yield return null;
        }
        _list._content.localPosition = new Vector2(_list._content.localPosition.x, desPosition);
    }

    public void onScrollUpClicked() {
        StartCoroutine(this.onScrollByAnim(0));
    }

    private void firstPageListFailed() {
        // Only a trailing loading row is switched to the failed row; the list is then reset with
        // the same count.
        if (this.musicsItemListData[this.musicsItemListData.Count - 1].id == -4) {
            this.musicsItemListData[this.musicsItemListData.Count - 1].id = -5;
        }
        _list.ResetList(this.musicsItemListData.Count, _listItem);
    }

    private void firstPageListLoaded(MusicItemWrapper[] serverMusicsList) {
        // Stored in the static cache before the rebuild, which returns early while the cache is
        // still null.
        ListController.serverMusicsList = serverMusicsList;
        updateListWithServerItems();
    }

    private void updateListWithServerItems() {
        if (serverMusicsList == null) {
            return;
        }
        // Rebuilt from scratch: the loading row from Start is not re-added, and ads are placed in
        // the local part before server songs are appended.
        this.musicsItemListData = DBUtils.getDbMusic(true, true);
        addAdInDownloadedList();
        var isNotDownloadedHeaderAded = false;
        this.numOfNotDownloadedMusic = 0;
        // A server song is appended only if no entry already has its id. The inner loop also scans
        // songs appended earlier in this pass, so a repeated server id is added once. The header
        // goes in just before the first such song.
        foreach (var serverItemMusic in serverMusicsList) {
            var isInDb = false;
            foreach (var dbItemMusic in this.musicsItemListData) {
                if (dbItemMusic.id == serverItemMusic.id) {
                    isInDb = true;
                    break;
                }
            }
            if (!isInDb) {
                if (!isNotDownloadedHeaderAded) {
                    isNotDownloadedHeaderAded = true;
                    var notDownloadedHeaderMusicItemWrapper = new MusicItemWrapper();
                    notDownloadedHeaderMusicItemWrapper.id = -1; //id of header item is -1
                    notDownloadedHeaderMusicItemWrapper.title = "دانلود نشده";
                    this.notDownloadedHeaderMusicItemWrapper = notDownloadedHeaderMusicItemWrapper;
                    this.musicsItemListData.Add(notDownloadedHeaderMusicItemWrapper);
                }
                serverItemMusic.setMusicDownloaded(false);
                this.musicsItemListData.Add(serverItemMusic);
                this.numOfNotDownloadedMusic++;
            }
        }
        // Must run after numOfNotDownloadedMusic is final, since the ad positions are derived from
        // it.
        addAdInNotDownloadedList();
        _list.ResetList(this.musicsItemListData.Count, _listItem);
    }

    public void onRetryClicked() {
        // Undoes firstPageListFailed: the failed row turns back into the loading row before the
        // same fetch is started again.
        if (this.musicsItemListData[this.musicsItemListData.Count - 1].id == -5) {
            this.musicsItemListData[this.musicsItemListData.Count - 1].id = -4;
        }
        _list.ResetList(this.musicsItemListData.Count, _listItem);
        var successAction = new Action<MusicItemWrapper[]>((musicList) => {
            this.firstPageListLoaded(musicList);
        });
        var failAction = new Action(() => {
            this.firstPageListFailed();
        });
        StartCoroutine(this.downloadHelper.getFirstPageListIEnumerator(successAction, failAction));
    }

    void showAndSyncScrollDown() {
        if (this.numOfNotDownloadedMusic != 0) {
            this.ScrolDownButton.SetActive(true);
            this.ScrolDownButtonText.text = this.numOfNotDownloadedMusic.ToString();
        } else {
            this.ScrolDownButton.SetActive(false);
        }
        this.ScrolUpButton.SetActive(false);
    }

    void showScrollUp() {
        this.ScrolDownButton.SetActive(false);
        this.ScrolUpButton.SetActive(true);
    }

    /// <summary>
    /// Any previous song is paused, its preview download cancelled and its new state reported
    /// before the new song is marked as downloading its preview; picking the same song again
    /// restarts it.
    /// </summary>
    public void onPlaySampleClicked(MusicItemWrapper musicItemWrapper) {
        // pause current preview in download helper
        if (this.currentPlayingSampleMusicItem != null) {
            onPauseSampleClicked(this.currentPlayingSampleMusicItem);

            // reset prev playing
            if (this.onSampleAudioPlayStateChanged != null) {
                this.onSampleAudioPlayStateChanged(this.currentPlayingSampleMusicItem);
            }
        }
        
        musicItemWrapper.setIsDownloadingPreview(true);
        musicItemWrapper.setIsPlayingPreview(false);
        this.currentPlayingSampleMusicItem = musicItemWrapper;

        // Downloaded songs play the preview from disk; others fetch it through downloadHelper,
        // with the two preview callbacks passed in.
        if (musicItemWrapper.isMusicDownloaded()) {
            StartCoroutine(LoadAsyncPreview(musicItemWrapper));
        } else {
            StartCoroutine(this.downloadHelper.downloadPreviewClip(this.onSuccessDownloadPreview, this.onFailDownloadPreview, musicItemWrapper));
        }
    }

    /// <summary>
    /// Resets both preview flags, stops local audio and cancels any preview download; used before
    /// full downloads and when switching previews.
    /// </summary>
    public void onPauseSampleClicked(MusicItemWrapper musicItemWrapper) {
        musicItemWrapper.setIsDownloadingPreview(false);
        musicItemWrapper.setIsPlayingPreview(false);
        if (this.audioSource.isPlaying) {
            this.audioSource.Stop();
        }
        this.downloadHelper.cancelPreviewDownload();
    }

    public void onDownloadPreviewFinished(AudioClip clip, MusicItemWrapper musicItemWrapper) {
        musicItemWrapper.setIsDownloadingPreview(false);
        musicItemWrapper.setIsPlayingPreview(true);
        if (IntroAudioScript.Instance != null) {
            IntroAudioScript.Instance.StopMusic();
        }
        this.audioSource.PlayOneShot(clip);
    }

    public void onDownloadPreviewFail(MusicItemWrapper musicItemWrapper) {
        musicItemWrapper.setIsDownloadingPreview(false);
        musicItemWrapper.setIsPlayingPreview(false);
    }

    public void onDownloadClicked(MusicItemWrapper music) {
        onPauseSampleClicked(music);
        this.downloadHelper.startDownloadFullLevelData(music);
    }

    private void onDowloadFail(MusicItemWrapper music) {
    }

    private void onDowloadSuccess(MusicItemWrapper music) {
        // Only the counter moves here; the list is not rebuilt, so the badge count drops while
        // rows stay where they are.
        this.numOfNotDownloadedMusic--;
    }

    private void onDowloadProgressChange(MusicItemWrapper music, float progress) {

    }

    /// <summary>
    /// Runs on the local entries alone, before server songs are appended. Resetting the flags lets
    /// this rebuild use all five ads again. The first ad goes at the end of the local part once it
    /// holds more than 2 entries; the rest go at 11, 22, 33 and 44 when the count, which includes
    /// ads already added, exceeds 20, 31, 42 and 53.
    /// </summary>
    private void addAdInDownloadedList() {
        if (DBUtils.didRemoveAds()) {
            return;
        }

        this.isNativeAd1Shown = false;
        this.isNativeAd2Shown = false;
        this.isNativeAd3Shown = false;
        this.isNativeAd4Shown = false;
        this.isNativeAd5Shown = false;

        try {
            // Example: 20 local entries get an ad appended (21 entries). Then 21 > 20 inserts one
            // at index 11 (22 entries), and 22 is not above 31, so two ads are placed in all.
            if (this.musicsItemListData.Count > 2) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper = new MusicItemWrapper();
                    musicItemWrapper.setNativeAdd(ad, true);
                    this.musicsItemListData.Add(musicItemWrapper);
                }
            }

            if (this.musicsItemListData.Count > 20) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper2 = new MusicItemWrapper();
                    musicItemWrapper2.setNativeAdd(ad, true);
                    this.musicsItemListData.Insert(11, musicItemWrapper2);
                }
            }

            if (this.musicsItemListData.Count > 31) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper3 = new MusicItemWrapper();
                    musicItemWrapper3.setNativeAdd(ad, true);
                    this.musicsItemListData.Insert(22, musicItemWrapper3);
                }
            }

            if (this.musicsItemListData.Count > 42) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper4 = new MusicItemWrapper();
                    musicItemWrapper4.setNativeAdd(ad, true);
                    this.musicsItemListData.Insert(33, musicItemWrapper4);
                }
            }

            if (this.musicsItemListData.Count > 53) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper5 = new MusicItemWrapper();
                    musicItemWrapper5.setNativeAdd(ad, true);
                    this.musicsItemListData.Insert(44, musicItemWrapper5);
                }
            }
        }
        catch (Exception e) {
        }
    }

    /// <summary>
    /// Does not reset the shown flags, so it only gets ads still unused by addAdInDownloadedList in
    /// the same rebuild, keeping the total at five or fewer. Any exception in either method ends ad
    /// placement silently, keeping the ads already added.
    /// </summary>
    private void addAdInNotDownloadedList() {
        if (DBUtils.didRemoveAds()) {
            return;
        }

        try {
            // Counts the entries before the first not-downloaded song, header and local ads
            // included; later ads are offset from here. Example: 12 such entries and 25 server
            // songs append one ad at the end and insert another at 12 + 11 = 23.
            var numOfDownloadedMusic = this.musicsItemListData.Count() - this.numOfNotDownloadedMusic;
            if (this.numOfNotDownloadedMusic > 0) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper = new MusicItemWrapper();
                    musicItemWrapper.setNativeAdd(ad, false);
                    this.musicsItemListData.Add(musicItemWrapper);
                }
            }

            if (this.numOfNotDownloadedMusic > 20) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper2 = new MusicItemWrapper();
                    musicItemWrapper2.setNativeAdd(ad, false);
                    this.musicsItemListData.Insert(numOfDownloadedMusic + 11, musicItemWrapper2);
                }
            }

            if (this.numOfNotDownloadedMusic > 31) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper3 = new MusicItemWrapper();
                    musicItemWrapper3.setNativeAdd(ad, false);
                    this.musicsItemListData.Insert(numOfDownloadedMusic + 22, musicItemWrapper3);
                }
            }

            if (this.numOfNotDownloadedMusic > 42) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper4 = new MusicItemWrapper();
                    musicItemWrapper4.setNativeAdd(ad, false);
                    this.musicsItemListData.Insert(numOfDownloadedMusic + 33, musicItemWrapper4);
                }
            }

            if (this.numOfNotDownloadedMusic > 53) {
                var ad = getLoadedNativeAd();
                if (ad != null) {
                    MusicItemWrapper musicItemWrapper5 = new MusicItemWrapper();
                    musicItemWrapper5.setNativeAdd(ad, false);
                    this.musicsItemListData.Insert(numOfDownloadedMusic + 44, musicItemWrapper5);
                }
            }
        } catch (Exception e) {
        }
    }

    /// <summary>
    /// Hands out the first ad, in order one to five, that exists and is not yet taken in this
    /// rebuild, marking it taken. Returns null when AdLoader has no instance or no ad is left.
    /// </summary>
    private TapsellNativeBannerAd getLoadedNativeAd() {
        if (AdLoader.Instance == null) {
            return null;
        }
        if (AdLoader.Instance.getNativeAd() != null && !this.isNativeAd1Shown) {
            this.isNativeAd1Shown = true;
            return AdLoader.Instance.getNativeAd();
        }
        if (AdLoader.Instance.getNativeAd2() != null && !this.isNativeAd2Shown) {
            this.isNativeAd2Shown = true;
            return AdLoader.Instance.getNativeAd2();
        }
        if (AdLoader.Instance.getNativeAd3() != null && !this.isNativeAd3Shown)
        {
            this.isNativeAd3Shown = true;
            return AdLoader.Instance.getNativeAd3();
        }
        if (AdLoader.Instance.getNativeAd4() != null && !this.isNativeAd4Shown) {
            this.isNativeAd4Shown = true;
            return AdLoader.Instance.getNativeAd4();
        }
        if (AdLoader.Instance.getNativeAd5() != null && !this.isNativeAd5Shown) {
            this.isNativeAd5Shown = true;
            return AdLoader.Instance.getNativeAd5();
        }
        return null;
    }
}
