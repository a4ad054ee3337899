/*
 * Starts the game. It activates Play Games, moves old song files, and asks the scene's
 * DownloadHelper for the config. On the first launch it gives the default hearts and puts the
 * bundled song 1 into the catalogue. Until the menu has been opened once it plays the tutorial,
 * otherwise it opens the menu.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstSceneScript : MonoBehaviour
{
    public static string PREF_TUTORIAL = "PREF_TUTORIAL";

    public DownloadHelper downloadHelper;

    private void Start()
    {
        PlayGamesPlatform.Activate();
        DBUtils.UpdateDBforNewBoomBoom4();
        downloadHelper.getDefaultConfig();

        var tutorial = MusicItemListData.getTutorialMusic();

        if (CryptoPrefs.GetInt(CameraListScript.PREF_IS_FIRST_TIME, 0) == 0)
        {
            HeartUtils.setDefaultCounts();

            var music = new MusicItemWrapper();
            music.id = tutorial.id;
            music.title = tutorial.title;
            music.setMusicDownloaded(true);
            DBUtils.insertMusicInDb(music);

            CryptoPrefs.SetInt(CameraListScript.PREF_IS_FIRST_TIME, 1);
        }

        if (CryptoPrefs.GetInt(PREF_TUTORIAL, 0) != 1)
        {
            CameraScript.setMusicData(tutorial, string.Empty, new MusicItemWrapper().msl, Resources.Load<AudioClip>(tutorial.musicUrl), true, 1);
            SceneManager.LoadScene("main", LoadSceneMode.Single);
        }
        else
        {
            SceneManager.LoadScene("menu", LoadSceneMode.Single);
        }
    }
}
