// A plain stand-in for Unity's time, input, screen, camera, assets, rendering, sound and UI, written
// from the calls that src/ and example/ make; it is not Unity. Nothing is drawn or heard: renderers
// and sources keep the state that the scripts set and read.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
    }

    // The host sets the mouse for each frame; there is no touch screen.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool fire1;
        private static bool fire1LastFrame;

        public static bool GetButton(string button) => button == "Fire1" && fire1;
        public static bool GetButtonDown(string button) => GetButton(button) && !fire1LastFrame;
        public static bool GetButtonUp(string button) => button == "Fire1" && !fire1 && fire1LastFrame;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index), "no touches");

        internal static void endFrame() => fire1LastFrame = fire1;
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
    }

    // An orthographic camera.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Host.live<Camera>())
                {
                    if (c.CompareTag("MainCamera") && !c.dead && c.gameObject.activeInHierarchy) return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float unit = orthographicSize * 2 / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (screen.x - Screen.width / 2f) * unit, at.y + (screen.y - Screen.height / 2f) * unit, at.z + screen.z);
        }
    }

    public static class Application
    {
        // Set by UNITY_PERSISTENT_DATA_PATH, so that runs and tests keep their saves apart.
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? AppContext.BaseDirectory;
    }

    public static class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Sprite> loaded = new Dictionary<string, Sprite>();

        // A Sprite named after the file when Resources/<path>.png lies beside the program, else null.
        public static Object Load(string path, Type type)
        {
            if (type != typeof(Sprite) || !File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png"))) return null;
            if (!loaded.TryGetValue(path, out Sprite sprite)) sprite = loaded[path] = new Sprite { name = Path.GetFileName(path) };
            return sprite;
        }
    }

    public class SpaceAttribute : Attribute { }

    public class HideInInspectorAttribute : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate { }

    // A placeholder image: one unit square.
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
        public bool enabled = true;

        public Bounds bounds => new Bounds(transform.position,
            new Vector3(size.x * Math.Abs(transform.localScale.x), size.y * Math.Abs(transform.localScale.y), 0));
    }

    // With no controller asset there are no states, so triggers lead nowhere; the clock runs.
    public class Animator : Behaviour
    {
        /// <summary>Seconds the animator has been advanced; not a Unity member.</summary>
        public float clock { get; private set; }

        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();
        public void Update(float deltaTime) => clock += deltaTime;
    }

    public struct AnimatorStateInfo
    {
        public bool IsName(string name) => false;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Plays for the clip's length of real time after Play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        private float playedAt = -1;

        public void Play()
        {
            if (clip != null) playedAt = Time.unscaledTime;
        }

        public bool isPlaying => clip != null && playedAt >= 0 && Time.unscaledTime - playedAt < clip.length;
    }

    public class ParticleSystem : Component
    {
        public MainModule main = new MainModule { duration = 5 };

        public struct MainModule
        {
            public float duration;
        }
    }

    public class Canvas : Behaviour { }

    // A screen-space rect: its object's position is its centre in pixels.
    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 centre = rect.transform.position;
            return Math.Abs(screenPoint.x - centre.x) <= rect.sizeDelta.x / 2 && Math.Abs(screenPoint.y - centre.y) <= rect.sizeDelta.y / 2;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
