/*
 * Sizes and places one lane divider when the scene starts. Dividers that the current difficulty
 * doesn't use destroy themselves. The others are stretched to screen height minus the
 * bottom-button height and are set a given number of button widths in from the right edge.
 */
using UnityEngine;

public class DividerScript : MonoBehaviour
{
    public int positionNumberFromRight;
    private SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    private void Start()
    {
        // Difficulty 1 keeps only dividers 1 to 3, and difficulty 3 drops divider 5. Destroy takes
        // effect later, so the return is what stops the sizing below from running on a removed
        // divider.
        if (CameraScript.dificaulty == 1)
            if (positionNumberFromRight == 4 || positionNumberFromRight == 5)
            {
                Destroy(gameObject);
                return;
            }

        if (CameraScript.dificaulty == 3)
            if (positionNumberFromRight == 5)
            {
                Destroy(gameObject);
                return;
            }


        spriteRenderer = GetComponent<SpriteRenderer>();
        transform.localScale =
            new Vector2(SizeUtils.getDividerWith(), SizeUtils.getScreenSizeInSpace().y - SizeUtils.getBottomBottonSize().y);


        // Each divider is n button widths and n-1/2 divider widths left of the right edge. With
        // n=1 it sits at W/2 - B - D/2, one button in. With n=2 it sits at W/2 - 2B - 1.5D, past a
        // second button and the first divider.
        transform.position = new Vector2(SizeUtils.getScreenSizeInSpace().x / 2 - positionNumberFromRight * SizeUtils.getBottomBottonSize().x - (2 * positionNumberFromRight - 1) * SizeUtils.getDividerWith() / 2,
            SizeUtils.getBottomBottonSize().y / 2);
    }
}
