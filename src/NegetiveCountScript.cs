/*
 * Tracks the mistake count against a limit and shows it as count and "/limit". resetNegetiveCount
 * zeroes the count and takes the limit from the level-one config value. The two public Level
 * methods look up a config amount per Level and add or subtract it through one private helper,
 * which can also fire the animator's start trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class NegetiveCountScript : MonoBehaviour
{
    public Animator animator;
    public Text errorCountText;

    public Text errorMaxCountText;
    /// <summary>
    /// Start only displays these inspector values; resetNegetiveCount replaces the limit from
    /// config.
    /// </summary>
    public int numOfNegetives;
    public int numOfNegetivesLimited;

    private void Start()
    {
        errorCountText.text = numOfNegetives.ToString();
        errorMaxCountText.text = "/" + numOfNegetivesLimited;
    }

    public void increase()
    {
        numOfNegetives++;
        errorCountText.text = numOfNegetives.ToString();
    }

    public void resetNegetiveCount()
    {
        numOfNegetives = 0;
        errorCountText.text = numOfNegetives.ToString();
        numOfNegetivesLimited = ConfigData.getLastConfig().errorLevel1Count;
        errorMaxCountText.text = "/" + numOfNegetivesLimited;
        // The animator is optional; without one the count still resets.
        if (animator != null)
            animator.SetTrigger(Animator.StringToHash("start"));
    }

    /// <summary>
    /// Subtracts the configured amount; e.g. a limit of 5 with errorLevel2Count 2 becomes 3, shown
    /// as /3. No floor is applied, so the limit can reach zero or below.
    /// </summary>
    public void decreaseNegetiveLimit(Level level, bool anim)
    {
        var count = 0;
        // A value outside the listed cases leaves count at 0, so only the text refresh and
        // optional animation happen.
        switch (level)
        {
            case Level.One:
                count = ConfigData.getLastConfig().errorLevel1Count;
                break;
            case Level.Tow:
                count = ConfigData.getLastConfig().errorLevel2Count;
                break;
            case Level.Three:
                count = ConfigData.getLastConfig().errorLevel3Count;
                break;
            case Level.Four:
                count = ConfigData.getLastConfig().errorLevel4Count;
                break;
            case Level.Booster:
                count = ConfigData.getLastConfig().errorBoosterCount;
                break;
        }

        increaseNegetiveLimit(-count, anim);
    }

    public void increaseNegetiveLimit(Level level, bool anim)
    {
        var count = 0;
        switch (level)
        {
            case Level.One:
                count = ConfigData.getLastConfig().errorLevel1Count;
                break;
            case Level.Tow:
                count = ConfigData.getLastConfig().errorLevel2Count;
                break;
            case Level.Three:
                count = ConfigData.getLastConfig().errorLevel3Count;
                break;
            case Level.Four:
                count = ConfigData.getLastConfig().errorLevel4Count;
                break;
            case Level.Booster:
                count = ConfigData.getLastConfig().errorBoosterCount;
                break;
        }

        increaseNegetiveLimit(count, anim);
    }

    private void increaseNegetiveLimit(int count, bool anim)
    {
        numOfNegetivesLimited += count;
        errorMaxCountText.text = "/" + numOfNegetivesLimited;
        if (anim && animator != null)
            animator.SetTrigger(Animator.StringToHash("start"));
    }

    public enum Level
    {
        One,
        Tow,
        Three,
        Four,
        Booster
    }
}
