/*
 * Drives a reward animation canvas for one play of a track. Update polls the music playback
 * position to award up to two stars on difficulty 1. levelFinished is called with the step just
 * completed; it awards the third star and crowns on difficulty 1, cups on difficulty 2 and
 * diamonds on difficulty 3, reusing the same three crown images with swapped sprites. Each award
 * flips a private flag once and fires an animator trigger, and getLevelCount later turns the flags
 * into a single 0 to 12 tally.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardsCanvasScript : MonoBehaviour {
    /// <summary>
    /// Shared by all three difficulties. levelFinished swaps in cup or diamond sprites on
    /// difficulty 2 and 3, and the number of active images among center, left and right shows how
    /// many of that reward tier are earned.
    /// </summary>
    public Image centerCrown;
    public Sprite centerCup;
    public Sprite centerDiamond;
    public Image crownBg;
    public Sprite CupBg;
    public Sprite DiamondBg;
    /// <summary>
    /// Reward flags are private and only ever set to true inside this class, so each reward fires
    /// at most once for the lifetime of this component. getLevelCount reads them as a progress
    /// record.
    /// </summary>
    private bool is1CrownPassed = false;
    private bool is1CupPassed = false;
    private bool is1DiamondPassed = false;
    private bool is1StarPassed = false;
    private bool is2CrownPassed = false;
    private bool is2CupPassed = false;
    private bool is2DiamondPassed = false;
    private bool is2StarPassed = false;
    private bool is3CrownPassed = false;
    private bool is3CupPassed = false;
    private bool is3DiamondPassed = false;
    private bool is3StarPassed = false;
    private bool isNativeAddLoaded = false;
    public Image leftCrown;
    public Sprite leftCup;
    public Sprite leftDiamond;
    public Image level1Star1;
    public Image level2Star1;
    public Image level2Star2;
    public Image level3Star1;
    public Image level3Star2;
    public Image level3Star3;
    public Animator rewardsAnimator;
    public Image rightCrown;
    public Sprite rightCup;
    public Sprite rightDiamond;
    /// <summary>
    /// Trigger hashes are computed once so SetTrigger skips the string lookup on each call;
    /// start3CrownsAnim is reused for crowns, cups and diamonds alike.
    /// </summary>
    private readonly int start1StarsAnim = Animator.StringToHash("start1StarsAnim");
    private readonly int start2StarsAnim = Animator.StringToHash("start2StarsAnim");
    private readonly int start3CrownsAnim = Animator.StringToHash("start3CrownsAnim");
    private readonly int start3StarsAnim = Animator.StringToHash("start3StarsAnim");
    public CameraScript cameraScript;

    void Start() {
    }

    void Update() {
        // Skipped while no clip is assigned, since progress needs a playback time.
        if (cameraScript.audioSource != null && cameraScript.audioSource.clip != null) {
            // Fraction of the track played: playback time in seconds is converted to milliseconds
            // to match endTime. For example, 45 s into a track whose endTime is 150000 gives 0.3.
            float progress = (cameraScript.audioSource.time * 1000f) / CameraScript.getCurrentMusicItem().endTime;
            if (CameraScript.dificaulty == 1) {
                // The else-if awards at most one star per frame. If progress jumps past 0.6 at
                // once, the first star fires this frame and the second fires on a later frame.
                if ((!this.is1StarPassed) && (progress >= 0.3)) {
                    this.is1StarPassed = true;
                    this.changeColorEvent(ColorUtils.getCurrentGameColor());
                    rewardsAnimator.SetTrigger(start1StarsAnim);
                } else if ((!this.is2StarPassed) && (progress >= 0.6)) {
                    this.is2StarPassed = true;
                    this.changeColorEvent(ColorUtils.getCurrentGameColor());
                    rewardsAnimator.SetTrigger(start2StarsAnim);
                }
            }
        }
    }

    /// <summary>
    /// oldStep is the step just completed. On difficulty 1, step 1 gives the third star and steps 2
    /// to 4 give one, two and three crowns. On difficulty 2 and 3, steps 1 to 3 give one to three
    /// cups or diamonds. A step already rewarded, or any other step value, changes no flags.
    /// </summary>
    public void levelFinished(int oldStep) {
        if (CameraScript.dificaulty == 1) {
            if ((!this.is3StarPassed) && (oldStep == 1)) {
                this.is3StarPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                rewardsAnimator.SetTrigger(start3StarsAnim);
            } else if ((!this.is1CrownPassed) && (oldStep == 2)) {
                this.is1CrownPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(false);
                this.rightCrown.gameObject.SetActive(false);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            } else if ((!this.is2CrownPassed) && (oldStep == 3)) {
                this.is2CrownPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(true);
                this.rightCrown.gameObject.SetActive(false);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            } else if ((!this.is3CrownPassed) && (oldStep == 4)) {
                this.is3CrownPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(true);
                this.rightCrown.gameObject.SetActive(true);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            }
        } else if (CameraScript.dificaulty == 2) {
            // Sprites are swapped on every call for this difficulty, even when no new cup is
            // awarded, so the shared images are already cups whenever a trigger below fires.
            this.crownBg.sprite = this.CupBg;
            this.centerCrown.sprite = this.centerCup;
            this.leftCrown.sprite = this.leftCup;
            this.rightCrown.sprite = this.rightCup;
            if ((!this.is1CupPassed) && (oldStep == 1)) {
                this.is1CupPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(false);
                this.rightCrown.gameObject.SetActive(false);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            } else if ((!this.is2CupPassed) && (oldStep == 2)) {
                this.is2CupPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(true);
                this.rightCrown.gameObject.SetActive(false);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            } else if ((!this.is3CupPassed) && (oldStep == 3)) {
                this.is3CupPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(true);
                this.rightCrown.gameObject.SetActive(true);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            }
        } else if (CameraScript.dificaulty == 3) {
            // Same swap as for cups, using the diamond sprites and diamond background.
            this.crownBg.sprite = this.DiamondBg;
            this.centerCrown.sprite = this.centerDiamond;
            this.leftCrown.sprite = this.leftDiamond;
            this.rightCrown.sprite = this.rightDiamond;
            if ((!this.is1DiamondPassed) && (oldStep == 1)) {
                this.is1DiamondPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(false);
                this.rightCrown.gameObject.SetActive(false);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            } else if ((!this.is2DiamondPassed) && (oldStep == 2)) {
                this.is2DiamondPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(true);
                this.rightCrown.gameObject.SetActive(false);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            } else if ((!this.is3DiamondPassed) && (oldStep == 3)) {
                this.is3DiamondPassed = true;
                this.changeColorEvent(ColorUtils.getCurrentGameColor());
                this.centerCrown.gameObject.SetActive(true);
                this.leftCrown.gameObject.SetActive(true);
                this.rightCrown.gameObject.SetActive(true);
                rewardsAnimator.SetTrigger(start3CrownsAnim);
            }
        }
    }

    /// <summary>
    /// Returns the highest reward reached, checked from the top down, so lower flags that are also
    /// set don't matter: with is1StarPassed and is2CrownPassed set, the result is 5. The scale runs
    /// stars 1 to 3, crowns 4 to 6, cups 7 to 9 and diamonds 10 to 12, and gives 0 when nothing is
    /// earned.
    /// </summary>
    public int getLevelCount() {
        if (this.is3DiamondPassed) {
            return 12;
        }
        if (this.is2DiamondPassed) {
            return 11;
        }
        if (this.is1DiamondPassed) {
            return 10;
        }
        if (this.is3CupPassed) {
            return 9;
        }
        if (this.is2CupPassed) {
            return 8;
        }
        if (this.is1CupPassed) {
            return 7;
        }
        if (this.is3CrownPassed) {
            return 6;
        }
        if (this.is2CrownPassed) {
            return 5;
        }
        if (this.is1CrownPassed) {
            return 4;
        }
        if (this.is3StarPassed) {
            return 3;
        }
        if (this.is2StarPassed) {
            return 2;
        }
        if (this.is1StarPassed) {
            return 1;
        }
        return 0;
    }

    private void changeColorEvent(EventData changeColorEventData) {
        if (CameraScript.dificaulty == 1) {
            return;
        }
        if (CameraScript.dificaulty != 2) {
            return;
        }
    }
}
