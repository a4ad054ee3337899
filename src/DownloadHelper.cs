/*
 * Fetches the song list and config from the server and downloads each song's files into
 * app-internal folders. A full download is a chain of coroutines: startDownloadFullLevelData
 * records the song in currentDownloads, and DownloadMusicMetadata saves the metadata.
 * DownloadMusicFile then fetches the preview, reads back and decrypts the saved metadata to find
 * the full track URL, and restarts itself for that track. Progress is stored on the song and
 * reported through the static callbacks, and any failure removes the song from currentDownloads
 * and sets its progress to -1. Preview playback uses one shared static request, which a new
 * preview or cancelPreviewDownload disposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DownloadHelper : MonoBehaviour
{


	private static readonly string firstListUrl = "https://music-levels.example/api/e/list.css";
	private static readonly string configUrl = "https://music-levels.example/api/e/config.css";

	/// <summary>
	/// These are static, so they are shared by all instances, and each is null-checked before use,
	/// so having no listener is allowed.
	/// </summary>
	public static Action<MusicItemWrapper> onDownloadFail;
	public static Action<MusicItemWrapper> onDownloadSuccess;
	public static Action<MusicItemWrapper, float> onDownloadProgressChanged;




    /// <summary>
    /// Tracks the ids of songs that are downloading. It blocks a second start for the same id and
    /// is cleared on success or on any failure.
    /// </summary>
    private readonly Dictionary<int, MusicItemWrapper> currentDownloads = new Dictionary<int, MusicItemWrapper>();


    public IEnumerator getFirstPageListIEnumerator(Action<MusicItemWrapper[]> onSuccess, Action onFail)
    {
		// A new GUID query parameter makes every request URL unique, so no earlier cached response
		// is reused.
		UnityWebRequest www = UnityWebRequest.Get(firstListUrl+"?id="+Guid.NewGuid().ToString("N"));
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            onFail();
        }
        else
        {
            // Matching stored songs are refreshed through DBUtils.updateDBItems before the caller
            // receives the list.
            MusicItemWrapper[] items = JsonHelper.FromJson<MusicItemWrapper>(www.downloadHandler.text);
			DBUtils.updateDBItems(items);
			onSuccess(items);
		}
        www.Dispose();
    }


	/// <summary>
	/// Returns true only when the full track, the metadata and the preview files all exist.
	/// </summary>
	public bool checkMuiscFiles(MusicItemWrapper music)
	{
		if (!File.Exists(getMusicFileFullPath(music)))
			return false;
		if (!File.Exists(getMusicMetadataFullPath(music)))
			return false;
		if (!File.Exists(getMusicPreviewFileFullPath(music)))
			return false;
		return true;
	}

   

    public void startDownloadFullLevelData(MusicItemWrapper music)
    {
        
        // A second call for a song that is already downloading is ignored.
        if (!currentDownloads.ContainsKey(music.id))
        {
			currentDownloads.Add(music.id, music);
			music.setDownloadProgress(0.0f);
            StartCoroutine(DownloadMusicMetadata(music));
        }
    }

    IEnumerator DownloadMusicMetadata(MusicItemWrapper music)
    {
        UnityWebRequest uwr = new UnityWebRequest(music.metadataUrl, UnityWebRequest.kHttpVerbGET);

        string fullPath = getMusicMetadataFullPath(music);

        // Any earlier file is removed so DownloadHandlerFile writes a fresh one.
        if (File.Exists(fullPath))
        {
            File.Delete(fullPath);
        }
        uwr.downloadHandler = new DownloadHandlerFile(fullPath);

        yield return uwr.SendWebRequest();


        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (currentDownloads.ContainsKey(music.id))
            {
                currentDownloads.Remove(music.id);
            }
            music.setDownloadProgress(-1.0f);
            if (onDownloadFail != null)
            {
                onDownloadFail(music);
            }
        }
        else
        {
            // Success moves on to the preview; the empty URL argument is not used for previews.
            StartCoroutine(DownloadMusicFile(music, true, string.Empty));
        }
        uwr.Dispose();
    }

    IEnumerator DownloadMusicFile(MusicItemWrapper music,bool isPreview,string fullMusicUrl)
    {
        string url;
        string fullPath;
        if (isPreview)
        {
            url = music.previewUrl;
            fullPath = getMusicPreviewFileFullPath(music);
        }else
        {
            url = fullMusicUrl;
            fullPath = getMusicFileFullPath(music);
        }

		UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);

		if (File.Exists(fullPath))
		{
			File.Delete(fullPath);
		}
		uwr.downloadHandler = new DownloadHandlerFile(fullPath);

		uwr.SendWebRequest();
        // The request is polled each frame rather than awaited, so progress can be reported. The
        // preview maps to 0–0.1 and the track to 0.1–1.0: the track at 50% gives 0.5 * 0.9 + 0.1 =
        // 0.55.
        while (!uwr.isDone)
        {
            yield return null;
            if (isPreview)
            {
                music.setDownloadProgress(uwr.downloadProgress * 0.1f);
            }else
            {
                music.setDownloadProgress(uwr.downloadProgress * 0.9f + 0.1f);    
            }
			
            if (onDownloadProgressChanged != null)
            {
                onDownloadProgressChanged(music, music.getDownloadProgress());
            }
        }


        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (currentDownloads.ContainsKey(music.id))
            {
                currentDownloads.Remove(music.id);
            }
            music.setDownloadProgress(-1.0f);
            if (onDownloadFail != null)
            {
                onDownloadFail(music);
            }
        }
        else if(isPreview)
        {
            // The metadata saved earlier is read back through a file URL. Its text is decrypted
            // with AndroidCaller.decrypt and parsed as MusicItem to get musicUrl for the track
            // download.
            UnityWebRequest www = UnityWebRequest.Get("File://"+getMusicMetadataFullPath(music));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                if (currentDownloads.ContainsKey(music.id))
                {
                    currentDownloads.Remove(music.id);
                }
                music.setDownloadProgress(-1.0f);
                if (onDownloadFail != null)
                {
                    onDownloadFail(music);
                }
            }
            else
            {
                StartCoroutine(DownloadMusicFile(music,false,JsonUtility.FromJson<MusicItem>(AndroidCaller.decrypt(www.downloadHandler.text)).musicUrl));
            }
            www.Dispose();
        }
        else
        {
            if (currentDownloads.ContainsKey(music.id))
            {
                currentDownloads.Remove(music.id);
            }
            // Progress is set to 1.1, above any value reached while downloading. The song is then
            // flagged as downloaded and added to the catalogue, which ignores an id it already
            // holds.
            music.setDownloadProgress(1.1f);
            music.setMusicDownloaded(true);
            DBUtils.insertMusicInDb(music);
            if (onDownloadSuccess != null)
            {
                onDownloadSuccess(music);
            }
        }
        uwr.Dispose();
    }

    /// <summary>
    /// Being static, this allows only one preview request at a time across all instances.
    /// </summary>
    static UnityWebRequest previewRequest;

    public IEnumerator downloadPreviewClip(Action<AudioClip, MusicItemWrapper> onSuccess, Action<MusicItemWrapper> onFail, MusicItemWrapper musicItemWrapper)
    {
        // Starting a new preview disposes the previous request.
        if (previewRequest != null)
        {
            previewRequest.Dispose();
        }
        UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(musicItemWrapper.previewUrl, AudioType.MPEG);
        previewRequest = request;
        yield return previewRequest.SendWebRequest();
        // If cancelPreviewDownload has cleared the field, or a newer preview has replaced it, in the
        // meantime, the coroutine ends without calling either callback.
        if (previewRequest != request)
            yield break;
        if (previewRequest.isNetworkError || previewRequest.isHttpError)
        {
            onFail(musicItemWrapper);
        }
        else
        {
            if (previewRequest == null)
                yield break;
            AudioClip clip = DownloadHandlerAudioClip.GetContent(previewRequest);
            onSuccess(clip, musicItemWrapper);
        }
    }

    public void cancelPreviewDownload()
    {
        if (previewRequest != null)
        {
            previewRequest.Dispose();
            previewRequest = null;
        }
    }

    private static string getCoverDirectory()
    {

		// Each directory helper creates its folder under AndroidCaller.getInternalPath on first
		// use, so the full-path helpers can be written to without further checks.
		string coverDirectory = Path.Combine(AndroidCaller.getInternalPath(), "images");

		if (!Directory.Exists(coverDirectory))
		{
			Directory.CreateDirectory(coverDirectory);
		}

		return coverDirectory;
	}

	private static string getMusicsDirectory()
	{

		string musicsDirectory = Path.Combine(AndroidCaller.getInternalPath(), "musics");

		if (!Directory.Exists(musicsDirectory))
		{
			Directory.CreateDirectory(musicsDirectory);
		}

		return musicsDirectory;
	}

    private static string getMusicsPreviewDirectory()
    {

        string previewsDirectory = Path.Combine(AndroidCaller.getInternalPath(), "previews");

        if (!Directory.Exists(previewsDirectory))
        {
            Directory.CreateDirectory(previewsDirectory);
        }

        return previewsDirectory;
    }

    private static string getMusicsMetadataDirectory()
    {

		string musicsMetadataDirectory = Path.Combine(AndroidCaller.getInternalPath(), "musicsMetadatas");

        if (!Directory.Exists(musicsMetadataDirectory))
        {
			Directory.CreateDirectory(musicsMetadataDirectory);
        }

        return musicsMetadataDirectory;
    }



    /// <summary>
    /// Files are named by song id: song 12 becomes 12.mp3 in musics and in previews, and 12.txt in
    /// musicsMetadatas.
    /// </summary>
    public static string getMusicCoverFullPath(MusicItemWrapper music)
    {
        return Path.Combine(getCoverDirectory(), music.id + ".jpg");
    }
    public static string getMusicFileFullPath(MusicItemWrapper music)
    {
        return Path.Combine(getMusicsDirectory(), music.id + ".mp3");
    }

    public static string getMusicPreviewFileFullPath(MusicItemWrapper music)
    {
        return Path.Combine(getMusicsPreviewDirectory(), music.id + ".mp3");
    }

    public static string getMusicMetadataFullPath(MusicItemWrapper music)
    {
        return Path.Combine(getMusicsMetadataDirectory(), music.id + ".txt");
    }

    IEnumerator startGetDefaultConfig()
	{
		UnityWebRequest www = UnityWebRequest.Get(configUrl+"?id="+Guid.NewGuid().ToString("N"));
		yield return www.SendWebRequest();

		// A failed request saves nothing and reports nothing.
		if (www.isNetworkError || www.isHttpError)
		{
			

		}
		else
		{
			ConfigData.saveConfig(www.downloadHandler.text);
			
		}
		www.Dispose();
	}

	/// <summary>
	/// Callers get no result or error signal from this.
	/// </summary>
	public void getDefaultConfig()
	{
		StartCoroutine(startGetDefaultConfig());
	}
}
