/*
 * Formats scores as short display strings and animates a UI Text counting up to a new value.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public static class StringUtils {


    public static string getScoreString(int score) {

        string scoreStirng = string.Empty;

        if (score < 1000) {

            scoreStirng = score.ToString();

        }else if (score < 999950) {

            // Scaled values get one decimal and a suffix, and then any ".0" is removed: 1500 gives
            // "1.5k", 2000 gives "2k" and 999950 and 1000000 give "1m". A suffix ends where its
            // value would round to 1000, so scores from 999950000 on show ":D".
            scoreStirng = (score / 1000f).ToString("F1")+"k";
        }else if (score < 999950000) {

            scoreStirng = (score / 1000000f).ToString("F1")+"m";

        }else {

            scoreStirng = ":D";
        }

        return scoreStirng.Replace(".0", string.Empty);
    }
   
    public static IEnumerator countTo(int increase, float duration, Text text) {
        var start = 0;

        try
        {
            // Current text that is not a number counts as 0.
            start = int.Parse(text.text);
        }
        catch (Exception)
        {
            start = 0;
        }

        var target = start + increase;
            var timer = 0f;
            while (timer<duration) {
                var progress = timer / duration;
                text.text = ((int)Mathf.Lerp(start, target, progress)).ToString();
                yield return null;
                timer+=Time.deltaTime;
            }
        // The final assignment shows the exact target even when the last frame fell short of it.
        text.text = target.ToString();
    }

}
