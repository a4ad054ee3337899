/*
 * Drives the menu page. On start it plays the intro music, stores 1 under the tutorial preference,
 * and shows at most one ad: a held after-level native banner takes precedence over a plain banner,
 * and both are skipped once ads were removed. It then opens either the home tab or the list tab.
 * Tab switches toggle the two root objects and close heart panels, while dialogs and native ads
 * are handed to the attached dialog scripts.
 */
using System;
using TapsellSDK;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuPageScript : MonoBehaviour
{
    public HeartDialogScript heartDialogScript;

    public GameObject home;

    public GameObject list;

    public NativeAdDialogScript nativeAdDialogScript;

    /// <summary>
    /// Read and cleared once in Start, so setting it true before this scene loads opens the list
    /// tab a single time.
    /// </summary>
    public static bool openInList = false;

    public CustomDialogScript customDialogScript;
    public TabbarScript tabbarScript;
    private void Start()
    {
        if (IntroAudioScript.Instance != null) StartCoroutine(IntroAudioScript.Instance.PlayMusic());
        CryptoPrefs.SetInt(FirstSceneScript.PREF_TUTORIAL, 1);

        if (AdLoader.Instance != null)
        {
            // The plain banner is tried only when no after-level native banner is held.
            if (AdLoader.Instance.getNativeBannerAdAfterLevel() != null)
                showNativeBannerAd();
            else if (AdLoader.Instance.getBannerAd() != null)
                showBannerAd();
        }

        if (openInList)
        {
            openInList = false;
            // Both this page and the tab bar are switched so the visible panel and the highlighted
            // tab agree.
            onListTabClicked();
            tabbarScript.onListTabClicked();
        }
        else
        {
            onHomeTabClicked();
            tabbarScript.onHomeTabClicked();
        }
    }

    public void onHomeTabClicked()
    {
        if (IntroAudioScript.Instance != null) StartCoroutine(IntroAudioScript.Instance.PlayMusic());

        home.SetActive(true);
        list.SetActive(false);

        // Any open heart-dialog panel is closed so it does not stay over the newly shown tab.
        heartDialogScript.closeAllPanels();
    }

    public void onListTabClicked()
    {
        if (IntroAudioScript.Instance != null) StartCoroutine(IntroAudioScript.Instance.PlayMusic());

        home.SetActive(false);
        list.SetActive(true);

        heartDialogScript.closeAllPanels();
    }
    
    public void onStoreTabClicked() => heartDialogScript.onCoinsCountClick();

    public void showNativeBannerAdDialog(TapsellNativeBannerAd mnativeAd,
        bool isTransparent)
    {
        if (mnativeAd == null) return;

        nativeAdDialogScript.showAd(mnativeAd, isTransparent);
    }

    private void showNativeBannerAd()
    {
        if (AdLoader.Instance == null) return;
        // Each show helper checks the removed-ads flag itself, so callers need not.
        if (DBUtils.didRemoveAds()) return;
        if (AdLoader.Instance.getNativeBannerAdAfterLevel() != null)
            showNativeBannerAdDialog(AdLoader.Instance.getNativeBannerAdAfterLevel(), false);
    }

    private void showBannerAd()
    {
        if (AdLoader.Instance == null) return;
        if (DBUtils.didRemoveAds()) return;
        if (AdLoader.Instance.getBannerAd() != null)
        {
            var showOptions = new TapsellShowOptions();
            showOptions.backDisabled = false;
            showOptions.immersiveMode = false;
            showOptions.rotationMode = TapsellShowOptions.ROTATION_UNLOCKED;
            showOptions.showDialog = false;
            Tapsell.showAd(AdLoader.Instance.getBannerAd(), showOptions);
        }
    }

    public void showDialog(string mtitle, string mtext, string btnString, Sprite micon, Action monclick)
    {
        customDialogScript.show(mtitle, mtext, btnString, micon, monclick);
    }
}
