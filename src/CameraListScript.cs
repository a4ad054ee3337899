/*
 * Runs the level list screen. On start it clears the game scene's data, loads the level counts of
 * every song into the static allMusicLevels and shows the trusted score. The Escape key unwinds in
 * order: open heart panels first, then the level select panel, then back to the menu scene. The
 * heart buttons swap between the scroll list and the heart dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class CameraListScript : MonoBehaviour
{
    public static string PREF_IS_FIRST_TIME = "PREF_IS_FIRST_TIME";
    public HeartDialogScript heartDialogScript;

    public MenuPageScript menuPageScript;

    public ScrollRect scrollRect;

    public GameObject selectLevelPanel;
	public Text ScoreText;

	public static DBUtils.LevelCounts allMusicLevels = new DBUtils.LevelCounts ();

	public GameObject loadingPanel;

    float lastPos;

    // Use this for initialization
    void Start ()
    {
        // Clears the game scene's loaded data before the list is built.
        CameraScript.unloadData ();

        allMusicLevels = DBUtils.getAllMusicLevelCounts ();

		int score = DBUtils.getTrustedScore ();
		ScoreText.text = score + "";
    }

    // Update is called once per frame
    void Update ()
    {
        // Only the innermost open layer closes on each press; closing the heart panels also
        // restores the scroll list through onCaneleHeartClick.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (heartDialogScript.isShowingAnyAddtPanel())
            {
                heartDialogScript.closeAllPanels();
                onCaneleHeartClick();
            }else if (selectLevelPanel.activeSelf)
            {
                selectLevelPanel.SetActive(false);
            }else
                onBackButtonClicked();
        }

        // The normalized position goes outside 0–1 while the list overscrolls. Overscroll at the
        // top is scaled by 1.5 and overscroll at the bottom is used as is.
        if (lastPos != scrollRect.normalizedPosition.y)
        {
            lastPos = scrollRect.normalizedPosition.y;
            float tempValue;
            if (scrollRect.normalizedPosition.y > 1)
            {
                float outOfPosition = scrollRect.normalizedPosition.y - 1;
                outOfPosition *= 1.5f;
                tempValue = outOfPosition;
            }
            else if (scrollRect.normalizedPosition.y < 0)
            {
                float outOfPosition = scrollRect.normalizedPosition.y * -1;
                tempValue = outOfPosition;
            }
        }
       
    }

    private float getParticleSpeed(float scrollSpees)
    {
        // Maps scroll speed linearly: 0 gives 1 and 1000 gives 1000 / 1000 · 59 + 1 = 60.
        return (scrollSpees / 1000 * 59 + 1);
    }

	public void onScoreClicked(){
		menuPageScript.showDialog ("امتیاز شما: " + DBUtils.getTrustedScore (), "با هر بار بازی کردن امتیاز کسب میکنی\nسعی کن ستاره و تاج و کاپ و الماس بیشتری بگیری که امتیازت بیشتر بشه.\nقفل بعضی از آهنگ ها هم با امتیاز باز میشه.", string.Empty, Resources.Load<Sprite>("images/note_in_dialog"), null);
	}

	public void onBackButtonClicked(){
		
		// Loads the menu in Single mode, which unloads this scene.
		SceneManager.LoadScene ("menu", LoadSceneMode.Single);
	}

    public void onIncreaseHeartClick()
    {
        // Hides the list while the heart dialog is shown; onCaneleHeartClick restores it.
        scrollRect.gameObject.SetActive(false);
        loadingPanel.gameObject.SetActive(false);
        StartCoroutine(speedupParticleForOpenHeart());
    }

    public void onCaneleHeartClick()
    {
        scrollRect.gameObject.SetActive(true);
        loadingPanel.gameObject.SetActive(false);
        StartCoroutine(speedupParticleForOpenHeart());
    }

    IEnumerator speedupParticleForOpenHeart()
    {
       yield return null;
    }

    public IEnumerator speedupParticleForOpenScene()
    {
        scrollRect.gameObject.SetActive(false);
        loadingPanel.gameObject.SetActive(true);
        heartDialogScript.gameObject.SetActive(true);
        yield return null;
    }
}
