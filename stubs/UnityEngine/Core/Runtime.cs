// Stand-in for the Unity engine (time, input, screen, camera, 2D physics, scenes, coroutines, logging): no engine source recalled; written from the scripts' calls and Unity's public documentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.frameDelta;
        public static float unscaledDeltaTime => 1f / 30f;
        public static float time => (float)Engine.scaledTime;
        /// <summary>
        /// These two count frames at 30 per second, unlike Unity, which reads the real clock.
        /// </summary>
        public static float unscaledTime => Engine.frames / 30f;
        public static float realtimeSinceStartup => Engine.frames / 30f;
        public static int frameCount => Engine.frames;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = Math.Max(0f, value); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 portrait, unlike Unity, which reports the actual
        /// display or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, IPhonePlayer = 8, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// Only prints the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("open url: " + url);
        /// <summary>
        /// These are fixed values here, unlike Unity, which reports the platform actually running
        /// and the project's version setting.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static string version => "1.0";
        /// <summary>
        /// Depends only on whether Engine.ServerAddress is set, unlike Unity, which asks the
        /// device's network.
        /// </summary>
        public static NetworkReachability internetReachability => string.IsNullOrEmpty(Engine.ServerAddress) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Debug
    {
        static void W(string kind, object m) => Console.Error.WriteLine(kind + (m ?? "Null"));
        public static void Log(object message, Object context = null) => W("", message);
        public static void LogWarning(object message, Object context = null) => W("warning: ", message);
        public static void LogError(object message, Object context = null) => W("error: ", message);
        public static void LogException(Exception exception, Object context = null) => W("exception: ", exception);
        public static void LogFormat(string format, params object[] args) => W("", string.Format(format, args));
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        public static Touch[] touches => (Touch[])Engine.touchesNow.Clone();
        public static int touchCount => Engine.touchesNow.Length;
        public static Touch GetTouch(int index) => Engine.touchesNow[index];
        public static bool GetKeyDown(KeyCode key) => Engine.keysNow.Contains(key);
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float aspect => (float)Screen.width / Screen.height;

        // The enabled camera of an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go.comps) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // Treats the camera as orthographic and unrotated, unlike Unity, which also handles
            // perspective and rotation; WorldToScreenPoint below makes the same assumption.
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                               c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                // The box ignores rotation, unlike Unity, whose bounds enclose the rotated box.
                return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public static class Physics2D
    {
        static Collider2D[] Query(Func<Bounds, bool> hit)
        {
            var l = new List<Collider2D>();
            foreach (var go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.comps) if (c is Collider2D col && col.enabled && hit(col.bounds)) l.Add(col);
            return l.ToArray();
        }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            float x0 = Math.Min(pointA.x, pointB.x), x1 = Math.Max(pointA.x, pointB.x), y0 = Math.Min(pointA.y, pointB.y), y1 = Math.Max(pointA.y, pointB.y);
            return Query(b => b.min.x <= x1 && b.max.x >= x0 && b.min.y <= y1 && b.max.y >= y0);
        }
        public static Collider2D[] OverlapPointAll(Vector2 point) => Query(b => point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y);
        public static Collider2D OverlapPoint(Vector2 point) { var a = OverlapPointAll(point); return a.Length > 0 ? a[0] : null; }
    }

    public static class GeometryUtility
    {
        // Planes of an orthographic camera looking along +z, normals inward: left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 c = camera.transform.position;
            float h = camera.orthographicSize, w = h * camera.aspect;
            return new[]
            {
                new Plane(Vector3.right, new Vector3(c.x - w, c.y, c.z)),
                new Plane(Vector3.left, new Vector3(c.x + w, c.y, c.z)),
                new Plane(Vector3.up, new Vector3(c.x, c.y - h, c.z)),
                new Plane(Vector3.down, new Vector3(c.x, c.y + h, c.z)),
                new Plane(Vector3.forward, new Vector3(c.x, c.y, c.z + camera.nearClipPlane)),
                new Plane(Vector3.back, new Vector3(c.x, c.y, c.z + camera.farClipPlane)),
            };
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 e = bounds.extents, n = p.normal;
                var far = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
                if (p.GetDistanceToPoint(far) < 0) return false;
            }
            return true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal bool waitEof, done;
        internal double until;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        /// <summary>
        /// Counts frames at 30 per second, unlike Unity, which waits on the real clock.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Engine.frames / 30.0 + time; }
        public override bool keepWaiting => Engine.frames / 30.0 < until - 1e-5;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal LoadSceneMode sceneMode;
        internal bool sceneDone;
        public virtual bool isDone => sceneDone;
        /// <summary>
        /// Jumps straight to 0.9, unlike Unity, where progress climbs from 0 while the scene loads.
        /// </summary>
        public virtual float progress => sceneDone ? 1f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        Action<AsyncOperation> _completed;
        bool fired;
        // Added after the operation is done, a handler is called at once.
        public event Action<AsyncOperation> completed
        {
            add { if (fired || isDone) value?.Invoke(this); else _completed += value; }
            remove { _completed -= value; }
        }
        // Subclasses call this once when they become done.
        internal void InvokeCompleted() { if (fired) return; fired = true; var c = _completed; _completed = null; c?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string sceneName;
        internal int index;
        public string name => sceneName;
        public int buildIndex => index;
        public bool isLoaded => sceneName != null;
        public bool IsValid() => sceneName != null;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.scenes.Count;
        public static Scene GetActiveScene() => new Scene { sceneName = Engine.activeScene, index = Engine.SceneIndex(Engine.activeScene) };
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(Engine.SceneName(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Engine.SceneIndex(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded."); return; }
            Engine.pendingLoads.Add(new AsyncOperation { sceneName = sceneName, sceneMode = mode });
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(Engine.SceneName(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(Engine.SceneName(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (Engine.SceneIndex(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded."); return null; }
            var op = new AsyncOperation { sceneName = sceneName, sceneMode = mode };
            Engine.pendingLoads.Add(op);
            return op;
        }
    }
}
