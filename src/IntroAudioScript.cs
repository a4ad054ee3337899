/*
 * Plays intro and winning music on one AudioSource, kept as a single instance that survives scene
 * loads, and reports musical beats. PlayMusic loads one of nine intro clips asynchronously and
 * resets a list of beat times. Callers then poll isOnBeat, which compares playback time against
 * the next beat. The Play methods return IEnumerator and must be started as coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach to AudioSource GameObject
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class IntroAudioScript : MonoBehaviour
{
	/// <summary>
	/// Audio Singleton
	/// </summary>
	public static IntroAudioScript Instance { get; private set; }
	private AudioSource _audioSource;

	void Awake()
	{
		// A second copy destroys its own GameObject, so Instance and its AudioSource stay the
		// first ones created.
		if (Instance != null && Instance != this)
			Destroy(gameObject);
		else
		{
			Instance = this;
			_audioSource = GetComponent<AudioSource>();
			DontDestroyOnLoad(gameObject);
		}
	}

	private float lastBeat;
	private int lastBeatIndex;

	private List<float> beatList = new List<float>();

	/// <summary>
	/// Does nothing if audio is already playing. Random.Range with ints excludes the upper bound,
	/// so it picks intro_1 through intro_9; for example, 4 loads Musics/intro_4.
	/// </summary>
	public IEnumerator PlayMusic()
	{

		if(!_audioSource.isPlaying)
		{
			var random = Random.Range (1, 10);

			var req = Resources.LoadAsync <AudioClip>("Musics/intro_" + random.ToString ());
			// Beat times in seconds, compared with AudioSource.time in isOnBeat. The tracker is
			// reset to the first beat before the clip finishes loading.
			this.beatList = new List<float>() {
				0.751527f, 1.203617f, 1.638093f, 2.11954f, 2.57163f, 3.035463f, 3.481682f, 3.927901f, 4.379991f, 4.843824f, 5.290043f,
				5.753876f, 6.252936f, 6.693284f, 7.139503f, 7.591593f, 8.008455f, 8.442932f, 8.859794f, 9.317756f, 9.828559f, 10.298263f,
				10.762096f, 11.214186f, 11.648662f, 12.118366f, 12.552843f, 13.028418f, 15.341613f, 15.77925f, 16.204792f, 16.662754f,
				17.155943f, 17.625647f, 18.054253f, 18.465242f, 18.940819f, 19.445751f, 19.845f, 20.308832f, 20.79615f, 21.24824f,
				21.641619f, 22.10545f, 22.551668f, 23.062473f, 23.467592f, 23.91381f, 24.407001f, 24.85909f, 25.281824f, 25.75153f,
				26.197748f, 26.667452f, 27.101929f, 27.571632f, 28.05895f, 29.77337f, 30.284172f, 30.748007f, 31.21771f, 31.722643f,
				32.19822f, 32.638004f, 33.051327f, 33.47229f, 33.87154f, 34.394085f, 34.86379f, 35.32175f, 35.750355f, 36.184834f,
				36.63105f, 37.17121f, 37.5822f, 38.03429f, 38.47464f, 38.961956f, 39.38469f, 39.86614f, 40.3241f, 40.770317f,
				41.22241f, 41.692112f, 42.12659f, 42.63152f, 43.04251f, 44.463367f, 46.22476f, 48.05073f, 49.85322f, 51.64397f,
				53.458202f, 55.325275f, 57.133636f, 58.94787f, 59.19446f, 59.412647f, 59.645187f, 59.88588f, 60.09728f, 60.32982f,
				60.577736f, 60.839104f, 61.09855f, 61.35415f, 61.623203f, 61.898026f, 62.140175f, 62.39578f, 62.666756f, 62.803204f,
				62.933887f, 63.066494f, 63.185646f, 63.310562f, 63.452778f, 63.58154f, 63.712227f, 63.819847f, 63.927467f, 64.0447f,
				64.16386f, 64.275314f
			};
			this.lastBeatIndex = 0;
			this.lastBeat = beatList [0];
			
			while (!req.isDone)
				yield return null;
			
			_audioSource.clip = (AudioClip)req.asset;
			_audioSource.Play ();

		}
	}

	public IEnumerator PlayWinning1()
	{

		// Acts as a toggle: if anything is playing, including the intro, it only stops it;
		// otherwise it loads and plays wining_1. The beat list is left unchanged.
		if (_audioSource.isPlaying) {
			_audioSource.Stop ();
		} else {
			var req = Resources.LoadAsync <AudioClip>("Musics/wining_1");
			while (!req.isDone)
				yield return null;

			_audioSource.clip = (AudioClip)req.asset;
			_audioSource.Play ();
		}
	}

	public IEnumerator PlayWinning2()
	{

		if (_audioSource.isPlaying) {
			_audioSource.Stop ();
		} else {
			var req = Resources.LoadAsync <AudioClip>("Musics/wining_2");
			while (!req.isDone)
				yield return null;

			_audioSource.clip = (AudioClip)req.asset;
			_audioSource.Play ();
		}
	}

	public void StopMusic()
	{
		_audioSource.Stop ();
	}

	/// <summary>
	/// Returns true once when one or more beats have been passed since the last call. The loop
	/// steps past every beat time already reached. For example, at time 1.7 with lastBeat 0.751527,
	/// it steps to 1.203617, then 1.638093, then 2.11954, and returns true once.
	/// </summary>
	public bool isOnBeat()
	{
		if(this._audioSource != null)
		if(this._audioSource.isPlaying)
		if(this._audioSource.time >= this.lastBeat)
		{
			// Beat!
			while(this._audioSource.time >= this.lastBeat)
			{
				this.lastBeatIndex++;
				if(this.beatList.Count > this.lastBeatIndex)
				{
					this.lastBeat = this.beatList[this.lastBeatIndex];
				}
				else
				{
					// After the last listed beat, the target is set beyond any reachable playback
					// time, so later calls return false until PlayMusic resets the list.
					this.lastBeat = 2147483647.0f;
				}
			}
			return true;
		}
		return false;
	}
}
