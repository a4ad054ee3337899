/*
 * Keeps the song's total score during a game and shows it in the game's score format.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameTotalScoreScript : MonoBehaviour
{
    public Text scoreText;

    private int score = 0;

    void Start()
    {
        scoreText.text = StringUtils.getScoreString(score);
    }

    public void increaseScore(int count)
    {
        score += count;
        scoreText.text = StringUtils.getScoreString(score);
    }

    public int getScoreNum()
    {
        return score;
    }
}
