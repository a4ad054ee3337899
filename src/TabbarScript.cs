/*
 * Switches the tab bar's look between home, list and store. Each click handler calls synchUi with
 * its tab position. synchUi gives the chosen tab the selected sprite, black text and no outline,
 * and gives the other two the unselected sprite, white text and an enabled outline. Only these
 * visuals change in this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabbarScript : MonoBehaviour
{
    private const int HOME = 0;
    private const int LIST = 1;
    private const int STORE = 2;

    public Image homeBg;
    public Image listBg;
    public Image storeBg;

    public Sprite selectedImage;
    public Sprite unselectedImage;

    public Text homeTxt;
    public Text listTxt;
    public Text storeTxt;

    public Outline homeOutline;
    public Outline listOutline;
    public Outline storeOutline;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onHomeTabClicked()
    {
        synchUi(HOME);
    }

    public void onListTabClicked()
    {
        synchUi(LIST);
    }

    public void onStoreTabClicked()
    {
        synchUi(STORE);
    }

    /// <summary>
    /// Has the same effect as tapping the store tab.
    /// </summary>
    public void goToStoreTab()
    {
        onStoreTabClicked();
    }

    /// <summary>
    /// A position other than the three constants changes nothing.
    /// </summary>
    private void synchUi(int position)
    {
        switch (position)
        {
            case HOME:
                homeBg.sprite = selectedImage;
                listBg.sprite = unselectedImage;
                storeBg.sprite = unselectedImage;

                homeTxt.color = Color.black;
                listTxt.color = Color.white;
                storeTxt.color = Color.white;

                homeOutline.enabled = false;
                listOutline.enabled = true;
                storeOutline.enabled = true;
                break;
            case LIST:
                homeBg.sprite = unselectedImage;
                listBg.sprite = selectedImage;
                storeBg.sprite = unselectedImage;

                homeTxt.color = Color.white;
                listTxt.color = Color.black;
                storeTxt.color = Color.white;

                homeOutline.enabled = true;
                listOutline.enabled = false;
                storeOutline.enabled = true;
                break;
            case STORE:
                homeBg.sprite = unselectedImage;
                listBg.sprite = unselectedImage;
                storeBg.sprite = selectedImage;

                homeTxt.color = Color.white;
                listTxt.color = Color.white;
                storeTxt.color = Color.black;

                homeOutline.enabled = true;
                listOutline.enabled = true;
                storeOutline.enabled = false;
                break;
        }
    }
}
