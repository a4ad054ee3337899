/*
 * Drives one falling note circle. While started and not paused, Update moves it down at the camera
 * script's speed. For a note with a nonzero lineDuration it also draws a LineRenderer line up to
 * the note's tail and scores while the note is held. Outside code calls circleWillStarted to
 * prepare a spawn, startHitting on touch and endHitting on release. disableIfOutCamera records a
 * miss for unhit circles and hands finished ones back through deactiveCircle. State runs NotHited
 * to Hited for taps, or NotHited to Hitting to FinishHitting for long notes, and resets to
 * NotHited on recycle.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class CircleScript : MonoBehaviour
{
		private Plane[] planes;
		public Transform ParentForScorScript;
		public GameObject ScoreCircle;
		public BoxCollider2D colider;
		public int time;
		public CameraScript cameraScript;
		public float lineDuration;
		public Material material1;
		public Material material2;

		public Color currentColor;
		public Color currentParticleColor;
		public int columnNumberFromRight;
		LineRenderer lr;
		public GameObject overlayCircle;
		public GameObject border;
		
		public ProgressCircleScript generalProgressCircleScript;
		ProgressCircleScript localProgressCircleScript;
		
		public ExploringCircleScript generalExploringCircle;
		public SpriteRenderer ScoreCircleSprite;
		public int percent;
		private enum State
		{
			NotHited,
			Hited,
			Hitting,
			FinishHitting
		}
		private State state;
		Animation anim;
		bool hasCustomCircle;
		bool isSynchedColor;
		private AnimationCurve curve;
		private Keyframe[] keys;
		float lastTime;
		int lineScore;
		int score;
		SpriteRenderer spriteRenderer;

		public bool isStarted;

		private void Start ()
		{
				// Frustum planes are taken once, so later visibility tests use the camera as it
				// was at Start.
				planes = GeometryUtility.CalculateFrustumPlanes (Camera.main);
				colider = GetComponent<BoxCollider2D> ();
				anim = GetComponent<Animation> ();
				spriteRenderer = GetComponent<SpriteRenderer> ();
				generalExploringCircle.particle.Stop ();
				lr = GetComponent<LineRenderer> ();
		}

		void Update ()
		{
				if (!isStarted || cameraScript.isPaused) {

						return;
				}
				synchColor ();

				// Moves straight down toward y = -500 at speed world units per second.
				transform.position = Vector2.MoveTowards (transform.position, new Vector2 (transform.position.x, -500f), Time.deltaTime * cameraScript.speed);

				// Only long notes that are not yet finished draw a line.
				if (lineDuration != 0 && state != State.FinishHitting) {

						Vector2 centerPos;

						// Once the particle has been placed on hit, the line starts from that
						// fixed position instead of following the circle; a position with x or y
						// equal to zero counts as unset.
						if (localExploringCirclePosition.x != 0 && localExploringCirclePosition.y != 0) {
								centerPos = localExploringCirclePosition - SizeUtils.getCircleCenterOffset ();
						} else {
								centerPos = transform.localPosition - SizeUtils.getCircleCenterOffset ();
						}

						// The tail sits speed / pitch * lineDuration above the circle, e.g. speed
						// 10, pitch 1, lineDuration 0.5 puts it 5 units higher.
						Vector2 scoreLinePos = new Vector2 (transform.localPosition.x, transform.localPosition.y - SizeUtils.getCircleCenterOffset ().y + cameraScript.speed / cameraScript.audioSource.pitch * lineDuration);

						// When the start point rises above the tail, the whole line has scrolled
						// past, so the hold ends and its score is shown.
						if (centerPos.y <= scoreLinePos.y) {

								lr.positionCount = 2;
								lr.SetPosition (0, centerPos);
								lr.SetPosition (1, scoreLinePos);
								// While held, the tap score is added again every 0.3 s, e.g. score
								// 2 held for one second adds about 6.
								if (state == State.Hitting && Time.time - lastTime > .3f) {
										lastTime = Time.time;
										lineScore += score;
								}
						} else {
								stopContinuesParticle (true);
						}
				}




				// Creates the percent marker once, then keeps it on the circle every frame.
				if (percent > 0) {
						createLocalProgressCircleScript (percent);
						localProgressCircleScript.transform.position = transform.position;
				}

				disableIfOutCamera ();
		}

		/// <summary>
		/// Returns true while the collider bounds touch the view frustum; otherwise handles misses
		/// and recycling.
		/// </summary>
		bool disableIfOutCamera ()
		{
				if (GeometryUtility.TestPlanesAABB (planes, colider.bounds)) {
						
						return true;
				}

				// Leaving the view unhit costs -1, shown at the bottom edge of the screen. Setting
				// Hited stops it from being charged twice.
				if (state == State.NotHited) {
						cameraScript.createAndReleaseNegetiveScore (-1, new Vector2 (transform.position.x, -SizeUtils.getScreenSizeInSpace ().y / 2));
						state = State.Hited;
				}

				// Recycling waits until the tail, lineDuration * speed above the circle, is also
				// below -10, so long lines finish scrolling first.
				if (transform.position.y + cameraScript.speed * lineDuration < -10) {
						stopContinuesParticle (false);
						if (localProgressCircleScript) {
								Destroy (localProgressCircleScript.gameObject);
						}

						isStarted = false;

						cameraScript.deactiveCircle (this.gameObject);
						lineDuration = 0;
						// Shrinks the collider back to the single-circle size used by tap notes
						// before the object is reused.
						colider.size = new Vector2 (.2f / SizeUtils.getCircleScale (), SizeUtils.getCircleWidthInSpace ());
						colider.offset = new Vector2 (0,-(colider.size.y / 2f) - SizeUtils.getCircleCenterOffset().y/SizeUtils.getCircleScale()/2f );
						state = State.NotHited;
						return false;
				}
				return true;
		}

		/// <summary>
		/// Resets per-spawn state: colour sync, line score and particle position.
		/// </summary>
		public void circleWillStarted ()
		{	
				if (overlayCircle != null && !hasCustomCircle) {
						overlayCircle.SetActive (true);
				}
				isSynchedColor = false;
				lineScore = 0;

				localExploringCirclePosition = new Vector3 (0, 0, 0);
				lastTime = Time.time;

				if (lineDuration != 0) {
						Vector2 centerPos = transform.localPosition - SizeUtils.getCircleCenterOffset ();
						Vector2 scoreLinePos = new Vector2 (transform.localPosition.x, transform.localPosition.y - SizeUtils.getCircleCenterOffset ().y + cameraScript.speed / cameraScript.audioSource.pitch * lineDuration);
						float distance = Vector2.Distance (centerPos, scoreLinePos);
						// Stretches the collider to cover the circle and its whole line: half a
						// circle width plus the center-to-tail distance.
						colider.size = new Vector2 (.2f / SizeUtils.getCircleScale (), SizeUtils.getCircleWidthInSpace () / 2f + distance);

						// Shifts the collider up so its bottom stays half a circle width below the
						// center offset and it grows upward along the line.
						colider.offset = new Vector2 (0, colider.size.y / 2f - SizeUtils.getCircleWidthInSpace () / 2f - SizeUtils.getCircleCenterOffset ().y);

						border.SetActive (true);
						
				} else {

						border.SetActive (false);
				}
		}

		public void startHitting (int mScore)
		{
				if (cameraScript.isTesting) {
						cameraScript.selectedCircles.Add (time);
				}
				// Only the first touch counts; later calls do nothing but the testing log above.
				if (state == State.NotHited) {

						// Circles carrying a percent marker are worth 13 times the given score.
						if (percent != 0) {
								mScore *= 13;
						}
				
						score = mScore;

						

						if (spriteRenderer != null) {
								GetComponent<SpriteRenderer> ().color = new Color (0, 0, 0, 0);
						}

						if (overlayCircle != null) {
								overlayCircle.SetActive (false);
						}

						border.gameObject.SetActive (false);
						if (localProgressCircleScript) {
								localProgressCircleScript.fadeoutAndDetroy ();
								percent = 0;
						}

						// A tap note scores at once. A long note starts the particle and seeds
						// lineScore, which is paid out when the hold stops.
						if (lineDuration == 0) {
								state = State.Hited;
								createAndReleaseScoreCircle (score);
						} else {
								state = State.Hitting;

								createLocalExploringCircle ();

								lineScore += score;
						}
				
				}
		}

		public void endHitting ()
		{
				stopContinuesParticle (true);
		}

		ExploringCircleScript localExploringCircle;
		Vector3 localExploringCirclePosition = new Vector3 (0, 0, 0);
		
		/// <summary>
		/// Clones the template particle at the clamped start point and stores that point so Update
		/// anchors the line to it.
		/// </summary>
		void createLocalExploringCircle ()
		{
				localExploringCircle = Instantiate (generalExploringCircle);
				print ("exploringPos1" + localExploringCirclePosition);
				localExploringCircle.transform.position = getStartParticlePos ();
				localExploringCirclePosition = localExploringCircle.transform.position;
				print ("exploringPos2" + localExploringCirclePosition);

				localExploringCircle.particle.Play ();
		}

		void createLocalProgressCircleScript (int persent)
		{
				// Allows at most one marker per circle.
				if (localProgressCircleScript != null) {
						return;
				}
				
				localProgressCircleScript = Instantiate (generalProgressCircleScript);
				localProgressCircleScript.setPercent ("" + persent);
		}
		
		/// <summary>
		/// Clears the line and ends the hold. Zeroing lineScore keeps a second call, from
		/// endHitting or Update, from paying it again.
		/// </summary>
		void stopContinuesParticle (bool showLineScore)
		{	
				lr.positionCount = 0;
				state = State.FinishHitting;
				if (showLineScore && lineScore > 0) {
						createAndReleaseScoreCircle (lineScore);
						lineScore = 0;
				}
				if (localExploringCircle) {
			
						localExploringCircle.deactive (showLineScore);
				}
		}
		
		private Vector2 getStartParticlePos ()
		{
				// Keeps the particle on screen: below the bottom edge, y is clamped to minus half
				// the screen height.
				if (transform.position.y < -SizeUtils.getScreenSizeInSpace().y/2f) {
						return new Vector2 (transform.position.x, -SizeUtils.getScreenSizeInSpace().y/2f);
			
				}
				return transform.position;
		}

		private void createAndReleaseScoreCircle (int score)
		{
				GameObject scoreCircle = createNewScoreCircle ();
				// Long-note scores appear at the particle; tap scores appear at the circle.
				if (lineDuration != 0 && localExploringCircle) {
						scoreCircle.transform.position = localExploringCircle.transform.position;
				} else {
						scoreCircle.transform.position = transform.position;
				}
				scoreCircle.transform.localScale = this.transform.localScale;

				ScoreCircleScript scoreScript = scoreCircle.GetComponent<ScoreCircleScript> ();
				scoreScript.setScore (score);

		}

		GameObject createNewScoreCircle ()
		{
				GameObject scoreCircle = Instantiate (ScoreCircle, new Vector2 (0f, 0), Quaternion.identity);
				scoreCircle.transform.SetParent (ParentForScorScript);
				return scoreCircle;
		}

		private void synchColor ()
		{
				// Runs once per spawn, since circleWillStarted clears the flag.
				if (isSynchedColor) {
						return;
				}
				if (hasCustomCircle) {
						// Custom sprites are tinted white so their own colours show.
						spriteRenderer.color = new Color (1, 1, 1, 1);
						isSynchedColor = true;
						return;
				} 
				if (spriteRenderer != null) {

						// Colours the circle by its column counted from the right, 1 to 6; any
						// other column leaves the colour as it is but still marks it synced.
						switch (CameraScript.getColumnNumByPosiyionFromRight (transform.position)) {
						case 1:
								spriteRenderer.color = new Color (0, 216f / 255f, 1, 1);
								break;
						case 2:
								spriteRenderer.color = new Color (0, 1, 150f / 255f, 1);
								break;
						case 3:
								spriteRenderer.color = new Color (1, 240f / 255f, 0, 1);
								break;
						case 4:
								spriteRenderer.color = new Color (1, 88f / 255f, 0, 1);
								break;
						case 5:
								spriteRenderer.color = new Color (1, 38f / 255f, 240f / 255f, 1);
								break;
						case 6:
								spriteRenderer.color = new Color (0, 23f / 255f, 1, 1);
								break;
						}
						isSynchedColor = true;
				}
		}

		public void setCustomSprite ()
		{
				// Item id 1 keeps the default sprite.
				if (VitualItemsPanel.getActiveItemId () == 1) {
						return;
				}
				hasCustomCircle = true;
				overlayCircle.SetActive (false);
				String path = "images/shining_circle_" + VitualItemsPanel.getActiveItemId ();
				
				// Applies the sprite to this circle, the score circle prefab's sprite and the
				// exploring template, so later clones inherit it.
				GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> (path);
				ScoreCircleSprite.sprite = Resources.Load<Sprite> (path);
				generalExploringCircle.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> (path);
		}
		
		private void OnEnable ()
		{
				EventManager.StartListening ("changeSizeEvent", new UnityAction<EventData> (changeSizeEvent));
		}
		
		private void OnDisable ()
		{
				EventManager.StopListening ("changeSizeEvent", new UnityAction<EventData> (changeSizeEvent));
		}

		private void changeSizeEvent (EventData changeSizeEventData)
		{
				if (anim == null) {
						return;
				}
				if (anim.IsPlaying ("changeSizeAnim")) {
						anim.Stop ("changeSizeAnim");
				}
				string animName = "changeSizeAnim";
				AnimationClip clip = new AnimationClip ();
				clip.legacy = true;
				keys = new Keyframe[3];
				keys [0] = new Keyframe (0.0f, transform.localScale.x);
				keys [1] = new Keyframe (.2f / cameraScript.audioSource.pitch, transform.localScale.x * (changeSizeEventData as ChangeSizeEventData).ratio);
				// Scales to ratio times the current scale at 0.2 / pitch s, then settles at the
				// standard circle scale at 0.35 / pitch s; with pitch 2 that is 0.1 s and 0.175 s.
				keys [2] = new Keyframe (.35f / cameraScript.audioSource.pitch, SizeUtils.getCircleScale ());
				
				curve = new AnimationCurve (keys);
				clip.SetCurve ("", typeof(Transform), "localScale.x", curve);
				clip.SetCurve ("", typeof(Transform), "localScale.y", curve);
				clip.SetCurve ("", typeof(Transform), "localScale.z", curve);
				anim.AddClip (clip, animName);
				anim.Play (animName);
		}

		/// <summary>
		/// Removes the marker and particle this circle spawned before destroying it.
		/// </summary>
		public void DestroyMe(){
						if (localProgressCircleScript != null) {
								Destroy (localProgressCircleScript.gameObject);
						}
						if (localExploringCircle) {
				
								localExploringCircle.deactive (false);
						}
				
						Destroy (gameObject);

		}
}
