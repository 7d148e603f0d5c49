// Stand-in for the Unity 4 engine (UnityEngine): the static services src calls. Time (simulated),
// Input (set by the host between frames), Application, Screen (a fixed portrait size), PlayerPrefs
// (kept in a file), Resources (reading Assets/Resources), Debug, WWW (a real HTTP GET, sent to the
// server that the WWW_SERVER setting names), Social (a sign-in stand-in whose boards are kept in a
// file), the inspector attributes and the legacy GUI, which draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        static float s_levelStart;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedDeltaTime { get; set; }
        public static float timeSinceLevelLoad { get { return time - s_levelStart; } }

        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void LevelLoaded() { s_levelStart = time; }
        internal static void Reset() { time = 0; deltaTime = 0; s_levelStart = 0; fixedDeltaTime = 0.02f; }
    }

    /// <summary>
    /// Only the names match Unity. The numbers behind them differ (Unity has Escape as 27 and A as
    /// 97), so a key stored or cast as an int does not carry over.
    /// </summary>
    public enum KeyCode { None, Escape, A, B, C, D, E, F, G, H, J, M, N, O, Q, R, S, T, V, W, X, Z }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static readonly List<Touch> s_touches = new List<Touch>();
        static bool s_mouseUp;

        /// <summary>The host presses or releases a key; a release is seen by GetKeyUp for one frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_down.Add(key);
            else if (s_down.Remove(key)) s_up.Add(key);
        }

        /// <summary>The host puts a finger at screen coordinates, or lifts it (null); lifting is seen as a mouse-button-up for one frame.</summary>
        public static void SetTouch(Vector2? position)
        {
            if (position == null && s_touches.Count > 0) s_mouseUp = true;
            s_touches.Clear();
            if (position != null) s_touches.Add(new Touch { position = position.Value });
        }

        internal static void EndFrame() { s_up.Clear(); s_mouseUp = false; }
        internal static void Reset() { s_down.Clear(); s_up.Clear(); s_touches.Clear(); s_mouseUp = false; }

        public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_mouseUp; }
        /// <summary>
        /// GetAxis always gives 0 and GetButtonDown always gives false, so no axis or button input
        /// ever reaches the game. An undefined name does not throw here, as it does in Unity.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, Android, IPhonePlayer, LinuxPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; }
        public static string streamingAssetsPath { get { return Path.Combine(Resources.Root, "..", "StreamingAssets"); } }

        /// <summary>Reachable when the WWW_SERVER setting names a server to send requests to.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return string.IsNullOrEmpty(Environment.GetEnvironmentVariable(WWW.ServerSetting))
                    ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.LoadLevelAsync(levelName); }
        public static void Quit() { Engine.Quit(); }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.GetHashCode().ToString("x8"); } }
    }

    /// <summary>Kept in a JSON file: the PLAYERPREFS_FILE setting, or playerprefs.json in the working directory.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_path;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                if (string.IsNullOrEmpty(path)) path = "playerprefs.json";
                if (s_values == null || path != s_path)
                {
                    s_path = path;
                    s_values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        /// <summary>
        /// Every set writes the whole file at once. Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() { File.WriteAllText(s_path ?? "playerprefs.json", JsonSerializer.Serialize(Values)); }
        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml" };
        static string s_root;

        /// <summary>Assets/Resources: the UNITY_RESOURCES setting, or the nearest one above the program or the working directory.</summary>
        internal static string Root
        {
            get
            {
                if (s_root != null) return s_root;
                s_root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); s_root == null && d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
                            s_root = Path.Combine(d.FullName, "Assets", "Resources");
                return s_root ?? (s_root = Path.Combine("Assets", "Resources"));
            }
        }

        public static Object Load(string path)
        {
            Object asset;
            if (s_cache.TryGetValue(path, out asset)) return asset;
            string file = Path.Combine(Root, path);
            foreach (string ext in s_textExtensions)
                if (File.Exists(file + ext)) asset = new TextAsset { name = Path.GetFileName(path), m_text = File.ReadAllText(file + ext) };
            if (File.Exists(file + ".prefab"))
            {
                asset = Views.LoadView(File.ReadAllText(file + ".prefab"));
                asset.name = Path.GetFileName(path);
            }
            if (File.Exists(file + ".asset")) asset = Views.LoadAsset(Path.GetFileName(path), File.ReadAllText(file + ".asset"));
            // Unity returns null silently for a missing asset. Here a warning is logged and the
            // null is cached, so a file added later under the same path is still not found.
            if (asset == null) Debug.LogWarning("Resources.Load: nothing at " + path);
            s_cache[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            if (asset is GameObject && typeof(Component).IsAssignableFrom(typeof(T)))
                return ((GameObject)asset).GetComponent(typeof(T)) as T;
            return asset as T;
        }

        /// <summary>
        /// This does nothing: the asset stays in the cache and Load keeps returning the same
        /// object, whereas Unity frees it.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>
    /// A real HTTP GET. Every request goes to the server that the WWW_SERVER setting names, with
    /// the URL's host and path as the request path, so https://host/a.txt asks for
    /// SERVER/host/a.txt; with no server set it fails at once, as with no network. The request runs
    /// beside the frames; while one is in flight the engine paces its frames to real time.
    /// </summary>
    public sealed class WWW
    {
        internal const string ServerSetting = "WWW_SERVER";
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static int s_inFlight;
        readonly Task m_task = Task.CompletedTask;
        string m_error = "Cannot resolve destination host";

        public WWW(string url)
        {
            string server = Environment.GetEnvironmentVariable(ServerSetting);
            if (string.IsNullOrEmpty(server)) return;
            Uri uri = new Uri(url);
            m_error = null;
            System.Threading.Interlocked.Increment(ref s_inFlight);
            m_task = Fetch(server.TrimEnd('/') + "/" + uri.Host + uri.AbsolutePath);
        }

        /// <summary>Whether any request is still running.</summary>
        internal static bool InFlight { get { return System.Threading.Volatile.Read(ref s_inFlight) > 0; } }

        async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.GetAsync(url))
                {
                    foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref s_inFlight);
            }
        }

        public bool isDone { get { return m_task.IsCompleted; } }
        public string error { get { return isDone ? m_error : null; } }
        public string text { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
    }

    /// <summary>The sign-in service: signing in succeeds with the network and fails without it; its
    /// one player is this device's, and each board keeps its best score, in
    /// the file that the LEADERBOARD_FILE setting names (leaderboard.json in the working directory
    /// by default), as the service's server keeps it across starts. As with the real service,
    /// answers come in a later frame.</summary>
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id { get { return "local"; } }
            public void Authenticate(Action<bool> callback)
            {
                Engine.Later(() => { authenticated = Application.internetReachability != NetworkReachability.NotReachable; callback(authenticated); });
            }
        }

        class Score : IScore
        {
            public long value { get; set; }
            public string userID { get { return s_user.id; } }
        }

        static LocalUser s_user = new LocalUser();

        static string BoardsFile
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("LEADERBOARD_FILE");
                return string.IsNullOrEmpty(path) ? "leaderboard.json" : path;
            }
        }

        static Dictionary<string, long> Boards
        {
            get
            {
                return File.Exists(BoardsFile)
                    ? JsonSerializer.Deserialize<Dictionary<string, long>>(File.ReadAllText(BoardsFile))
                    : new Dictionary<string, long>();
            }
        }

        internal static void Reset() { s_user = new LocalUser(); }

        public static ILocalUser localUser { get { return s_user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Dictionary<string, long> boards = Boards;
            long best;
            if (!boards.TryGetValue(board, out best) || score > best) boards[board] = score;
            File.WriteAllText(BoardsFile, JsonSerializer.Serialize(boards));
            Engine.Later(() => callback(true));
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            long best;
            IScore[] scores = Boards.TryGetValue(leaderboardID, out best) ? new IScore[] { new Score { value = best } } : new IScore[0];
            Engine.Later(() => callback(scores));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // Achievement progress is not kept anywhere: it is only logged, and the callback
            // always gets true.
            Debug.Log("Social: achievement " + achievementID + " " + progress + "%");
            Engine.Later(() => callback(true));
        }

        public static void ShowLeaderboardUI()
        {
            // No leaderboard screen appears; each board's best score is written to the console
            // instead.
            Dictionary<string, long> boards = Boards;
            foreach (KeyValuePair<string, long> b in boards) Debug.Log("Leaderboard " + b.Key + ": " + b.Value);
            if (boards.Count == 0) Debug.Log("Leaderboard: no scores");
        }

        public static void ShowAchievementsUI() { Debug.Log("Social: achievements"); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public class GUILayoutOption { }

    public class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
    }

    public class GUILayout
    {
        /// <summary>
        /// No click is ever reported, so code behind a button never runs, and nothing is drawn.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; set; }
        string userID { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
    }
}
