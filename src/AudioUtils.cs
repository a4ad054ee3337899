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
				float t = 1f;
				float stepVolum = t / 30;
				float stepTime = .5f / 15; 
				while (t > 0) {
						t -= stepVolum;
						audioSource.volume = t;
						yield return new WaitForSeconds (stepTime);
				}
				audioSource.Stop ();
		}

		public static IEnumerator fadeOutAndNotStopClip (AudioSource audioSource)
		{
				if (!audioSource.isPlaying) {
						yield break;
				}
				float t = 1f;
				float stepVolum = t / 30;
				float stepTime = .5f / 15; 
				while (t > 0.01) {
						t -= stepVolum;
						audioSource.volume = t;
						yield return new WaitForSeconds (stepTime);
				}
		}
}
