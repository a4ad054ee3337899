/*
 * Computes and caches world-space layout sizes from the main camera: the visible screen size, the
 * width of each bottom button for the current difficulty, and the Y position of the vertical line
 * above the buttons. Cached values use zero as the not-yet-computed marker, so each is computed on
 * first use and then reused.
 */
using UnityEngine;

public static class SizeUtils {
    private static Vector2 screenSizeInSpace;
    private static Vector2 bottomBottonSizeIn4;
    private static Vector2 bottomBottonSizeIn5;
    private static Vector2 bottomBottonSizeIn6;
    private static float verticalLineY;

    public static Vector2 getScreenSizeInSpace() {
        if (screenSizeInSpace.x != 0) {
            return screenSizeInSpace;
        }
        // Takes the top-right screen corner in world units and doubles it to get the full visible
        // width and height. This equals the screen size only when the camera is centered on the
        // world origin.
        screenSizeInSpace = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        screenSizeInSpace = new Vector2(screenSizeInSpace.x*2, screenSizeInSpace.y*2);
        return screenSizeInSpace;
    }

    /// <summary>
    /// Column count depends on difficulty: 4 for difficulty 1, 6 for difficulty 2 and 5 for any
    /// other value, and each is cached separately. Width is the screen width minus the dividers
    /// between columns, split evenly: a width of 6 with 4 columns gives (6 - 3*0.03)/4 = 1.4775.
    /// </summary>
    public static Vector2 getBottomBottonSize() {
        if (CameraScript.dificaulty == 1) {
            if (bottomBottonSizeIn4.x != 0) {
                return bottomBottonSizeIn4;
            }
            int number = 4;
            bottomBottonSizeIn4 = new Vector2(
                (getScreenSizeInSpace().x - ((number - 1)*getDividerWith()))/number,
                4f);

            return bottomBottonSizeIn4;
        }
        if (CameraScript.dificaulty == 2) {
            if (bottomBottonSizeIn6.x != 0) {
                return bottomBottonSizeIn6;
            }
            const int number = 6;
            bottomBottonSizeIn6 = new Vector2(
                (getScreenSizeInSpace().x - ((number - 1)*getDividerWith()))/number,
                4f);

            return bottomBottonSizeIn6;
        }
        if (bottomBottonSizeIn5.x != 0) {
            return bottomBottonSizeIn5;
        }
        const int num = 5;
        bottomBottonSizeIn5 = new Vector2(
            (getScreenSizeInSpace().x - ((num - 1)*getDividerWith()))/num,
            4f);
        return bottomBottonSizeIn5;
    }

    public static float getDividerWith() {
        return 0.03f;
    }

    public static float getCircleWidthInSpace() {
        return 0.8f*getCircleScale();
    }

    public static float getCircleScale() {
        return 1f;
    }

    public static float getVerticalLineY() {
        if (verticalLineY != 0) {
            return verticalLineY;
        }
        // Starts at the bottom edge of the screen, rises by the button height and drops by one
        // cell: for a screen height of 10 that is -5 + 4 - 1 = -2. Every button size has height 4,
        // so the cached value doesn't depend on difficulty.
        verticalLineY =
            -(getScreenSizeInSpace().y/2) +
            getBottomBottonSize().y -
            getButtonTopCellHeight();
        return verticalLineY;
    }

    public static float getButtonTopCellHeight() {
        return 1f;
    }

    public static Vector3 getCircleCenterOffset() {
        return new Vector3(0, 0.864f, 0);
    }
}
