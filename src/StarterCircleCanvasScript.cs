/*
 * Drives a countdown circle that pulses on each beat. Every beat builds a new legacy animation
 * clip that scales the circle up and back, with keyframe times divided by the audio pitch so the
 * pulse follows playback speed. Primary beats also show the remaining count; the last one clears
 * it and deactivates the object once the circle has shrunk away. showAgain reactivates and
 * configures the circle, and playButtonClicked swaps the play button for the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarterCircleCanvasScript : MonoBehaviour
{
    public Text numberText;
    public GameObject counterCircle;
	public Text description;
	public Image playButton;
	public Image endGameCircleImage;
	public Image endGameCircleIconImage;
    public CameraScript cameraScript;

    private AnimationCurve curve;
    private Keyframe[] keys;
    
    private Animation anim;

    void Start()
    {
        anim = counterCircle.GetComponent<Animation>();
    }
	public void OnSecendryStarterBeat()
	{
		changeSizeEvent(false, 1.06f);
	}
    public void OnPrimarryStarterBeat(bool isLast, int index)
    {
        changeSizeEvent(isLast,1.15f);
        // Index 0 shows 3 and index 2 shows 1.
        numberText.text = (4 - index - 1).ToString();
        if (isLast)
		{
            numberText.color = new Color(0, 0, 0, 0);
            // The delay equals the last keyframe time, so the object turns off just as the scale
            // reaches zero; at pitch 2 that is 0.2 seconds.
            Invoke("hide", 0.4F / cameraScript.audioSource.pitch);
		}

    }
    void changeSizeEvent(bool isLastAnim,float ratio)
    {
        // Stopping first lets the new clip start from the scale the circle has reached.
        if (anim.isPlaying)
		{
            anim.Stop();
		}
        AnimationClip clip = new AnimationClip();
        clip.legacy = true;
        keys = new Keyframe[3];
        // With scale 1, ratio 1.15 and pitch 1, the circle grows to 1.15 at 0.17s. It ends at 1 at
        // 0.34s, or at 0 at 0.4s on the last beat; the end value is fixed, not relative to the
        // start.
        keys[0] = new Keyframe(0F, counterCircle.transform.localScale.x);
        keys[1] = new Keyframe(0.17F / cameraScript.audioSource.pitch, counterCircle.transform.localScale.x * ratio);
        keys[2] = new Keyframe(isLastAnim?(0.4F / cameraScript.audioSource.pitch):(0.34F / cameraScript.audioSource.pitch), isLastAnim ? 0F : 1F);
        curve = new AnimationCurve(keys);
        // The same curve on all three axes keeps the scaling uniform.
        clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", curve);
        clip.SetCurve(string.Empty, typeof(Transform), "localScale.y", curve);
        clip.SetCurve(string.Empty, typeof(Transform), "localScale.z", curve);
        anim.AddClip(clip, clip.name);
        anim.Play(clip.name);
    }

	public void showAgain(bool hasPlayButton,bool haseEndGameButton,string des)
	{
        // The count restarts at 4 before the first primary beat.
        numberText.text = "4";
        gameObject.SetActive(true);
        changeSizeEvent(false, 1.06f);
		numberText.color = new Color(1, 1, 1, 1);
		if (hasPlayButton)
		{
			playButton.gameObject.SetActive(true);
            numberText.gameObject.SetActive(false);
		}
		else
		{
			playButton.gameObject.SetActive(false);
            numberText.gameObject.SetActive(true);
        }
		if (haseEndGameButton)
		{
			endGameCircleImage.gameObject.SetActive(true);
		}else
		{
			endGameCircleImage.gameObject.SetActive(false);
		}
		// A null description hides the text.
		if (des != null)
		{
			description.gameObject.SetActive(true);
			description.text = des;
		}
		else
		{
			description.gameObject.SetActive(false);
		}
	}
	public void playButtonClicked()
	{
		playButton.gameObject.SetActive(false);
		endGameCircleImage.gameObject.SetActive(false);
		description.gameObject.SetActive(false);
        numberText.gameObject.SetActive(true);
    }
    void hide()
    {
        gameObject.SetActive(false);
    }
}
