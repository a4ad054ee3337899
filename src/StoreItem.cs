/*
 * Drives one store card: its title, count badge, price button, discount label, selection look and
 * loading spinner. setData stores the id, discount and base price, builds the price label from
 * getPrice, and resets the card to unselected. showLoading hides the normal content, and
 * showPrimary rebuilds it from the flags left by setData, setActive and setDisActive. Buy and info
 * clicks send the stored id to the owning StorePanelInterface.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour
{
    public Image bg;
    public Image activeIcon;
    public GameObject btn;
    public Text btnTitle;
    public Text btnSubtitle;

    public RawImage generalItemIcon;
    public GameObject offLabel;
    public Text offLabelText;

    public GameObject loading;

    public GameObject countBg;
    public Text countText;
    public Text title;

    public RawImage vitualItemIcon;
    public StorePanelInterface storePanel;

    public Sprite selectedBg;
    public Sprite unSelectedBg;

    public GameObject info;

    /// <summary>
    /// These flags record what the card showed, so showPrimary can restore it after showLoading.
    /// </summary>
    private bool hasCount = false;

    private bool isActive = false;

    private int id;
    private bool isVitualIcon = false;

    private int offPercent = 0;
    private int beforOffPrice = 0;
    private bool showOff = false;

    /// <summary>
    /// Shortcut for cards that use the general icon and are not already bought.
    /// </summary>
    public void setData(int id, string titleStr, string count, bool isCoin, int offPercent, int beforeOffPrice)
    {
        setData(id, titleStr, count, isCoin, false, false, offPercent, beforeOffPrice);
    }

    public void setPriceString(string str)
    {
        btnTitle.text = str;
    }

    public void setData(int id, string titleStr, string count, bool isCoin, bool misVitualIcon, bool isBuyed, int offPercent, int beforOffPrice)
    {
        this.id = id;
        this.offPercent = offPercent;
        this.beforOffPrice = beforOffPrice;
        isVitualIcon = misVitualIcon;
        title.text = titleStr;

        // count must not be null, since its Length is read; an empty string hides the badge and
        // the info button.
        if (count.Length != 0)
        {
            countText.text = count;
            countBg.gameObject.SetActive(true);
            info.SetActive(true);
            hasCount = true;
        } else
        {
            countBg.gameObject.SetActive(false);
            info.SetActive(false);
            hasCount = false;
        }

        // The label is chosen in this order: a virtual-icon card that is bought or free gets the
        // activate label, and any other free card gets the free label. Otherwise it shows the
        // price with the coin suffix when isCoin is true, or the other currency suffix when it is
        // false.
        int price = getPrice();
        if (misVitualIcon && (isBuyed || price == 0))
        {
            btnTitle.text = "فعال کن!";
        }
        else if (!misVitualIcon && price == 0)
        {
            btnTitle.text = "رایگان";
        } else if (isCoin)
        {
            btnTitle.text = price + " سکه";
        } else
        {
            btnTitle.text = price + " تومان";
        }

        // The discount label and the base price appear only for unbought cards with a nonzero
        // discount.
        if (!isBuyed && 
            offPercent != 0)
        {
            showOff = true;
            offLabel.SetActive(true);
            btnSubtitle.gameObject.SetActive(true);

            offLabelText.text = offPercent + "%";
            if (isCoin)
            {
                btnSubtitle.text = beforOffPrice + " سکه";
            }
            else
            {
                btnSubtitle.text = beforOffPrice + " تومان";
            }

        } else
        {
            showOff = false;
            offLabel.SetActive(false);
            btnSubtitle.gameObject.SetActive(false);
        }
        // Leaves every newly filled card in the unselected state.
        setDisActive();
    }

    public void setDisActive()
    {
        isActive = false;
        btn.SetActive(true);
        title.gameObject.SetActive(true);

        activeIcon.gameObject.SetActive(false);
        offLabel.SetActive(showOff);
        btnSubtitle.gameObject.SetActive(showOff);
        bg.sprite = unSelectedBg;
    }

    /// <summary>
    /// The selected state hides the buy button, title and discount label, and shows the active
    /// icon.
    /// </summary>
    public void setActive()
    {
        isActive = true;
        btn.SetActive(false);
        title.gameObject.SetActive(false);

        activeIcon.gameObject.SetActive(true);
        offLabel.SetActive(false);
        btnSubtitle.gameObject.SetActive(false);

        bg.sprite = selectedBg;
    }

    /// <summary>
    /// Hides the content without touching the stored flags, so showPrimary can bring the same state
    /// back.
    /// </summary>
    public void showLoading()
    {
        loading.SetActive(true);
        generalItemIcon.gameObject.SetActive(false);
        vitualItemIcon.gameObject.SetActive(false);
        title.gameObject.SetActive(false);
        countBg.gameObject.SetActive(false);
        activeIcon.gameObject.SetActive(false);
        btn.SetActive(false);
        offLabel.SetActive(false);
        btnSubtitle.gameObject.SetActive(false);
    }

    public void showPrimary()
    {
        loading.SetActive(false);
        generalItemIcon.gameObject.SetActive(!isVitualIcon);
        vitualItemIcon.gameObject.SetActive(isVitualIcon);
        title.gameObject.SetActive(!isActive);
        countBg.gameObject.SetActive(hasCount);
        info.gameObject.SetActive(hasCount);
        activeIcon.gameObject.SetActive(isActive);
        btn.SetActive(!isActive);
        offLabel.SetActive(showOff);
        btnSubtitle.gameObject.SetActive(showOff);
    }

    public void onBuyClicked()
    {
        storePanel.itemSelected(id);
    }

    public void onInfoClicked()
    {
        storePanel.infoSelected(id);
    }

    /// <summary>
    /// Uses integer maths, so fractions are dropped: 200 at 25 off gives 150, and 99 at 10 off
    /// gives 8910 / 100 = 89.
    /// </summary>
    public int getPrice()
    {
        return beforOffPrice * (100 - offPercent) / 100;
    }

    /// <summary>
    /// Used by the coin panel to choose the discounted product id.
    /// </summary>
    public bool hasOff()
    {
        return offPercent != 0;
    }
}
