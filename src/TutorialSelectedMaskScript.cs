/*
 * Once at Start, sizes and places a mask over the bottom button, using the button's size as a
 * fraction of the screen.
 */
using UnityEngine;

public class TutorialSelectedMaskScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        setSizeAndPos();
    }

    private void setSizeAndPos()
    {
        Vector2 newScale = new Vector2(SizeUtils.getBottomBottonSize().x / SizeUtils.getScreenSizeInSpace().x
                        , SizeUtils.getBottomBottonSize().y / SizeUtils.getScreenSizeInSpace().y);

        transform.localScale = newScale;
        // For a centred object, this puts the right and bottom edges at 0.5 and -0.5; for example,
        // a scale of (0.2, 0.05) gives the position (0.4, -0.475).
        transform.localPosition = new Vector2(0.5f - newScale.x / 2
                                        , -0.5f + newScale.y / 2);
    }
}
