/*
 * Shows a native banner ad as a dialog: showAd reports the ad as shown, fills in its title,
 * description, call-to-action, icon and landscape banner, activates the dialog and picks one of
 * two backgrounds. The ad is kept until the dialog closes, so the OK button can report a click
 * before both buttons clear it and hide the dialog.
 */
using TapsellSDK;
using UnityEngine;
using UnityEngine.UI;

public class NativeAdDialogScript : MonoBehaviour
{
    public RawImage banner;
    public Text des;
    public RawImage icon;
    private TapsellNativeBannerAd nativeAd;
    public Text okButtonText;
    public Text title;
    public GameObject transparentBg;
    public GameObject imageBg;

    public void showAd(TapsellNativeBannerAd mnativeAd, bool isTransparent)
    {
        if (mnativeAd == null) return;
        mnativeAd.onShown();
        nativeAd = mnativeAd;
        title.text = mnativeAd.getTitle();
        des.text = mnativeAd.getDescription();
        okButtonText.text = mnativeAd.getCallToAction();
        icon.texture = mnativeAd.getIcon();
        banner.texture = mnativeAd.getLandscapeBannerImage();
        gameObject.SetActive(true);

        if (isTransparent)
        {
            transparentBg.SetActive(true);
            imageBg.SetActive(false);
        }
        else
        {
            transparentBg.SetActive(false);
            imageBg.SetActive(true);
        }
    }

    public void onCancelButtonTaped()
    {
        nativeAd = null;
        gameObject.SetActive(false);
    }

    public void onOkButtonTapped()
    {
        if (nativeAd != null)
            nativeAd.onClicked();
        onCancelButtonTaped();
    }
}
