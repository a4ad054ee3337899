// Stand-in for the Unity engine (animation, renderers, sprites, textures, particles, text meshes): written from the scripts' calls and Unity's public documentation. Nothing is drawn; each keeps what it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] int state;
        public float speed { get; set; } = 1f;

        // A stable hash (FNV-1a), so runs are the same each time.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") h = (h ^ c) * 16777619;
            return (int)h;
        }
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        /// <summary>
        /// Only the state's hash is stored and no state machine runs, so a trigger set here is
        /// never consumed, unlike Unity, where a transition resets the trigger it uses.
        /// </summary>
        public void Play(string stateName) => state = StringToHash(stateName);
    }

    public sealed class AnimationState
    {
        internal float start;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;
        public float time
        {
            get => enabled ? (Time.time - start) * speed : 0f;
            set => start = Time.time - (speed != 0f ? value / speed : 0f);
        }
        // A legacy clip plays once: it is playing until its time passes its length.
        internal bool Playing => enabled && time < length;
    }

    public sealed class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }

        public AnimationState this[string name] => states.TryGetValue(name ?? "", out var s) ? s : null;
        public bool isPlaying { get { foreach (var s in states.Values) if (s.Playing) return true; return false; } }
        public bool IsPlaying(string name) => this[name]?.Playing ?? false;
        public void AddClip(AnimationClip clip, string newName) => states[newName ?? ""] = new AnimationState { name = newName ?? "", clip = clip };
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            Stop();
            s.enabled = true;
            s.time = 0f;
            return true;
        }
        public void Stop() { foreach (var s in states.Values) s.enabled = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; }
    }

    public sealed class AnimationClip : Object
    {
        public bool legacy { get; set; }
        public float frameRate { get; set; } = 60f;
        public float length { get; private set; }
        // The curve is only kept for its length: nothing is animated.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null) foreach (var k in curve.keys) length = Mathf.Max(length, k.time);
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override string ScreenSprite => sprite ? sprite.name : null;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < positions.Length) positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        /// <summary>
        /// Only sets a flag: nothing is emitted and the system stays playing until Stop, unlike
        /// Unity, where a non-looping system stops after its duration.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public sealed class TextMesh : Component
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Color color { get; set; } = Color.white;
        internal override string ScreenText => m_Text;
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Texture : Object
    {
        internal int w = 1, h = 1;
        public virtual int width => w;
        public virtual int height => h;
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { w = width; h = height; }

        // Only the size is read from the PNG or JPEG header; nothing is decoded for drawing.
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int iw, out int ih)) return false;
            w = iw; h = ih;
            return true;
        }

        internal static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b == null) return false;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return true;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            for (int i = 2; i + 8 < b.Length;)
            {
                if (b[i] != 0xFF) { i++; continue; }
                int m = b[i + 1];
                if (m == 0xFF || m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += m == 0xFF ? 1 : 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    height = b[i + 5] << 8 | b[i + 6];
                    width = b[i + 7] << 8 | b[i + 8];
                    return true;
                }
                i += 2 + (b[i + 2] << 8 | b[i + 3]);
            }
            return false;
        }
    }

    public class Material : Object
    {
        Material() { }
        public Material(Material source) { if (source != null) name = source.name; }
        public Color color { get; set; } = Color.white;
    }
}
