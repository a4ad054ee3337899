/*
 * Shows a tutorial overlay with one of two hint texts and hides it again. Showing and hiding
 * toggle the canvas object, not this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBackgroundScript : MonoBehaviour
{
    public Text hintText;
    public RectTransform canvasRectTransform;

    // Use this for initialization
    void Start()
    {
        // The scale equals the canvas size in its own units, so an object of size one would cover
        // the whole canvas.
        transform.localScale = new Vector2(canvasRectTransform.rect.width, canvasRectTransform.rect.height);
    }

    public void showFirstHint()
    {
        hintText.text = "به ريتم آهنگ دقت کنيد و وقتي دايره وارد مستطیل شد، روی مستطیل روشن شده بزنید.";
        canvasRectTransform.gameObject.SetActive(true);
    }

    public void showSecondHint()
    {
        hintText.text = "دست خود را روي مستطیل نگه دارید تا خط تمام شود.";
        canvasRectTransform.gameObject.SetActive(true);
    }

    public void hide()
    {
        canvasRectTransform.gameObject.SetActive(false);
    }
}
