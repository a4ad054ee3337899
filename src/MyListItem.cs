/*
 * Renders one reusable row of a scrolling music list. Each row shows exactly one of four layouts:
 * a music entry, a header, a native banner ad, or a waiting/retry row. setData fills a music entry
 * in several steps. It starts a cover-loading coroutine that reads a cached file or downloads one
 * into the cache. It splits the title, then calls setStar, updateSample and showCTA to choose the
 * achievement icons, the preview-button state and a single call-to-action. Start subscribes to
 * static DownloadHelper events and ListController preview events, and OnDestroy removes them.
 * Every handler drops events whose item id differs from cerrentMusicItem, because a row is rebound
 * to different items as the list scrolls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Firebase.Analytics;
using System.Collections;
using UnityEngine.Networking;
using TapsellSDK;


public class MyListItem : AddComponent.ListItemBase
{
    /// <summary>
    /// Opaque black (0, 0, 0, 1). setStar uses it for icons the player has not earned and turns
    /// their Outline off.
    /// </summary>
    public static Color grayColor = new Color(0f / 255f, 0f / 255f, 0f / 255f, 1f);
    /// <summary>
    /// The three-argument constructor leaves alpha at 1, so this is (1, about 0.847, 0, 1). setStar
    /// gives it to earned icons and turns their Outline on.
    /// </summary>
    public static Color redColor = new Color(255f / 255f, 216f / 255f, 0f / 255f);



    /// <summary>
    /// Must be assigned before Start runs, because Start and OnDestroy dereference it without a
    /// null check. Every button handler forwards its work here.
    /// </summary>
    public ListController listContoller;
    /// <summary>
    /// The item this row currently shows. setNotDownloadHeader, setAd and setWaiting set it to
    /// null. Every async callback compares its id with this field so that a result for an item the
    /// row no longer shows is ignored.
    /// </summary>
    public MusicItemWrapper cerrentMusicItem;
    /// <summary>
    /// The last ad bound by setAd. The other layout setters do not clear it, so onAdClicked
    /// forwards to whatever ad was bound most recently.
    /// </summary>
    TapsellNativeBannerAd currentAd;

    /// <summary>
    /// One of four root panels, together with _waitingPanel, _not_downloade_header and _adPanel.
    /// setData, setNotDownloadHeader, setAd and setWaiting each activate exactly one of the four
    /// and hide the other three.
    /// </summary>
    [SerializeField]
    GameObject _musicItemPanel;
    [SerializeField]
    RawImage _cover;
    [SerializeField]
    CanvasGroup _coverBg;

    /// <summary>
    /// Placeholder cover, assigned before every cover load so a reused row never briefly shows the
    /// previous item's image.
    /// </summary>
    [SerializeField]
    Texture notLoadedTexture;


    [SerializeField]
    Text _subTtitle;
    [SerializeField]
    Text _title;

    /// <summary>
    /// Badge shown by setData only for items that cost nothing and are not downloaded yet.
    /// </summary>
    [SerializeField]
    GameObject free;


    /// <summary>
    /// Star, crown, cup and _skeltone icons come in triplets. In each branch of setStar at most one
    /// triplet is active, and the rest are hidden.
    /// </summary>
    [SerializeField]
    Image _star1;
    [SerializeField]
    Image _star2;
    [SerializeField]
    Image _star3;

    [SerializeField]
    Image _crown1;
    [SerializeField]
    Image _crown2;
    [SerializeField]
    Image _crown3;

    [SerializeField]
    Image _cup1;
    [SerializeField]
    Image _cup2;
    [SerializeField]
    Image _cup3;


    [SerializeField]
    Image _skeltone1;
    [SerializeField]
    Image _skeltone2;
    [SerializeField]
    Image _skeltone3;


    /// <summary>
    /// Runs in Awake, so it happens before Start registers any event handler on this row.
    /// </summary>
    private void Awake()
    {
        UnityThread.initUnityThread();
    }



    /// <summary>
    /// Preview control. Every code path in this class activates exactly one of these three buttons
    /// and hides the other two.
    /// </summary>
    [SerializeField]
    GameObject _selecetPanel_loading_sample_btn;
    [SerializeField]
    GameObject _selecetPanel_pause_sample_btn;
    [SerializeField]
    GameObject _selecetPanel_play_sample_btn;

    /// <summary>
    /// Call-to-action buttons. showCTA activates at most one of download, start, video unlock and
    /// buy in each branch.
    /// </summary>
    [SerializeField]
    GameObject _download_button;
    [SerializeField]
    GameObject _start_button;
    [SerializeField]
    GameObject _buy_button;
    [SerializeField]
    Text _buy_button_coins_count;
    /// <summary>
    /// Video unlock button. Its title and progress children are swapped by showAdBtnLoading and
    /// showAdBtnText while an ad request is pending.
    /// </summary>
    [SerializeField]
    GameObject _open_with_video_btn;
    [SerializeField]
    GameObject _open_with_video_btn_title;
    [SerializeField]
    GameObject _open_with_video_btn_progress;

    /// <summary>
    /// Shows either a requirement the player has not met or the download percentage, depending on
    /// the branch of showCTA.
    /// </summary>
    [SerializeField]
    Text lockText;



    [SerializeField]
    GameObject _adPanel;
    [SerializeField]
    Text _adPanel_btnTitle;
    [SerializeField]
    RawImage _adPanel_image;
    [SerializeField]
    Text _adPanel_subTitle;
    [SerializeField]
    Text _adPanel_title;




    /// <summary>
    /// Waiting layout. setWaiting shows either the progress indicator or the retry control inside
    /// it, never both.
    /// </summary>
    [SerializeField]
    GameObject _waitingPanel;
    [SerializeField]
    GameObject _waitingPanel_progress;
    [SerializeField]
    GameObject _waitingPanel_retry;
    [SerializeField]
    Text _waitingPanel_text;

    [SerializeField]
    Image _not_downloade_header;

    [SerializeField]
    Text _bestScore;
    [SerializeField]
    GameObject _bestScorePanel;


    // Use this for initialization
    void Start()
    {
        // The DownloadHelper events are static, so they outlive this row. OnDestroy must remove
        // these handlers.
        DownloadHelper.onDownloadFail += onDowloadFail;
        DownloadHelper.onDownloadSuccess += onDowloadSuccess;
        DownloadHelper.onDownloadProgressChanged += onDowloadProgressChange;

        // Preview download results arrive from the controller for every item. The handlers filter
        // them down to this row's item by id.
        listContoller.onSuccessDownloadPreview += onDownloadPreviewFinished;
        listContoller.onFailDownloadPreview += onDownloadPreviewFail;

        // updateSample is both called directly from setData and subscribed here, so play-state
        // changes raised by the controller redraw the preview buttons.
        listContoller.onSampleAudioPlayStateChanged += updateSample;
    }

    /// <summary>
    /// Removes every handler added in Start. Without this, the static download events would keep
    /// invoking methods on a destroyed row.
    /// </summary>
    private void OnDestroy()
    {
        if (DownloadHelper.onDownloadFail != null)
        {
            DownloadHelper.onDownloadFail -= onDowloadFail;
        }
        if (DownloadHelper.onDownloadSuccess != null)
        {
            DownloadHelper.onDownloadSuccess -= onDowloadSuccess;
        }
        if (DownloadHelper.onDownloadProgressChanged != null)
        {
            DownloadHelper.onDownloadProgressChanged -= onDowloadProgressChange;
        }
        if (listContoller.onSuccessDownloadPreview != null)
        {
            listContoller.onSuccessDownloadPreview -= onDownloadPreviewFinished;
        }
        if (listContoller.onFailDownloadPreview != null)
        {
            listContoller.onFailDownloadPreview -= onDownloadPreviewFail;
        }
        if (listContoller.onSampleAudioPlayStateChanged != null)
        {
            listContoller.onSampleAudioPlayStateChanged -= updateSample;
        }
    }

    /// <summary>
    /// Holds the cover coroutine that is running now. A rebound row can then stop the previous
    /// item's download before starting the next one.
    /// </summary>
    IEnumerator downloadImageCoroutine;
    /// <summary>
    /// Binds a music item and redraws the whole row. It is also called again from the download
    /// handlers and onDownloadClik to refresh the row after the item's state changes. Calling it
    /// restarts the cover load each time.
    /// </summary>
    public void setData(MusicItemWrapper music)
    {
        this.cerrentMusicItem = music;

        _musicItemPanel.SetActive(true);
        _waitingPanel.SetActive(false);
        _not_downloade_header.gameObject.SetActive(false);
        _adPanel.SetActive(false);

        // Stops the earlier item's download so its result cannot be written for the wrong item. A
        // loadFromFile already started by that coroutine keeps running, but it has its own id
        // check.
        if (downloadImageCoroutine != null)
        {
            StopCoroutine(downloadImageCoroutine);
        }
        downloadImageCoroutine = downloadImage(music);
        StartCoroutine(downloadImageCoroutine);

        // Splits the title on '-'. For example, "Foo - Bar" gives the title "Foo" and the subtitle
        // "Bar". "Foo" alone gives the subtitle an empty string. A third token, as in "A - B - C",
        // is not displayed.
        if (music.title != null && music.title.Length > 0)
        {
            String[] titleTokens = music.title.Split(new char[] { '-' });
            if (titleTokens.Length > 0)
                _title.text = titleTokens[0].Trim();
            else
                _title.text = string.Empty;

            if (titleTokens.Length > 1)
                _subTtitle.text = titleTokens[1].Trim();
            else
                _subTtitle.text = string.Empty;
        }

        // The badge needs all of these at once: the item is not downloaded, and every requirement
        // is zero (the five minimums, the video requirement and the coin price).
        if (!music.isMusicDownloaded() && music.minCrown == 0 && music.minCup == 0 && music.minDiamond == 0 && music.minScore == 0 && music.minStar == 0 && music.viedoNeeded == 0 && music.coinPrice == 0)
        {
            free.SetActive(true);
        }
        else
        {
            free.SetActive(false);
        }

        // setStar reads only the item's own level counts. updateSample passes its id check here
        // because cerrentMusicItem was just set to music.
        setStar(music);
        updateSample(music);
        showCTA(music);
    }


    /// <summary>
    /// Clears the bound item so that late download or preview callbacks find null and return
    /// without touching this layout.
    /// </summary>
    public void setNotDownloadHeader()
    {
        this.cerrentMusicItem = null;

        _musicItemPanel.SetActive(false);
        _waitingPanel.SetActive(false);
        _not_downloade_header.gameObject.SetActive(true);
        _adPanel.SetActive(false);
    }

    /// <summary>
    /// A null ad returns at once and leaves the row showing whatever it showed before. Otherwise
    /// the item is cleared, onShown is reported as the ad is bound, and the cover is reset to the
    /// placeholder.
    /// </summary>
    public void setAd(TapsellNativeBannerAd nativeAd, bool isInDownloaded)
    {
        if (nativeAd == null)
        {
            return;
        }
        this.cerrentMusicItem = null;

        this.currentAd = nativeAd;

        nativeAd.onShown();

        _musicItemPanel.SetActive(false);
        _waitingPanel.SetActive(false);
        _not_downloade_header.gameObject.SetActive(false);
        _adPanel.SetActive(true);

        _adPanel_title.text = nativeAd.title;
        _adPanel_subTitle.text = nativeAd.description;
        _adPanel_btnTitle.text = nativeAd.callToActionText;

        _cover.texture = notLoadedTexture;
        _adPanel_image.texture = nativeAd.getIcon();
    }


    /// <summary>
    /// Shows the waiting layout with the bound item cleared. With isFailed true it shows the retry
    /// control and its fixed text. With false it shows the progress indicator and a different fixed
    /// text.
    /// </summary>
    public void setWaiting(bool isFailed)

    {
        this.cerrentMusicItem = null;

        _musicItemPanel.SetActive(false);
        _waitingPanel.SetActive(true);
        _not_downloade_header.gameObject.SetActive(false);
        _adPanel.SetActive(false);


        if (isFailed)
        {
            _waitingPanel_retry.SetActive(true);
            _waitingPanel_progress.SetActive(false);
            _waitingPanel_text.text = "تلاش مجدد";
        }
        else
        {
            _waitingPanel_retry.SetActive(false);
            _waitingPanel_progress.SetActive(true);
            _waitingPanel_text.text = "در حال دریافت اطلاعات";
        }
    }






    /// <summary>
    /// Loads the cover for music. If the cache file at getMusicCoverFullPath exists, it hands off
    /// to loadFromFile. Otherwise it downloads the image straight into that cache path, and on
    /// success loads from the file only if the row still shows the same item. If the row has moved
    /// on, the downloaded file stays in the cache for the next time the item is bound.
    /// </summary>
    IEnumerator downloadImage(MusicItemWrapper music)
    {
        _cover.texture = notLoadedTexture;

        string fullPath = DownloadHelper.getMusicCoverFullPath(music);
        if (File.Exists(fullPath))
        {
            StartCoroutine(loadFromFile(music));
            yield return null;
            yield break;

        }

        // The image address is built only from the item id, so two items with the same id share
        // one cover and one cache file.
        string url = "http://covers.example/images/" + music.id + ".jpg";
        UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);


        // DownloadHandlerFile writes the response body to the cache path, so a completed download
        // needs no separate save step.
        uwr.downloadHandler = new DownloadHandlerFile(fullPath);
        yield return uwr.SendWebRequest();


        // On a network or HTTP error, any file already written is deleted. Otherwise the next call
        // to downloadImage would find File.Exists true and load a partial or error body as the
        // cover.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }
        else if (cerrentMusicItem != null && cerrentMusicItem.id == music.id)
        {
            uwr.Dispose();
            StartCoroutine(loadFromFile(music));
            yield return null;
            yield break;
        }
        uwr.Dispose();
    }

    IEnumerator loadFromFile(MusicItemWrapper music)
    {
        string fileUrl = "file://" + DownloadHelper.getMusicCoverFullPath(music);
        WWW www = new WWW(fileUrl);
        while (!www.isDone)
        {
            yield return null;
        }

        if (cerrentMusicItem != null && cerrentMusicItem.id == music.id)
            _cover.texture = www.texture;
        www.Dispose();
    }



    /// <summary>
    /// Chooses which achievement triplet to show. The order of checks is diamonds, then cups, then
    /// crowns, then stars, and the first count equal to 1, 2 or 3 wins. For example, DiamondCount
    /// 0, cupCount 2 and crownCount 3 shows cups, with two in redColor and outlined and the third
    /// in grayColor. A count outside 1..3 falls through to the next kind. If no kind matches, every
    /// icon is hidden.
    /// </summary>
    public void setStar(MusicItemWrapper music)
    {
        if (music.getLevel().DiamondCount == 3)
        {
            _skeltone1.gameObject.SetActive(true);
            _skeltone2.gameObject.SetActive(true);
            _skeltone3.gameObject.SetActive(true);
            _skeltone1.color = redColor;
            _skeltone2.color = redColor;
            _skeltone3.color = redColor;
            _skeltone1.GetComponent<Outline>().enabled = true;
            _skeltone2.GetComponent<Outline>().enabled = true;
            _skeltone3.GetComponent<Outline>().enabled = true;

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().DiamondCount == 2)
        {
            _skeltone1.gameObject.SetActive(true);
            _skeltone2.gameObject.SetActive(true);
            _skeltone3.gameObject.SetActive(true);
            _skeltone1.color = redColor;
            _skeltone2.color = redColor;
            _skeltone3.color = grayColor;
            _skeltone1.GetComponent<Outline>().enabled = true;
            _skeltone2.GetComponent<Outline>().enabled = true;
            _skeltone3.GetComponent<Outline>().enabled = false;


            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);


            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().DiamondCount == 1)
        {
            _skeltone1.gameObject.SetActive(true);
            _skeltone2.gameObject.SetActive(true);
            _skeltone3.gameObject.SetActive(true);
            _skeltone1.color = redColor;
            _skeltone2.color = grayColor;
            _skeltone3.color = grayColor;
            _skeltone1.GetComponent<Outline>().enabled = true;
            _skeltone2.GetComponent<Outline>().enabled = false;
            _skeltone3.GetComponent<Outline>().enabled = false;

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);
            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().cupCount == 3)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(true);
            _cup2.gameObject.SetActive(true);
            _cup3.gameObject.SetActive(true);
            _cup1.color = redColor;
            _cup2.color = redColor;
            _cup3.color = redColor;
            _cup1.GetComponent<Outline>().enabled = true;
            _cup2.GetComponent<Outline>().enabled = true;
            _cup3.GetComponent<Outline>().enabled = true;


            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().cupCount == 2)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(true);
            _cup2.gameObject.SetActive(true);
            _cup3.gameObject.SetActive(true);
            _cup1.color = redColor;
            _cup2.color = redColor;
            _cup3.color = grayColor;
            _cup1.GetComponent<Outline>().enabled = true;
            _cup2.GetComponent<Outline>().enabled = true;
            _cup3.GetComponent<Outline>().enabled = false;

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().cupCount == 1)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(true);
            _cup2.gameObject.SetActive(true);
            _cup3.gameObject.SetActive(true);
            _cup1.color = redColor;
            _cup2.color = grayColor;
            _cup3.color = grayColor;
            _cup1.GetComponent<Outline>().enabled = true;
            _cup2.GetComponent<Outline>().enabled = false;
            _cup3.GetComponent<Outline>().enabled = false;

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }

        else if (music.getLevel().crownCount == 3)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(true);
            _crown2.gameObject.SetActive(true);
            _crown3.gameObject.SetActive(true);
            _crown1.color = redColor;
            _crown2.color = redColor;
            _crown3.color = redColor;
            _crown1.GetComponent<Outline>().enabled = true;
            _crown2.GetComponent<Outline>().enabled = true;
            _crown3.GetComponent<Outline>().enabled = true;


            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().crownCount == 2)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(true);
            _crown2.gameObject.SetActive(true);
            _crown3.gameObject.SetActive(true);
            _crown1.color = redColor;
            _crown2.color = redColor;
            _crown3.color = grayColor;
            _crown1.GetComponent<Outline>().enabled = true;
            _crown2.GetComponent<Outline>().enabled = true;
            _crown3.GetComponent<Outline>().enabled = false;

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
        else if (music.getLevel().crownCount == 1)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(true);
            _crown2.gameObject.SetActive(true);
            _crown3.gameObject.SetActive(true);
            _crown1.color = redColor;
            _crown2.color = grayColor;
            _crown3.color = grayColor;
            _crown1.GetComponent<Outline>().enabled = true;
            _crown2.GetComponent<Outline>().enabled = false;
            _crown3.GetComponent<Outline>().enabled = false;

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }





        else if (music.getLevel().starCount == 3)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(true);
            _star2.gameObject.SetActive(true);
            _star3.gameObject.SetActive(true);
            _star1.color = redColor;
            _star2.color = redColor;
            _star3.color = redColor;
            _star1.GetComponent<Outline>().enabled = true;
            _star2.GetComponent<Outline>().enabled = true;
            _star3.GetComponent<Outline>().enabled = true;
        }
        else if (music.getLevel().starCount == 2)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(true);
            _star2.gameObject.SetActive(true);
            _star3.gameObject.SetActive(true);
            _star1.color = redColor;
            _star2.color = redColor;
            _star3.color = grayColor;
            _star1.GetComponent<Outline>().enabled = true;
            _star2.GetComponent<Outline>().enabled = true;
            _star3.GetComponent<Outline>().enabled = false;
        }
        else if (music.getLevel().starCount == 1)
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(true);
            _star2.gameObject.SetActive(true);
            _star3.gameObject.SetActive(true);
            _star1.color = redColor;
            _star2.color = grayColor;
            _star3.color = grayColor;
            _star1.GetComponent<Outline>().enabled = true;
            _star2.GetComponent<Outline>().enabled = false;
            _star3.GetComponent<Outline>().enabled = false;
        }
        else
        {
            _skeltone1.gameObject.SetActive(false);
            _skeltone2.gameObject.SetActive(false);
            _skeltone3.gameObject.SetActive(false);

            _cup1.gameObject.SetActive(false);
            _cup2.gameObject.SetActive(false);
            _cup3.gameObject.SetActive(false);

            _crown1.gameObject.SetActive(false);
            _crown2.gameObject.SetActive(false);
            _crown3.gameObject.SetActive(false);

            _star1.gameObject.SetActive(false);
            _star2.gameObject.SetActive(false);
            _star3.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the single call-to-action. The branches are tested in order and the first one that
    /// matches decides. The defaults set first are a gray title and subtitle and a cover background
    /// at alpha 0.36. Only the video, progress, download and start branches brighten these to white
    /// and alpha 1, so the coin and requirement branches leave the row dimmed.
    /// </summary>
    public void showCTA(MusicItemWrapper music)
    {
        // Read once, and used only by the minScore branch further down.
        int trustedScore = DBUtils.getTrustedScore();

        _title.color = new Color(0.39f, 0.39f, 0.39f, 1);
        _subTtitle.color = new Color(0.39f, 0.39f, 0.39f, 1);
        _coverBg.alpha = 0.36f;

        // Video unlock comes first, so an item that needs both a video and coins offers only the
        // video until setUnlocked is called.
        if (music.viedoNeeded != 0 && !music.isUnlocked())
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(true);
            _buy_button.SetActive(false);

            lockText.gameObject.SetActive(false);
            _title.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _subTtitle.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _coverBg.alpha = 1f;
        }
        else if (music.coinPrice != 0 && !music.isUnlocked())
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(true);

            lockText.gameObject.SetActive(false);

            _buy_button_coins_count.text = "" + music.coinPrice;
        }
        else if (music.minStar != 0 && CameraListScript.allMusicLevels.starCount < music.minStar)
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);

            lockText.gameObject.SetActive(true);
            lockText.text = "داشتن " + music.minStar + " ستاره";
        }
        else if (music.minCrown != 0 && CameraListScript.allMusicLevels.crownCount < music.minCrown)
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);


            lockText.gameObject.SetActive(true);
            lockText.text = "داشتن " + music.minCrown + " تاج";
        }
        else if (music.minCup != 0 && CameraListScript.allMusicLevels.cupCount < music.minCup)
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);


            lockText.gameObject.SetActive(true);
            lockText.text = "داشتن " + music.minCup + " کاپ";
        }
        else if (music.minDiamond != 0 && CameraListScript.allMusicLevels.DiamondCount < music.minDiamond)
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);


            lockText.gameObject.SetActive(true);
            lockText.text = "داشتن " + music.minDiamond + " الماس";
        }
        else if (music.minScore != 0 && trustedScore < music.minScore && !music.isUnlocked() && !DBUtils.didUnlockAll())
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);


            lockText.gameObject.SetActive(true);
            lockText.text = "رسیدن به امتیاز " + music.minScore;
        }
        else if (music.getDownloadProgress() != -1 && music.getDownloadProgress() != 1.1f)
        {
            _download_button.SetActive(false);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);

            lockText.gameObject.SetActive(true);
            lockText.text = ((int)(music.getDownloadProgress() * 100)) + "%";

            _title.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _subTtitle.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _coverBg.alpha = 1f;
        }
        else if (!music.isMusicDownloaded())
        {
            _download_button.SetActive(true);
            _start_button.SetActive(false);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);


            lockText.gameObject.SetActive(false);
            _title.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _subTtitle.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _coverBg.alpha = 1f;
        }
        else
        {
            _download_button.SetActive(false);
            _start_button.SetActive(true);
            _open_with_video_btn.SetActive(false);
            _buy_button.SetActive(false);


            lockText.gameObject.SetActive(false);
            _title.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _subTtitle.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1);
            _coverBg.alpha = 1f;
        }
    }


    /// <summary>
    /// Taps while the preview is still downloading are ignored. A tap while it plays acts as pause.
    /// Otherwise the loading state is shown at once, before the controller answers, and
    /// onDownloadPreviewFinished or onDownloadPreviewFail later replaces it.
    /// </summary>
    public void onPlaySampleClicked()
    {
        if (cerrentMusicItem.isDownloadingPreviewNow())
        { //user click many times. ignore it
            return;
        }
        else if (cerrentMusicItem.isPlayingPreviewNow())
        {
            onPauseSampleClicked();
            return;
        }

        _selecetPanel_play_sample_btn.SetActive(false);
        _selecetPanel_pause_sample_btn.SetActive(false);
        _selecetPanel_loading_sample_btn.SetActive(true);


        listContoller.onPlaySampleClicked(cerrentMusicItem);
    }
    /// <summary>
    /// Switches the buttons to play before telling the controller. The controller's later
    /// play-state event passes through updateSample and can overwrite this.
    /// </summary>
    public void onPauseSampleClicked()
    {
        _selecetPanel_play_sample_btn.SetActive(true);
        _selecetPanel_pause_sample_btn.SetActive(false);
        _selecetPanel_loading_sample_btn.SetActive(false);

        listContoller.onPauseSampleClicked(cerrentMusicItem);
    }


    /// <summary>
    /// Calls setData after the controller so the row redraws from whatever state the controller
    /// left on the item.
    /// </summary>
    public void onDownloadClik()
    {
        listContoller.onDownloadClicked(cerrentMusicItem);
        setData(cerrentMusicItem);
    }


    /// <summary>
    /// Acts only while showCTA has left the start button active.
    /// </summary>
    public void onStartBtnClicked()
    {
        if (_start_button.activeSelf)
        {
            listContoller.onStartBtnClicked(cerrentMusicItem);
        }
    }

    /// <summary>
    /// Registers the reward listener before requesting the ad. The item is unlocked and the
    /// call-to-action redrawn only when the result is both rewarded and completed. Rewarded but
    /// incomplete shows a toast, and not rewarded does nothing. The spinner from showAdBtnLoading
    /// is replaced by the button text in each of the five request callbacks.
    /// </summary>
    public void onUnlouckWithVideoClicked()
    {

        TapsellSDK.Tapsell.setRewardListener((TapsellAdFinishedResult result) =>
        {
            if (result.rewarded)
            {
                if (result.completed)
                {
                    this.cerrentMusicItem.setUnlocked();
                    showCTA(cerrentMusicItem);
                }
                else
                {
                    new ToastMessage().showToastOnUiThread("لطفا ویدیو را تا انتها مشاهده کنید");
                }
            }
        });
        showAdBtnLoading();


        // When an ad is available, it is shown with back disabled, no dialog, immersive mode off
        // and rotation unlocked. The four failure callbacks (no ad, error, no network, expiring)
        // each restore the button text and show a toast.
        TapsellSDK.Tapsell.requestAd("YOUR_TAPSELL_ZONE_ID", false,
             (TapsellAd result) => // onAdAvailable
             {
                 showAdBtnText();
                 TapsellShowOptions showOptions = new TapsellShowOptions();
                 showOptions.backDisabled = true;
                 showOptions.immersiveMode = false;
                 showOptions.rotationMode = TapsellShowOptions.ROTATION_UNLOCKED;
                 showOptions.showDialog = false;
                 TapsellSDK.Tapsell.showAd(result, showOptions);
             },
             (string zoneId) => // onNoAdAvailable
             {
                 showAdBtnText();
                 new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
             },
             (TapsellError error) => // onError
             {
                 showAdBtnText();
                 new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
             },
             (string zoneId) => // onNoNetwork
             {
                 showAdBtnText();
                 new ToastMessage().showToastOnUiThread("عدم دسترسی به اینترنت");
             },
            (TapsellAd result) => // onExpiring
            {
                showAdBtnText();
                new ToastMessage().showToastOnUiThread("در حال حاضر ویدویی موجود نیست :(");
            });




    }

    /// <summary>
    /// Unlocks the item with coins if the balance allows it. For example, 30 coins and a price of
    /// 50 give newCount -20, and the toast reports the 20 missing. With 80 coins, 50 are deducted
    /// and the item is unlocked.
    /// </summary>
    public void onUnlouckWithCoinClicked()
    {
        int newCount = HeartUtils.getCoinCount() - cerrentMusicItem.coinPrice;
        if (newCount < 0)
        {
            new ToastMessage().showToastOnUiThread((-newCount) + " سکه کم دارید");
        }
        else
        {
            HeartUtils.decreaseCoin(cerrentMusicItem.coinPrice);
            cerrentMusicItem.setUnlocked();
            new ToastMessage().showToastOnUiThread("قفل این مرحله باز شد");
            showCTA(cerrentMusicItem);
            // The analytics calls run after the unlock is applied, inside a try. A failure there
            // is written to the console and does not undo the coin deduction or the unlock.
            try
            {


                // Records a spend-virtual-currency event naming the currency, the amount spent and
                // the item as "UnLockMusic" followed by the id.
                Parameter[] par = {
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, HeartUtils.Coin),
                new Parameter(FirebaseAnalytics.ParameterValue, (long)cerrentMusicItem.coinPrice),
                new Parameter(FirebaseAnalytics.ParameterItemName, "UnLockMusic" + cerrentMusicItem.id)
                };
                FirebaseHelper.getInstance().LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, par);

                FirebaseHelper.getInstance().LogEvent("currency_coin", "spend", cerrentMusicItem.coinPrice);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// Retrying is handled by the controller. This row forwards the tap without changing its own
    /// layout.
    /// </summary>
    public void onRetryClicked()
    {
        listContoller.onRetryClicked();
    }

    /// <summary>
    /// Does nothing if no ad was ever bound to this row.
    /// </summary>
    public void onAdClicked()
    {
        if(currentAd != null)
        {
            currentAd.onClicked();
        }
    }

    /// <summary>
    /// Used while an ad request is pending. showAdBtnText reverses it.
    /// </summary>
    private void showAdBtnLoading()
    {
        _open_with_video_btn_title.SetActive(false);
        _open_with_video_btn_progress.SetActive(true);
    }
    private void showAdBtnText()
    {
        _open_with_video_btn_title.SetActive(true);
        _open_with_video_btn_progress.SetActive(false);
    }
    /// <summary>
    /// A preview finished downloading for this row's item, so the pause control is shown. Results
    /// for other items are ignored.
    /// </summary>
    public void onDownloadPreviewFinished(AudioClip clip, MusicItemWrapper musicItemWrapper)
    {
        if (cerrentMusicItem == null || cerrentMusicItem.id != musicItemWrapper.id)
        { // incident!!
            return;
        }
        _selecetPanel_play_sample_btn.SetActive(false);
        _selecetPanel_pause_sample_btn.SetActive(true);
        _selecetPanel_loading_sample_btn.SetActive(false);
    }

    /// <summary>
    /// The preview failed, so the buttons return to play and the user can tap again.
    /// </summary>
    public void onDownloadPreviewFail(MusicItemWrapper musicItemWrapper)
    {
        if (cerrentMusicItem == null || cerrentMusicItem.id != musicItemWrapper.id)
        { // incident!!
            return;
        }
        _selecetPanel_play_sample_btn.SetActive(true);
        _selecetPanel_pause_sample_btn.SetActive(false);
        _selecetPanel_loading_sample_btn.SetActive(false);
    }

    /// <summary>
    /// Derives the preview buttons from the item's own state, checking downloading before playing.
    /// A controller event for another item, or one arriving while no item is bound, is ignored.
    /// </summary>
    void updateSample(MusicItemWrapper musicItemWrapper)
    {
        if (cerrentMusicItem == null || cerrentMusicItem.id != musicItemWrapper.id)
        { // incident!!
            return;
        }


        if (musicItemWrapper.isDownloadingPreviewNow())
        {
            _selecetPanel_play_sample_btn.SetActive(false);
            _selecetPanel_pause_sample_btn.SetActive(false);
            _selecetPanel_loading_sample_btn.SetActive(true);
        }
        else if (musicItemWrapper.isPlayingPreviewNow())
        {
            _selecetPanel_play_sample_btn.SetActive(false);
            _selecetPanel_pause_sample_btn.SetActive(true);
            _selecetPanel_loading_sample_btn.SetActive(false);
        }
        else
        {
            _selecetPanel_play_sample_btn.SetActive(true);
            _selecetPanel_pause_sample_btn.SetActive(false);
            _selecetPanel_loading_sample_btn.SetActive(false);
        }
    }

    /// <summary>
    /// A failed download redraws through setData, so showCTA again evaluates the item's progress
    /// value and downloaded state and sets the call-to-action to match.
    /// </summary>
    void onDowloadFail(MusicItemWrapper music)
    {
        if (cerrentMusicItem == null || cerrentMusicItem.id != music.id)
        {// incident!!
            return;
        }
        setData(music);
    }

    /// <summary>
    /// A finished download redraws through setData, and showCTA then offers start because the item
    /// reports it is downloaded.
    /// </summary>
    void onDowloadSuccess(MusicItemWrapper music)
    {
        if (cerrentMusicItem == null || cerrentMusicItem.id != music.id)
        { // incident!!
            return;
        }
        setData(music);
    }

    /// <summary>
    /// Progress ticks call only showCTA, not setData, so the cover is not reloaded and the preview
    /// buttons are not reset on every update.
    /// </summary>
    void onDowloadProgressChange(MusicItemWrapper music, float progress)
    {
        if (cerrentMusicItem == null || cerrentMusicItem.id != music.id)
        { // incident!!
            return;
        }
        showCTA(music);
    }
}
