// Stand-in for the Unity engine: time, input set by the host, screen, logs, saved settings,
// scenes by name, resources, the camera's projection, looks and sound. Nothing is drawn or played:
// each sound played prints one line.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset() { timeScale = 1; deltaTime = 0; time = 0; frameCount = 0; }
        internal static void BeginFrame()
        {
            frameCount++;
            // Every frame advances by exactly fixedDeltaTime times timeScale, so a run is
            // repeatable. At the defaults, 50 frames make time 1. Unity instead measures the real
            // time each frame took.
            deltaTime = fixedDeltaTime * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<int, Vector2> held = new Dictionary<int, Vector2>();
        static readonly Dictionary<int, Touch> last = new Dictionary<int, Touch>();
        static Touch[] current = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        /// <summary>Host: the key goes down on the next frame and up on the one after.</summary>
        public static void PressKey(KeyCode key) { pressed.Add(key); }
        /// <summary>Host: a finger is (or stays) on the screen at this position.</summary>
        public static void SetTouch(int fingerId, Vector2 position) { held[fingerId] = position; }
        /// <summary>Host: the finger is lifted.</summary>
        public static void ReleaseTouch(int fingerId) { held.Remove(fingerId); }

        internal static void Reset()
        {
            pressed.Clear(); down.Clear(); up.Clear(); held.Clear(); last.Clear();
            current = new Touch[0];
        }

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            pressed.Clear();
            List<Touch> list = new List<Touch>();
            foreach (KeyValuePair<int, Touch> t in last)
                if (!held.ContainsKey(t.Key)) list.Add(new Touch { fingerId = t.Key, position = t.Value.position, phase = TouchPhase.Ended });
            foreach (KeyValuePair<int, Vector2> h in held)
            {
                TouchPhase phase = !last.ContainsKey(h.Key) ? TouchPhase.Began
                    : (last[h.Key].position - h.Value).magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                list.Add(new Touch { fingerId = h.Key, position = h.Value, phase = phase });
            }
            last.Clear();
            foreach (Touch t in list) if (t.phase != TouchPhase.Ended) last[t.fingerId] = t;
            current = list.ToArray();
        }

        internal static void EndFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes stay fixed unless assigned, unlike Unity, which reports the real window
        /// size. They feed Camera.aspect, so the default aspect is 1280 / 720 ≈ 1.78.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        /// <summary>
        /// Setting these fields only stores the value, unlike Unity, where they lock and hide the
        /// system cursor.
        /// </summary>
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>Saved to a file (path) on Save and when the application quits, so the next start sees the values.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, int>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.LastIndexOf('=');
                    if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                }
            return values;
        }

        /// <summary>Host: forgets what is in memory, so the next read comes from the file, as at a new start.</summary>
        public static void Reload() { values = null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values().TryGetValue(key, out int v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { Values()[key] = value; }
        public static void DeleteAll() { Values().Clear(); Save(); }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in Values()) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(path, lines);
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get { return Host.loadedScene; } }
        public static void LoadLevel(string name) { Host.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Host.LoadSceneAsync(name); }
        public static void Quit()
        {
            if (Host.quit) return;
            Host.Print("quit");
            Host.quit = true;
            PlayerPrefs.Save();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Host: what Load(path) gives; a GameObject made here is a prefab.</summary>
        public static void Register(string path, Func<Object> maker) { makers[path] = maker; }
        internal static void Reset() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out Object obj) && makers.ContainsKey(path))
            {
                bool was = Host.building;
                Host.building = true;
                try { obj = makers[path](); }
                finally { Host.building = was; }
                if (obj is GameObject go) Host.MakePrefab(go);
                loaded[path] = obj;
            }
            return obj as T;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// This gives the first enabled camera on an active object in Host.Objects order, with no
        /// tag check, unlike Unity, which returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Objects())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.activeInHierarchy) return c;
                }
                return null;
            }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float x = (p.x / Screen.width * 2 - 1) * TanHalf * aspect;
            float y = (p.y / Screen.height * 2 - 1) * TanHalf;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float x = local.x / (local.z * TanHalf * aspect), y = local.y / (local.z * TanHalf);
            return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)] = color; }
        public Color GetPixel(int x, int y) { return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)]; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, spatialBlend, minDistance = 1;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, even after a non-looping clip would have
        /// ended, unlike Unity, where it turns false when playback finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            if (clip != null && !mute) Host.Print("sound: " + clip.name);
        }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null && !mute) Host.Print("sound: " + oneShot.name);
        }
    }
}
