/*
 * Holds one music entry, with public serializable fields for its catalog data, prices and unlock
 * thresholds, and private runtime state for download, preview and progress kept through plain
 * getters and setters. An entry can instead carry a native banner ad, which also replaces its id.
 * Unlock state is looked up by id in CryptoPrefs and difficulty availability in DBUtils, so a
 * changed id reads other stored data.
 */
using System;

[Serializable]
public class MusicItemWrapper
{
    public string title;
    public int minStar;

    public int id;
    public long msl = 30 * 1000;
    private DBUtils.LevelCounts levelCount = new DBUtils.LevelCounts();

    private bool isDownloaded = true;
    private bool isAdInDownloaded = false;
    private bool isDownloadingPreview;
    private bool isPlayingPreview;
    /// <summary>
    /// Starts at -1 until setDownloadProgress stores a value.
    /// </summary>
    private float progress = -1f;
    private TapsellSDK.TapsellNativeBannerAd nativeAd;
    public string metadataUrl;
    public string previewUrl;
    public int coinPrice;
    public int minScore;
    public int minDiamond;
    public int viedoNeeded;
    public string leaderboardId;
    public int minCrown;
    public int minCup;

    private static string PREF_MUSIC_IS_UNLOCKED = "PREF_MUSIC_IS_UNLOCKED";

    public void setMusicDownloaded(bool misDownloaded)
    {
        isDownloaded = misDownloaded;
    }

    public bool isMusicDownloaded()
    {
        return isDownloaded;
    }

    public void setIsDownloadingPreview(bool misDownloadingPreview)
    {
        isDownloadingPreview = misDownloadingPreview;
    }

    public bool isDownloadingPreviewNow()
    {
        return isDownloadingPreview;
    }

    public void setIsPlayingPreview(bool misPlayingPreview)
    {
        isPlayingPreview = misPlayingPreview;
    }

    public bool isPlayingPreviewNow()
    {
        return isPlayingPreview;
    }

    public void setDownloadProgress(float mprogress)
    {
        progress = mprogress;
    }

    public float getDownloadProgress()
    {
        return progress;
    }




    public void setLevel(DBUtils.LevelCounts level)
    {
        levelCount = level;
    }

    public DBUtils.LevelCounts getLevel()
    {
        return levelCount;
    }

    public void setNativeAdd(TapsellSDK.TapsellNativeBannerAd ad,bool isInDownload)
    {
        // Overwrites any track id with -2, so later unlock, star and cup lookups on this wrapper
        // use -2.
        id = -2;
        isAdInDownloaded = isInDownload;
        this.nativeAd = ad;
    }

    public TapsellSDK.TapsellNativeBannerAd getNativeAd()
    {
        return nativeAd;
    }

    public bool hasNativeAd()
    {
        return nativeAd != null;
    }

    public bool isThisAdInDownloaded()
    {
        return this.isAdInDownloaded;
    }


    public void setUnlocked()
    {
        // The key is the constant plus the id, so id 7 gives PREF_MUSIC_IS_UNLOCKED7.
        CryptoPrefs.SetInt(PREF_MUSIC_IS_UNLOCKED + id, 1);
    }

    public bool isUnlocked()
    {
        // An absent key defaults to 0, and only a stored 1 counts as unlocked.
        return CryptoPrefs.GetInt(PREF_MUSIC_IS_UNLOCKED + id, 0) == 1;
    }

    public bool isMeduimAvailable()
    {
        return DBUtils.getStarsCount(id) >= 3;
    }

    public bool isHardAvailable()
    {
        return DBUtils.getCupCount(id) > 0;
    }
}
