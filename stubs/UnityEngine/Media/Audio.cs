// Stand-in for the Unity engine (AudioSource, AudioClip, AudioType): written from the scripts' calls and Unity's public documentation. Nothing is heard; play time runs on the frames' real time.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        // Reads the length from a WAV header (fmt and data chunks); anything else gives an empty clip.
        // head is the start of the data (at least its header); total is the whole data's size.
        internal static AudioClip FromWav(string name, byte[] head, long total)
        {
            var clip = new AudioClip { name = name ?? "" };
            if (head == null || head.Length < 12 || !Tag(head, 0, "RIFF") || !Tag(head, 8, "WAVE")) return clip;
            int blockAlign = 0;
            for (int i = 12; i + 8 <= head.Length;)
            {
                long size = BitConverter.ToUInt32(head, i + 4);
                if (Tag(head, i, "fmt ") && i + 24 <= head.Length)
                {
                    clip.channels = BitConverter.ToUInt16(head, i + 10);
                    clip.frequency = BitConverter.ToInt32(head, i + 12);
                    blockAlign = BitConverter.ToUInt16(head, i + 20);
                }
                else if (Tag(head, i, "data"))
                {
                    size = Math.Min(size, total - (i + 8));
                    if (blockAlign > 0) clip.samples = (int)(size / blockAlign);
                    break;
                }
                i += 8 + (int)size + (int)(size & 1);
            }
            return clip;
        }
        static bool Tag(byte[] b, int i, string tag) => b[i] == tag[0] && b[i + 1] == tag[1] && b[i + 2] == tag[2] && b[i + 3] == tag[3];

        internal static AudioClip FromFile(string path)
        {
            using (var f = File.OpenRead(path))
            {
                var head = new byte[(int)Math.Min(f.Length, 65536)];
                int n = 0, r;
                while (n < head.Length && (r = f.Read(head, n, head.Length - n)) > 0) n += r;
                return FromWav(Path.GetFileNameWithoutExtension(path), head, f.Length);
            }
        }
    }

    // Play time is worked out from Time.realtimeSinceStartup when asked: it runs at real time x pitch
    // while playing, and at the clip's end the source stops (time back to 0) unless it loops.
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_clip;
        float m_volume = 1f, m_pitch = 1f;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float pos, anchor, oneShotEnd;

        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public AudioClip clip
        {
            get => m_clip;
            set { if (!ReferenceEquals(value, m_clip)) { playing = paused = false; pos = 0f; } m_clip = value; }
        }
        public float pitch
        {
            get => m_pitch;
            set { pos = Now(); anchor = Time.realtimeSinceStartup; m_pitch = value; }
        }
        public float time
        {
            get => Now();
            set { pos = Mathf.Clamp(value, 0f, m_clip != null ? m_clip.length : 0f); anchor = Time.realtimeSinceStartup; }
        }
        public bool isPlaying { get { Now(); return (playing && !paused) || Time.realtimeSinceStartup < oneShotEnd; } }

        float Now()
        {
            if (!playing || paused) return pos;
            float len = m_clip != null ? m_clip.length : 0f;
            float p = pos + (Time.realtimeSinceStartup - anchor) * m_pitch;
            if (p < len) return p;
            if (loop && len > 0f) return p % len;
            playing = false;
            pos = 0f;
            return 0f;
        }

        // Play resumes a paused source, restarts a playing one, and starts a stopped one at its time.
        public void Play()
        {
            if (m_clip == null) return;
            if (paused) { UnPause(); return; }
            if (playing) pos = 0f;
            playing = true;
            anchor = Time.realtimeSinceStartup;
        }
        public void Pause() { if (!playing || paused) return; pos = Now(); if (playing) paused = true; }
        public void UnPause() { if (!paused) return; paused = false; anchor = Time.realtimeSinceStartup; }
        public void Stop() { playing = paused = false; pos = 0f; oneShotEnd = 0f; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            float now = Time.realtimeSinceStartup, p = Math.Abs(m_pitch);
            if (p > 0f) oneShotEnd = Math.Max(oneShotEnd, now + clip.length / p);
        }

        // Enabling a source with playOnAwake plays its clip; disabling or deactivating it stops it.
        internal override void EngineEnable() { if (playOnAwake && m_clip != null) Play(); }
        internal override void EngineDisable() => Stop();
    }
}
