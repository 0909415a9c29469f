// 替身: Unity 引擎 (UnityEngine)。时间, 输入, 应用与场景, 存档 (PlayerPrefs), 资源, 日志, 协程的等待, 网络请求 (WWW)。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        object waitOn;
        int frame;
        float resumeAt;

        internal void Wait(object current)
        {
            waitOn = current;
            frame = Host.frameCount;
            if (current is WaitForSeconds w)
            {
                resumeAt = Time.time + w.seconds;
            }
        }

        // yield return null/0 = 下一帧; WaitForSeconds; 另一个协程; WWW; AsyncOperation
        internal bool Ready()
        {
            if (frame >= Host.frameCount)
            {
                return false;
            }
            switch (waitOn)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeAt;
                case Coroutine c:
                    return c.done;
                case WWW www:
                    return www.isDone;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>由帧循环推进的时间, 测试可以快速走帧</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Always 0.02 and read-only in this stub, unlike Unity, where fixedDeltaTime starts at
        /// 0.02 but can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    /// <summary>每帧由宿主送入的按键与摇杆轴</summary>
    public static class Input
    {
        static ICollection<KeyCode> down = new KeyCode[0];
        static ICollection<KeyCode> up = new KeyCode[0];
        static IDictionary<string, float> axes = new Dictionary<string, float>();

        internal static void SetFrame(ICollection<KeyCode> keysDown, ICollection<KeyCode> keysUp, IDictionary<string, float> axisValues)
        {
            down = keysDown ?? new KeyCode[0];
            up = keysUp ?? new KeyCode[0];
            axes = axisValues ?? new Dictionary<string, float>();
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }

        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>存档目录, 来自设置 QUIZ_DATA_PATH (缺省为程序目录下的 persistent)</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("QUIZ_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "persistent");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>丢掉没有 DontDestroyOnLoad 的根物体, 由宿主搭建新场景 (本帧结束时)</summary>
        public static void LoadLevel(string name) => Host.RequestLoad(name);

        public static AsyncOperation LoadLevelAsync(string name) => Host.RequestLoad(name);

        public static void Quit() => Host.RequestQuit();
    }

    /// <summary>存档, 保存在 persistentDataPath 下的一个文件里</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Writes the whole store to disk on every call, unlike Unity, which keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }

        public override string ToString() => text;
    }

    /// <summary>从 CreateName/Resources (复制到程序目录的 Resources) 读文本资源</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(TextAsset));

        /// <summary>
        /// The type argument is ignored and the first file named name.* is returned as a TextAsset,
        /// unlike Unity, which loads an asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                return new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>真实的 HTTP 请求 (有表单时 POST, 否则 GET)</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool finished;

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }

        public bool isDone => finished;
        public float progress => finished ? 1f : 0f;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            Run(url, form);
        }

        async void Run(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finished = true;
        }
    }
}
