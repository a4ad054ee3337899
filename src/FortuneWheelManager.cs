/*
 * The home page's fortune wheel, on the wheel's own object. A spin is due once a day: it picks a
 * prize, gives it, turns the wheel to it, says what was won and closes the wheel.
 */
using System;
using System.Collections;
using UnityEngine;

public class FortuneWheelManager : MonoBehaviour
{
    private static readonly string PREF_LAST_SPIN_TIME = "PREF_WHEEL_LAST_SPIN_TIME";
    private const long SPIN_PERIOD_MILLIS = 24L * 60 * 60 * 1000;
    private const float SPIN_DURATION = 3f;

    private static readonly string[] prizeTitles = {
        "۲۰ سکه", "۵۰ سکه", "۱۰۰ سکه", "۱ قلب", "۳ قلب", "۱ موشک", "۱ سپر ۵ ثانیه ای", "۱ افزایش خطا"
    };

    public MianPageCameraScript mianPageCameraScript;
    public Transform wheel;

    private bool isSpinning = false;

    public void showIfNeeded()
    {
        if (getRemainingTimeInSecond() < 0)
        {
            gameObject.SetActive(true);
        }
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        isSpinning = false;
    }

    // Seconds until the next spin, or -1 when a spin is due.
    public float getRemainingTimeInSecond()
    {
        try
        {
            long lastSpin = Convert.ToInt64(CryptoPrefs.GetString(PREF_LAST_SPIN_TIME, "0"));
            long remaining = lastSpin + SPIN_PERIOD_MILLIS - TimeUtils.CurrentTimeMillis();
            if (remaining > 0)
            {
                return remaining / 1000f;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return -1;
    }

    public void onSpinClicked()
    {
        if (isSpinning || getRemainingTimeInSecond() >= 0)
        {
            return;
        }
        isSpinning = true;

        // The prize is given and the time kept at once, so closing the wheel mid-turn loses nothing.
        int prize = UnityEngine.Random.Range(0, prizeTitles.Length);
        givePrize(prize);
        CryptoPrefs.SetString(PREF_LAST_SPIN_TIME, TimeUtils.CurrentTimeMillis().ToString());
        mianPageCameraScript.checkWheelTimer();

        StartCoroutine(spin(prize));
    }

    private void givePrize(int prize)
    {
        switch (prize)
        {
            case 0: HeartUtils.increaseCoin(20); break;
            case 1: HeartUtils.increaseCoin(50); break;
            case 2: HeartUtils.increaseCoin(100); break;
            case 3: HeartUtils.increaseHeart(1); break;
            case 4: HeartUtils.increaseHeart(3); break;
            case 5: HeartUtils.increaseFastBooster(1); break;
            case 6: HeartUtils.increaseShieldBooster(1); break;
            case 7: HeartUtils.increaseErrorBooster(1); break;
        }
    }

    private IEnumerator spin(int prize)
    {
        // Three full turns, ending with the prize's sector at the top.
        float endAngle = 3 * 360f + prize * 360f / prizeTitles.Length;
        float timer = 0f;
        while (timer < SPIN_DURATION)
        {
            float progress = timer / SPIN_DURATION;
            wheel.localRotation = Quaternion.Euler(0, 0, endAngle * (1 - (1 - progress) * (1 - progress)));
            yield return null;
            timer += Time.deltaTime;
        }
        wheel.localRotation = Quaternion.Euler(0, 0, endAngle);

        new ToastMessage().showToastOnUiThread(prizeTitles[prize] + " بردی!");
        isSpinning = false;
        hide();
    }
}
