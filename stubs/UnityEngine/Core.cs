// Stand-in for the Unity engine (not the real engine): logging, time, maths, input, application,
// player prefs, resources and the web request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always the fixed frame step here, unlike Unity, where it is the measured time of the
        /// last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.Step; } }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) { return _random.Next(min, max); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled = true;
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data");
        public static string identifier = "com.example.picturebook";
        /// <summary>
        /// Always LinuxPlayer here, whatever the machine, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Only logs the address here, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application quit");
            // The process keeps running here, unlike Unity; the flag only makes Engine.Run stop
            // before its next frame.
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Builds the registered scene at once and returns a finished operation, unlike Unity,
        /// which loads over later frames; an unregistered name throws here.
        /// </summary>
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadScene(name); }
    }

    /// <summary>Kept in prefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _file;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (_file != file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Parses whatever string is stored, so a non-numeric value throws here, unlike Unity,
            // where a key saved as another type gives the default.
            return HasKey(key) ? int.Parse(Values[key]) : defaultValue;
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(_file, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        /// <summary>Reads the size from PNG or JPEG bytes; null for anything else.</summary>
        internal static Texture2D FromBytes(byte[] b, string name)
        {
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return new Texture2D { name = name, width = BigEndian(b, 16, 4), height = BigEndian(b, 20, 4) };
            if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8)
            {
                for (int i = 2; i + 8 < b.Length; i += 2 + BigEndian(b, i + 2, 2))
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC2)
                        return new Texture2D { name = name, height = BigEndian(b, i + 5, 2), width = BigEndian(b, i + 7, 2) };
            }
            return null;
        }

        static int BigEndian(byte[] b, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | b[at + i];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    /// <summary>Assets come from the Resources folder beside the program: .json/.txt, .png, .wav.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (_cache.TryGetValue(path, out asset)) return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (Directory.Exists(dir))
            {
                foreach (var file in Directory.GetFiles(dir, name + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(file) != name) continue;
                    string ext = Path.GetExtension(file);
                    if (ext == ".json" || ext == ".txt") asset = new TextAsset { text = File.ReadAllText(file) };
                    else if (ext == ".wav") asset = AudioClip.FromWav(File.ReadAllBytes(file));
                    else if (ext == ".png")
                    {
                        var texture = Texture2D.FromBytes(File.ReadAllBytes(file), name);
                        asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                    if (asset != null) asset.name = name;
                }
            }
            _cache[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    /// <summary>A real HTTP GET, made at once; the yield on it resumes on the next frame.</summary>
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly byte[] _bytes;

        public WWW(string url, byte[] postData = null, Dictionary<string, string> headers = null)
        {
            try
            {
                // Always a GET here, with postData ignored, unlike Unity, which sends a POST when
                // postData is given.
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (headers != null)
                    foreach (var header in headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                var response = _client.Send(request);
                _bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            texture = _bytes == null ? null : Texture2D.FromBytes(_bytes, Path.GetFileNameWithoutExtension(url));
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public string text { get { return _bytes == null ? null : System.Text.Encoding.UTF8.GetString(_bytes); } }
        public Texture2D texture { get; private set; }
    }
}
