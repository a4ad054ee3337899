/*
 * Shows a percentage string, then removes its object at once or one second after firing the
 * Animator's fadeOut trigger.
 */
using UnityEngine;


public class ProgressCircleScript : MonoBehaviour {
	private Animator animator;

	public TextMesh text;

	public void setPercent(string mtext){
		text.text = mtext;
	}

	public void fadeoutAndDetroy(){
		animator.SetTrigger ("fadeOut");
		Destroy (this.gameObject, 1.0f);
	}

	public void destroy(){
		Destroy (this.gameObject);
	}

	// Use this for initialization
	void Start () {
		// fadeoutAndDetroy uses this cached Animator, so call it only after Start has run.
		animator = this.GetComponent<Animator> ();
	}
	
	// Update is called once per frame
		void Update () {
	
	}
}
