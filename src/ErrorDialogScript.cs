/*
 * Opens the failure dialog with its resume choices. The heart resume is hidden when its cost is
 * over 160. The video resume is offered only at a cost of exactly 40, by a chance set in the
 * config. The button panel appears only after the given delay.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class ErrorDialogScript : MonoBehaviour
{
    public GameObject bottunPanel;
    public UnityEngine.UI.Text errorHeartCountText;
    public GameObject errorInfiniteImage;

    public GameObject resumeButtonpanel;
    public GameObject videoResumeButtonpanel;

    public void show(float delayShowingButtonSeconf, int numOfFailResumeHeart)
    {
        if (numOfFailResumeHeart > 160)
        {
            resumeButtonpanel.SetActive(false);
            videoResumeButtonpanel.SetActive(false);
        }
        else
        {
            resumeButtonpanel.SetActive(true);
            errorHeartCountText.text = "-" + numOfFailResumeHeart;

            // Next(0, 101) gives 0 to 100, so a setting of 30 shows the video option on 30 of 101
            // draws, and 0 never shows it.
            if (numOfFailResumeHeart == 40 &&
                new Random().Next(0, 101) < ConfigData.getLastConfig().percentOfShowAddInError)
                videoResumeButtonpanel.SetActive(true);
            else
                videoResumeButtonpanel.SetActive(false);
        }

        bottunPanel.SetActive(false);
        gameObject.SetActive(true);
        Invoke("showBottuns", delayShowingButtonSeconf);
    }

    private void showBottuns()
    {
        bottunPanel.SetActive(true);
    }
}
