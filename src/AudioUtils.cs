/*
 * Coroutines that fade an AudioSource out from full volume, whatever its current volume, in steps
 * of 1/30 every 1/30 second, about one second in all. One stops playback at the end; the other
 * leaves it playing.
 */
using UnityEngine;
using System.Collections;

public class AudioUtils
{
		public AudioUtils ()
		{
		}

		public static IEnumerator fadeOutAndStopPreview (AudioSource audioSource)
		{
				if (!audioSource.isPlaying) {
						yield break;
				}
				float volume = 1f;
				float stepVolum = volume / 30;
				float stepTime = .5f / 15; 
				while (volume > 0) {
						volume -= stepVolum;
						audioSource.volume = volume;
						yield return new WaitForSeconds (stepTime);
				}
				audioSource.Stop ();
		}

		public static IEnumerator fadeOutAndNotStopClip (AudioSource audioSource)
		{
				if (!audioSource.isPlaying) {
						yield break;
				}
				float volume = 1f;
				float stepVolum = volume / 30;
				float stepTime = .5f / 15; 
				// Ends once volume reaches about 0.01, so the clip keeps playing almost silently.
				while (volume > 0.01) {
						volume -= stepVolum;
						audioSource.volume = volume;
						yield return new WaitForSeconds (stepTime);
				}
		}
}
