// Stand-in for the Unity engine's input, saved preferences, resources, scenes, navigation, audio,
// animation and video modules: records of their state, nothing drawn or heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Each set writes the whole file at once, while Unity keeps changes in memory and writes them
    /// to disk on Save or when the application quits.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> heldLastFrame = new HashSet<string>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !heldLastFrame.Contains(buttonName);

        // Setters for the host.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void SetButton(string buttonName, bool down)
        {
            if (down) held.Add(buttonName);
            else held.Remove(buttonName);
        }

        internal static void EndFrame() => heldLastFrame = new HashSet<string>(held);
    }

    // Kept in a file in the working folder, so the ranking lasts between runs.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FileName)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue("i:" + key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue) => Values.TryGetValue("s:" + key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values["i:" + key] = value.ToString(CultureInfo.InvariantCulture);
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values["s:" + key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FileName, JsonSerializer.Serialize(Values));

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // A ScriptableObject is read from Assets/Resources/<path>.asset, a text file of
        // "Field: value" lines; a prefab is what the host registered under that path.
        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out var found)) return found as T;
            string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".asset");
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file)) return null;
            var asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileName(path);
            foreach (var line in File.ReadAllLines(file))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                FieldInfo f = typeof(T).GetField(line.Substring(0, colon).Trim(), BindingFlags.Instance | BindingFlags.Public);
                if (f != null) f.SetValue(asset, Convert.ChangeType(line.Substring(colon + 1).Trim(), f.FieldType, CultureInfo.InvariantCulture));
            }
            return (T)(loaded[path] = asset);
        }

        // For the host: a prefab it built, kept out of the scene as an asset.
        public static void Register(string path, GameObject prefab)
        {
            MarkAsset(prefab);
            loaded[path] = prefab;
        }

        static void MarkAsset(GameObject go)
        {
            go.asset = true;
            World.objects.Remove(go);
            foreach (var child in go.transform.children) MarkAsset(child.gameObject);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing ever turns isPlaying back to false, and Play sets it even with no clip. In Unity
        /// it goes false once the clip ends or Stop is called.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class TrailRenderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Clear is empty here, while in Unity it removes every point of the trail drawn so far.
        /// </summary>
        public void Clear() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        // The active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }
    }

    public static class RectTransformUtility
    {
        // A 1920 x 1080 screen with a vertical field of view of 60 degrees.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 local = cam.transform.InverseTransformPoint(worldPoint);
            float focal = 540f / Mathf.Tan(30 * Mathf.Deg2Rad);
            float depth = Math.Abs(local.z) < 1e-4f ? 1e-4f : local.z;
            return new Vector2(960 + local.x / depth * focal, 540 + local.y / depth * focal);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static Action<string> builder;
        static string[] buildOrder = new string[0];
        static string pending;

        // For the host: its scene builder and the build order.
        public static void SetBuilder(Action<string> sceneBuilder, params string[] scenesInBuildOrder)
        {
            builder = sceneBuilder;
            buildOrder = scenesInBuildOrder;
        }

        // The scene is swapped at the start of the next frame.
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static void LoadScene(int sceneBuildIndex) => pending = buildOrder[sceneBuildIndex];

        internal static void LoadPending()
        {
            if (pending == null) return;
            string scene = pending;
            pending = null;
            World.Clear();
            builder?.Invoke(scene);
        }
    }
}

namespace UnityEngine.AI
{
    // Goes straight toward its destination on the ground plane: an open plane, every path complete.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120;
        public bool isStopped;
        public bool updateRotation = true;
        Vector3? destination;
        /// <summary>
        /// This is always false in this stub, because a destination is taken at once. In Unity it
        /// stays true while a requested path is still being computed.
        /// </summary>
        public bool pathPending => false;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal static void StepAll()
        {
            foreach (var go in World.objects.ToArray())
            {
                var agent = go.GetComponent<NavMeshAgent>();
                if (agent == null || !agent.enabled || !go.activeInHierarchy) continue;
                Vector3 p = go.transform.position;
                p.y = 0;
                if (agent.destination.HasValue && !agent.isStopped)
                {
                    Vector3 way = agent.destination.Value - p;
                    way.y = 0;
                    float step = Math.Min(agent.speed * Time.deltaTime, way.magnitude);
                    if (step > 0)
                    {
                        p += way.normalized * step;
                        // The agent faces the way at once and angularSpeed is never read, unlike
                        // Unity, which turns it at most angularSpeed degrees a second.
                        if (agent.updateRotation) go.transform.rotation = Quaternion.LookRotation(way, Vector3.up);
                    }
                }
                go.transform.position = p;
            }
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
    }
}
