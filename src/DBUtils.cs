/*
 * Keeps the local song catalogue and the player's progress in CryptoPrefs. The catalogue is one
 * JSON array stored under a single key and rewritten whole on every insert, delete or server
 * update. Stars, crowns, cups, diamonds and best scores live under separate integer keys, each
 * made by appending the song id to a prefix. Reads go through getDbMusic, which decodes the array
 * and can attach each song's level counts, and every write method reloads that array first. The
 * level setters only raise a stored count, and the score and best-score accessors replace
 * out-of-range values with fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DBUtils
{

    /// <summary>
    /// Holds totals of the four reward kinds, either for one song or, in getAllMusicLevelCounts,
    /// summed over all stored songs; every field starts at zero.
    /// </summary>
    public class LevelCounts {

        public int crownCount;
        public int cupCount;
        public int DiamondCount;
        public int starCount;
    }

    /// <summary>
    /// These strings are the storage keys, so changing one makes previously saved values
    /// unreachable. The per-song ones are prefixes with the integer id appended: stars for song 12
    /// live under PREF_NUM_OF_MUSIC_STARS12.
    /// </summary>
    private static readonly string PREF_DB_MUSIC = "PREF_DB_MUSICs";
    private static readonly string PREF_SCORE = "PREF_SCORE";
    private static readonly string PREF_NUM_OF_MUSIC_STARS = "PREF_NUM_OF_MUSIC_STARS";
    private static readonly string PREF_NUM_OF_MUSIC_CROWMS = "PREF_NUM_OF_MUSIC_CROWMS";
    private static readonly string PREF_NUM_OF_MUSIC_CUPS = "PREF_NUM_OF_MUSIC_CUPS";
    private static readonly string PREF_NUM_OF_MUSIC_DIAMONDS = "PREF_NUM_OF_MUSIC_DIAMONDS";
    private static readonly string PREF_MUSIC_BEST = "PREF_MUSIC_BEST";
    private static readonly string PREF_DID_REMOVE_ADS = "PREF_DID_REMOVE_ADS";
    private static readonly string PEF_LEADERBOARD_SYNCH = "PEF_LEADERBOARD_SYNCH";

    private static readonly string PREF_DID_UNLOCK_ALL = "PREF_DID_UNLOCK_ALL";

    /// <summary>
    /// Reads the catalogue in stored order without level counts; the insert, delete and update
    /// methods build on this.
    /// </summary>
    public static List<MusicItemWrapper> getDbMusic() {
        return getDbMusic(false,false);
    }

    public static List<MusicItemWrapper> getDbMusic(bool reversOrder, bool loadLevels) {
        string data = CryptoPrefs.GetString(PREF_DB_MUSIC, string.Empty);
        // A missing or empty stored string yields a new empty list, so callers never receive null
        // from this branch.
        if (!string.IsNullOrEmpty(data))
        {
            List<MusicItemWrapper> parsedData = new List<MusicItemWrapper>();

            // The stored text has the {"Items":[...]} shape written by JsonHelper.ToJson, so it
            // must be read with the matching FromJson.
            parsedData.AddRange(JsonHelper.FromJson<MusicItemWrapper>(data));
            // insertMusicInDb appends to the end, so reversing puts the most recently added songs
            // first.
            if (reversOrder)
                parsedData.Reverse();
            if (loadLevels)
            {
                // Each song costs four CryptoPrefs reads here, which is why counts are loaded only
                // on request.
                foreach (MusicItemWrapper item in parsedData) {
                    LevelCounts levelCounts = new LevelCounts();
                    levelCounts.starCount = getStarsCount(item.id);
                    levelCounts.crownCount = getCrownCount(item.id);
                    levelCounts.cupCount = getCupCount(item.id);
                    levelCounts.DiamondCount = getDiamondCount(item.id);

                    item.setLevel(levelCounts);
                }
            }
            return parsedData;
        }
        else
        {
            return new List<MusicItemWrapper>();
        }
    }

    /// <summary>
    /// Does nothing if a song with the same id is stored, so repeated downloads never create
    /// duplicates; otherwise it appends and rewrites the whole array.
    /// </summary>
    public static void insertMusicInDb(MusicItemWrapper newMusicItemWrapper)
    {
        List<MusicItemWrapper> parsedData = getDbMusic();
        foreach (MusicItemWrapper musicItemWrapper in parsedData)
        {
            if (musicItemWrapper.id == newMusicItemWrapper.id)
            {
                return;
            }
        }
        parsedData.Add(newMusicItemWrapper);
        CryptoPrefs.SetString(PREF_DB_MUSIC, JsonHelper.ToJson(parsedData.ToArray(),true));
    }

    /// <summary>
    /// An id that is not stored is not an error: the array is rewritten unchanged, and the file
    /// deletion and flag reset still run.
    /// </summary>
    public static void deleteMusicInDb(MusicItemWrapper deletedMusicItemWrapper)
    {
        List<MusicItemWrapper> parsedData = getDbMusic();
        foreach (MusicItemWrapper musicItemWrapper in parsedData)
        {
            if (musicItemWrapper.id == deletedMusicItemWrapper.id)
            {
                parsedData.Remove(musicItemWrapper);
                // The break right after Remove is required, because continuing to enumerate a list
                // that was just modified would throw.
                break;
            }
        }
        CryptoPrefs.SetString(PREF_DB_MUSIC, JsonHelper.ToJson(parsedData.ToArray(), true));

        // The path helpers create their folders when absent, so these checks never fail for a
        // missing directory.
        if (File.Exists(DownloadHelper.getMusicFileFullPath(deletedMusicItemWrapper)))
            File.Delete(DownloadHelper.getMusicFileFullPath(deletedMusicItemWrapper));

        if (File.Exists(DownloadHelper.getMusicMetadataFullPath(deletedMusicItemWrapper)))
            File.Delete(DownloadHelper.getMusicMetadataFullPath(deletedMusicItemWrapper));

        if (File.Exists(DownloadHelper.getMusicPreviewFileFullPath(deletedMusicItemWrapper)))
            File.Delete(DownloadHelper.getMusicPreviewFileFullPath(deletedMusicItemWrapper));

        // Clears the downloaded flag on the object that was passed in, not on the copy removed
        // from the list.
        deletedMusicItemWrapper.setMusicDownloaded(false);
    }

    /// <summary>
    /// Example: two songs with 2 and 3 stars give a starCount of 5. An empty catalogue returns all
    /// zeros.
    /// </summary>
    public static LevelCounts getAllMusicLevelCounts() {
        List<MusicItemWrapper> dbMusic = getDbMusic(false, true);
        LevelCounts currentCount = new LevelCounts();
        foreach (MusicItemWrapper item in dbMusic)
        {
            currentCount.starCount+=item.getLevel().starCount;
            currentCount.crownCount+=item.getLevel().crownCount;
            currentCount.cupCount+=item.getLevel().cupCount;
            currentCount.DiamondCount+=item.getLevel().DiamondCount;
        }
        return currentCount;
    }

    /// <summary>
    /// Copies server-controlled fields onto stored songs that share an id. Stored songs the server
    /// no longer lists are left as they are, and new server songs are not added, since only
    /// insertMusicInDb adds entries.
    /// </summary>
    public static void updateDBItems(MusicItemWrapper[] serverItems) {

        List<MusicItemWrapper> parsedData = getDbMusic();
        foreach (MusicItemWrapper musicItemWrapper in parsedData)
        {
            foreach (MusicItemWrapper item in serverItems)
            {
                if (musicItemWrapper.id == item.id)
                {
                    musicItemWrapper.title = item.title;
                    musicItemWrapper.previewUrl = item.previewUrl;
                    musicItemWrapper.metadataUrl = item.metadataUrl;
                    musicItemWrapper.minScore = item.minScore;
                    musicItemWrapper.viedoNeeded = item.viedoNeeded;
                    musicItemWrapper.minStar = item.minStar;
                    musicItemWrapper.minCrown = item.minCrown;
                    musicItemWrapper.minCup = item.minCup;
                    musicItemWrapper.minDiamond = item.minDiamond;
                    musicItemWrapper.coinPrice = item.coinPrice;
                    musicItemWrapper.leaderboardId = item.leaderboardId;
                    musicItemWrapper.msl = item.msl;
                    // Only the first server item with a matching id is applied.
                    break;
                }
            }
        }
        CryptoPrefs.SetString(PREF_DB_MUSIC, JsonHelper.ToJson(parsedData.ToArray(), true));
    }

    /// <summary>
    /// Moves every stored song's files from the older folders under Application.persistentDataPath
    /// to the paths DownloadHelper now uses. Returns at once when the catalogue is empty.
    /// </summary>
    public static void UpdateDBforNewBoomBoom4(){
        List<MusicItemWrapper> parsedData = getDbMusic();
        if (parsedData.Count == 0)
            return;
        foreach (MusicItemWrapper item in parsedData)
        {
            // music 
            string musicDir = Path.Combine(Application.persistentDataPath, "musics");
            if(Directory.Exists(musicDir)){
                string oldMusicPath = Path.Combine(musicDir, item.id+".mp3");
                string newMusicPath = DownloadHelper.getMusicFileFullPath(item);
                // The copy happens only when the new file is missing, so an existing file at the
                // new path wins; the old file is deleted either way.
                if (File.Exists(oldMusicPath) && !File.Exists(newMusicPath)){
                    File.Copy(oldMusicPath,newMusicPath);
                }
                if(File.Exists(oldMusicPath)){
                    File.Delete(oldMusicPath);
                }
            }
            // music metadatas
            string musicMetadatasDir = Path.Combine(Application.persistentDataPath, "musicsMetadatas");
            if(Directory.Exists(musicMetadatasDir)){
                string oldMusicMetadataPath = Path.Combine(musicMetadatasDir, item.id+".txt");
                string newMusicMetadataPath = DownloadHelper.getMusicMetadataFullPath(item);
                // The old metadata is read as text, passed through AndroidCaller.encrypt and
                // written with a trailing newline. The new file is known to be absent here, so the
                // writer's append mode starts from an empty file.
                if (File.Exists(oldMusicMetadataPath) && !File.Exists(newMusicMetadataPath)){
                    StreamReader streamReader = new StreamReader(oldMusicMetadataPath);
                    StreamWriter streamWriter = new StreamWriter(newMusicMetadataPath,true);
                    streamWriter.WriteLine(AndroidCaller.encrypt(streamReader.ReadToEnd()));
                    streamReader.Close();
                    streamWriter.Close();
                }
                if(File.Exists(oldMusicMetadataPath)){
                    File.Delete(oldMusicMetadataPath);
                }
            }

            //music previews
            string musicPreviwsDir = Path.Combine(musicDir, "previews");
            if(Directory.Exists(musicPreviwsDir)){
                string oldMusicPreviewPath =Path.Combine(musicPreviwsDir,item.id+".mp3"); 
                string newMusicPreviewPath =DownloadHelper.getMusicPreviewFileFullPath(item); 
                if (File.Exists(oldMusicPreviewPath) && !File.Exists(newMusicPreviewPath)){
                    File.Copy(oldMusicPreviewPath,newMusicPreviewPath);
                }
                if(File.Exists(oldMusicPreviewPath)){
                    File.Delete(oldMusicPreviewPath);
                }
            }
            
        }
    }

    //// score
  
	public static int getTrustedScore()
    {
        // A stored score above 500000000 is returned as 6969. When nothing is stored the result is
        // 0.
        int score = CryptoPrefs.GetInt(PREF_SCORE, 0);
        if (score > 500000000)
            score = 6969;        
        return score;
    }
    
    public static void setTrustedScore(int score)
    {
        // The same cap applies on write: 600000000 is stored as 6969, while 499 is stored as 499.
        if (score > 500000000)
            CryptoPrefs.SetInt(PREF_SCORE, 6969);
        else
            CryptoPrefs.SetInt(PREF_SCORE, score);
    }


  

    //// levels


	public static void setStarsCountForece(int id, int numOfStars)
	{
        // Writes unconditionally, unlike setStarsCount, so it can also lower the count.
        CryptoPrefs.SetInt(PREF_NUM_OF_MUSIC_STARS + id, numOfStars);
	}

	public static void setStarsCount(int id, int numOfStars)
    {
		// Keeps the maximum, so an equal or lower value is ignored: a stored 3 with a new 2 stays
		// 3. The crown, cup and diamond setters follow the same rule.
		if (numOfStars > getStarsCount(id))
            CryptoPrefs.SetInt(PREF_NUM_OF_MUSIC_STARS + id, numOfStars);
    }
    
    public static int getStarsCount(int id)
    {
        return CryptoPrefs.GetInt(PREF_NUM_OF_MUSIC_STARS + id, 0);
    }
    /// crowm
	public static void setCrownCount(int id, int numOfStars)
    {
		if (numOfStars > getCrownCount(id))
            CryptoPrefs.SetInt(PREF_NUM_OF_MUSIC_CROWMS + id, numOfStars);
    }
    
    public static int getCrownCount(int id)
    {
        return CryptoPrefs.GetInt(PREF_NUM_OF_MUSIC_CROWMS + id, 0);
    }
	/// cup
	public static void setCupCount(int id, int numOfStars)
    {
		if (numOfStars > getCupCount(id))
            CryptoPrefs.SetInt(PREF_NUM_OF_MUSIC_CUPS + id, numOfStars);
    }
    
    public static int getCupCount(int id)
    {
        return CryptoPrefs.GetInt(PREF_NUM_OF_MUSIC_CUPS + id, 0);
    }
	/// Diamond
	public static void setDiamondCount(int id, int numOfStars)
    {
		if (numOfStars > getDiamondCount(id))
            CryptoPrefs.SetInt(PREF_NUM_OF_MUSIC_DIAMONDS + id, numOfStars);
    }
    
    public static int getDiamondCount(int id)
    {
        return CryptoPrefs.GetInt(PREF_NUM_OF_MUSIC_DIAMONDS + id, 0);
    }

    /// best

    public static void setMusicBest(int id, int best, long msl)
    {
		// A best above the song's msl is stored as 69. Otherwise it is saved only if it beats the
		// current best as returned by getMusicBest. With msl 1000, a best of 1200 stores 69, and
		// 800 stores 800 when the current best is 500.
		if (best > msl)
		{
			CryptoPrefs.SetInt(PREF_MUSIC_BEST + id, 69);
		}else if (best > getMusicBest(id, msl))
		{
			CryptoPrefs.SetInt(PREF_MUSIC_BEST + id, best);
		}
    }

	public static int getMusicBest(int id, long msl)
    {
        int currentBest = CryptoPrefs.GetInt(PREF_MUSIC_BEST + id, 0);
        // The read-side cap mirrors setMusicBest, so any stored value above msl is reported as 69.
        if (currentBest > msl)
            return 69;

        return currentBest;
    }

    //// removeAds
    public static void setRemoveAds()
    {
        // Each of these flags is stored as 1. Its reader treats any other stored value, or none,
        // as false.
        CryptoPrefs.SetInt(PREF_DID_REMOVE_ADS, 1);
    }

    public static bool didRemoveAds()
    {
        return CryptoPrefs.GetInt(PREF_DID_REMOVE_ADS, 0) == 1;
    }

    /// unlock all

    public static void setUnloackAll()
    {
        CryptoPrefs.SetInt(PREF_DID_UNLOCK_ALL, 1);
    }

    public static bool didUnlockAll()
    {
        return CryptoPrefs.GetInt(PREF_DID_UNLOCK_ALL, 0) == 1;
    }

    // Synch Type

    public static void setOldLeaderboardSynched()
    {
        CryptoPrefs.SetInt(PEF_LEADERBOARD_SYNCH, 1);
    }
    public static bool isOldLeaderboardSynched()
    {
        return CryptoPrefs.GetInt(PEF_LEADERBOARD_SYNCH, 0) == 1;
    }
}
