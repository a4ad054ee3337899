/*
 * Shows the points gained from one scored hit, adds them to the running total and destroys its own
 * object 1.3 seconds later.
 */
using UnityEngine;

public class ScoreCircleScript : MonoBehaviour {
    public TextMesh addedScoreText;
    public CameraScript cameraScript;
    public InGameTotalScoreScript inGameTotalScoreScript;
    public GameObject plusText;
    public GameObject plusTextForTen;

    void Start() {
    }

    /// <summary>
    /// Difficulty 2 or 3 adds 2, then the step adds step minus 1. A base of 3 on difficulty 2 at
    /// step 4 gives 3+2+3 = 8, which uses the single-digit plus text.
    /// </summary>
    public void setScore(int mscore) {
        if (CameraScript.dificaulty == 2) {
            mscore += 2;
        } else if (CameraScript.dificaulty == 3) {
            mscore += 2;
        }
        mscore += cameraScript.step - 1;
        if (mscore >= 10) {
            plusText.SetActive(false);
            plusTextForTen.SetActive(true);
        } else {
            plusText.SetActive(true);
            plusTextForTen.SetActive(false);
        }
        addedScoreText.text = ("" + mscore);
        inGameTotalScoreScript.increaseScore(mscore);
        Destroy(gameObject, 1.3f);
    }
}
