/*
 * A general dialog with a title, a text, an icon and an optional button. show opens the dialog's
 * object; the button runs the given action and both it and the close button close the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomDialogScript : MonoBehaviour
{
    public Text title;
    public Text text;
    public Image icon;
    public GameObject btn;
    public Text btnText;

    private Action onclick;

    public void show(string mtitle, string mtext, string btnString, Sprite micon, Action monclick)
    {
        title.text = mtitle;
        text.text = mtext;
        icon.sprite = micon;
        onclick = monclick;

        if (string.IsNullOrEmpty(btnString))
        {
            btn.SetActive(false);
        }
        else
        {
            btnText.text = btnString;
            btn.SetActive(true);
        }
        gameObject.SetActive(true);
    }

    public void onBtnClicked()
    {
        // The dialog closes first, so an action that opens it again is not hidden afterwards.
        var action = onclick;
        onCloseClicked();
        if (action != null)
        {
            action();
        }
    }

    public void onCloseClicked()
    {
        onclick = null;
        gameObject.SetActive(false);
    }
}
