/*
 * Drives one of the row of bottom tap buttons, with positionNumberFromRight picking its slot: 1 is
 * the rightmost. On start it removes itself if the difficulty does not use its slot, then sizes
 * and places itself from screen measurements and fits its highlight and error images to it. Each
 * frame it checks which touches land on its own collider and which circles overlap its box.
 * Circles touched on a touch's Began phase start being hit and stay in hittedCircle until no touch
 * on this button covers them. A tap that meets no circle costs a point and plays a noise. In
 * tutorial mode, static flags shared by every button pause the game and show a hint the first time
 * each kind of circle reaches the bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BottomButttonScript : MonoBehaviour
{
    /// <summary>
    /// Assigned the BoxCollider2D in Start; its bounds are the area scanned for overlapping
    /// circles.
    /// </summary>
    private Collider2D collider;
    private SpriteRenderer spriteRenderer;
    public int positionNumberFromRight;
    public AudioSource noiseAudioSourcce;
    public CameraScript cameraScript;
    public GameObject selectedImage;
    public GameObject errorImage;
    /// <summary>
    /// Whether the highlight is currently shown; used so selectedImage is toggled only when the
    /// press state changes.
    /// </summary>
    private bool isPressing;

    //hitting only change for this circle, if user removed hit this circle, end hitting
    private readonly List<CircleScript> hittedCircle = new List<CircleScript>();

    /// <summary>
    /// Static, so the tutorial progress and the hint state are shared by all buttons and persist
    /// across instances. isWatingForHintLimitTime blocks dismissing a hint until finishWatingHint
    /// runs one second after it appears.
    /// </summary>
    private static bool isFirstTutorialPassed = false;
    private static bool isSecondTutorialPassed = false;
    private static bool isShowingHint = false;
    private static bool isWatingForHintLimitTime = false;

    void Start ()
    {
        // Difficulty 1 uses slots 1 to 4 and difficulty 3 uses slots 1 to 5, so the extra buttons
        // remove themselves before any setup.
        if (CameraScript.dificaulty == 1)
        {
            if (positionNumberFromRight == 5 || positionNumberFromRight == 6)
            {
                Destroy (this.gameObject);
                return;
            }
        }
        if (CameraScript.dificaulty == 3)
        {
            if (positionNumberFromRight == 6)
            {
                Destroy (this.gameObject);
                return;
            }
        }
        collider = gameObject.GetComponent<BoxCollider2D> ();
        spriteRenderer = GetComponent<SpriteRenderer> ();
        noiseAudioSourcce = GetComponent<AudioSource> ();
        noiseAudioSourcce.Stop ();
        transform.localScale = SizeUtils.getBottomBottonSize ();
        // x = screenWidth/2 − (2n−1)·w/2 − (n−1)·divider. For n = 1 this is W/2 − w/2, so the
        // right edge touches the screen edge; for n = 2 it is W/2 − 3w/2 − divider. The y value
        // puts the bottom edge on the bottom of the screen.
        transform.position = new Vector2 ((SizeUtils.getScreenSizeInSpace ().x / 2 - (2 * positionNumberFromRight - 1) * transform.localScale.x / 2 - (positionNumberFromRight - 1) * SizeUtils.getDividerWith ()), transform.localScale.y / 2 - SizeUtils.getScreenSizeInSpace ().y / 2);

        float imageWidth = 0;
        // Difficulty 2 gives 106.666664 / 2 ≈ 53.33 and difficulty 3 gives 128 / 2 = 64. At any
        // other difficulty the width stays 0 and both images keep their authored size and
        // position.
        if (CameraScript.dificaulty == 2)
        {
            imageWidth = 106.666664f / 2;
        }
        else if (CameraScript.dificaulty == 3)
        {
            imageWidth = 128 / 2;
        }
        if (imageWidth != 0)
        {
            RectTransform imageTransform = selectedImage.GetComponent<RectTransform> ();
            imageTransform.sizeDelta = new Vector2 (imageWidth, imageTransform.sizeDelta.y);
            // Only x is changed, centering each image over this button while keeping its own
            // height and y.
            imageTransform.transform.position = new Vector2 (transform.position.x, imageTransform.transform.position.y);

            RectTransform errorImageTransform = errorImage.GetComponent<RectTransform> ();
            errorImageTransform.sizeDelta = new Vector2 (imageWidth, errorImageTransform.sizeDelta.y);
            errorImageTransform.transform.position = new Vector2 (transform.position.x, errorImageTransform.transform.position.y);
        }
    }

    void Update ()
    {
        // Destroy in Start takes effect only at the end of the frame, so these guards keep a
        // removed button from running Update with no collider set.
        if (CameraScript.dificaulty == 1)
        {
            if (positionNumberFromRight == 5 || positionNumberFromRight == 6)
            {
                return;
            }
        }
        if (CameraScript.dificaulty == 3)
        {
            if (positionNumberFromRight == 6)
            {
                return;
            }
        }
        // When paused outside the tutorial, the highlight is hidden and input is ignored. The
        // tutorial's own pause does not stop this method, so a tap can still dismiss the hint.
        if (!CameraScript.getIsTutorial () && cameraScript.isPaused)
        {
            selectedImage.SetActive (false);
            isPressing = false;
            return;
        }

       
        if(!isShowingHint && CameraScript.getIsTutorial ())
        {
           
            if(!isFirstTutorialPassed || !isSecondTutorialPassed)
            {
            
                // A circle with lineDuration 0 triggers the first hint and any other circle the
                // second, each only until its stage is passed, once the circle is at or below y =
                // −2.77.
                Collider2D[] cols = Physics2D.OverlapAreaAll (collider.bounds.min, collider.bounds.max);
                foreach(Collider2D col in cols)
                {
                    if(col.tag == "Circle")
                    {
                        CircleScript circleScript = col.gameObject.GetComponent<CircleScript>();
                        if(circleScript.lineDuration == 0 && !isFirstTutorialPassed)
                        {
                            if (col.gameObject.transform.position.y <= -2.77f)
                            {
                                cameraScript.tutorialPanel.showFirstHint ();
                                cameraScript.pause();
                                isWatingForHintLimitTime = true;
                                isShowingHint = true;
                                // A tap can dismiss the hint only after this one-second delay
                                // clears isWatingForHintLimitTime.
                                Invoke("finishWatingHint",1.0f);
                            }
                        }
                        else if (circleScript.lineDuration != 0 && !isSecondTutorialPassed)
                        {
                            if (col.gameObject.transform.position.y <= -2.77f)
                            {
                                cameraScript.tutorialPanel.showSecondHint ();
                                cameraScript.pause();
                                isWatingForHintLimitTime = true;
                                isShowingHint = true;
                                Invoke("finishWatingHint",1.0f);
                            }
                        }
                    }
                }

            }
        }

        // notPressingErrorYet marks a touch that overlaps no circle. It is reset to true after
        // each touch, so the miss check is done per touch.
        bool isCurrentlyPressing = false;
        bool notPressingErrorYet = true;
        //List to remove from hittedCircle
        List<CircleScript> currentlyTouchingCircle = new List<CircleScript>();

        foreach (Touch touch in Input.touches)
        {
            if (isInside (touch.position))
            {
                // Every touch that lands on this button scans the same box for circles, so two
                // fingers on one button see the same set.
                Collider2D[] cols = Physics2D.OverlapAreaAll (collider.bounds.min, collider.bounds.max);
                foreach (Collider2D col in cols)
                {
                    if (col.tag == "Circle")
                    {
                        CircleScript circleScript = col.gameObject.GetComponent<CircleScript> ();
                        if (touch.phase == TouchPhase.Began)
                        {
                            // The first tap on a circle after the delay resumes the game, hides
                            // the panel and marks the stage for that circle's kind as passed.
                            if(CameraScript.getIsTutorial () && isShowingHint && !isWatingForHintLimitTime)
                            {
                                cameraScript.onResumeClick();
                                cameraScript.tutorialPanel.hide();
                                isShowingHint = false;
                                if(circleScript.lineDuration == 0)
                                    isFirstTutorialPassed = true;
                                else 
                                    isSecondTutorialPassed = true;
                                

                            }

                            if(CameraScript.getIsTutorial ())
                            {
                                // A tap on a circle whose tutorial stage is not yet passed returns
                                // from Update at once, skipping the rest of this frame's
                                // processing.
                                if((circleScript.lineDuration == 0 && !isFirstTutorialPassed) || (circleScript.lineDuration != 0 && !isSecondTutorialPassed))
                                    return;
                            }


                            // A circle higher than the vertical line Y plus 0.385 of the top cell
                            // height (0.77 / 2) is started with startHitting(2); otherwise with
                            // startHitting(1).
                            if (col.gameObject.transform.position.y > (SizeUtils.getVerticalLineY () + SizeUtils.getButtonTopCellHeight () * 0.77f / 2))
                                circleScript.startHitting (2);
                            else
                                circleScript.startHitting (1);
                            if (!hittedCircle.Contains (circleScript))
                                hittedCircle.Add (circleScript);

                        }
                        // Circles are recorded for every touch phase, not just Began, so a held
                        // finger keeps its circles hit across frames.
                        if (!currentlyTouchingCircle.Contains (circleScript))
                            currentlyTouchingCircle.Add (circleScript);
                        notPressingErrorYet = false;
                    }
                }
                // A miss is only counted on a new touch. The −1 score is spawned at the touch's
                // world point unless the starter circle is active, and the noise restarts from the
                // beginning even if it is already playing.
                if (touch.phase == TouchPhase.Began && notPressingErrorYet)
                {
                    if (!cameraScript.StarterCircleGO.activeInHierarchy)
                    {
                        cameraScript.createAndReleaseNegetiveScore (-1, Camera.main.ScreenToWorldPoint (touch.position));
                    }
                    if (noiseAudioSourcce.isPlaying)
                    {
                        noiseAudioSourcce.Stop ();
                    }
                    noiseAudioSourcce.Play ();
                }
                notPressingErrorYet = true;
                if (!isPressing)
                {
                    selectedImage.SetActive (true);
                    isPressing = true;
                }
                isCurrentlyPressing = true;
            }
        }
        //Remove all remained in hittedCircle
        if (Input.touches.Length == 0)
        {
            // With no touches at all, every circle still being hit is released and the list is
            // emptied.
            foreach (CircleScript circleScript in hittedCircle)
            {
                circleScript.endHitting ();
            }
            hittedCircle.Clear ();
        }
        else
        {
            // Iterating over a copy allows removal from hittedCircle inside the loop. Circles that
            // no touch on this button covers this frame are ended and dropped, matched by instance
            // id.
            foreach (CircleScript hittedCircleScript in new List<CircleScript> (hittedCircle))
            {
                bool currentlyExist = false;
                foreach (CircleScript currentlycircleScript in currentlyTouchingCircle)
                {
                    if (hittedCircleScript.GetInstanceID () == currentlycircleScript.GetInstanceID ())
                    {
                        currentlyExist = true;
                        break;
                    }
                }
                if (!currentlyExist)
                {
                    hittedCircleScript.endHitting ();
                    hittedCircle.Remove (hittedCircleScript);
                }
            }
        }
        // The highlight is turned off only on the frame when no touch lands on this button
        // anymore.
        if (!isCurrentlyPressing && isPressing)
        {
            selectedImage.SetActive (false);
            isPressing = false;
        }

    }
    private bool isInside (Vector2 position)
    {
        // The touch is converted to world space and matched against colliders tagged "Button" plus
        // the slot number, for example "Button3" for slot 3.
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint (position);
        Vector2 mPos = new Vector2 (worldPosition.x, worldPosition.y);
        Collider2D[] cols = Physics2D.OverlapPointAll (mPos);
        foreach (Collider2D col in cols)
        {
            if (col != null && col.tag == "Button" + positionNumberFromRight)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Called by Invoke one second after a hint appears; it lets the next tap dismiss the hint.
    /// </summary>
    private void finishWatingHint()
    {
        isWatingForHintLimitTime = false;
    }
}
