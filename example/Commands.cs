// 宿主的部分: 玩家输入的命令 (click, select, back, key, axis, wait, show, pause, quit) 与帧的推进。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Turns typed commands into simulated player input and advances the hosted game one frame at a
    /// time. Execute parses one line. click, select and back find an object through Resolve and
    /// Active, then call scripts on it or above it through CallUpwards. key and axis only queue
    /// input. Step hands the queued keysDown, keysUp and axes to Host and starts fresh collections.
    /// Program.Main reads WaitUntil, which the wait command sets, before it takes the next command.
    /// </summary>
    public static class Commands
    {
        static List<KeyCode> keysDown = new List<KeyCode>();
        static List<KeyCode> keysUp = new List<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool paused;

        /// <summary>命令要等到这个游戏时间 (wait)</summary>
        public static float WaitUntil { get; private set; }

        /// <summary>从登录场景开始</summary>
        public static void Start()
        {
            Host.Reset();
            Host.SceneBuilder = Scenes.Build;
            Application.LoadLevel("Login");
            WaitUntil = 0;
        }

        /// <summary>推进一帧, 送入上一条命令按下的键</summary>
        public static void Step(float deltaTime)
        {
            // Swapping in fresh collections gives each frame exactly the input queued since the
            // previous Step. Example: after key Space, frame 1 gets down [Space] and up [], frame
            // 2 gets down [] and up [Space], and frame 3 gets neither. Axis values likewise last
            // for one frame.
            List<KeyCode> down = keysDown;
            keysDown = new List<KeyCode>();
            Dictionary<string, float> axisValues = axes;
            axes = new Dictionary<string, float>();
            Host.Step(deltaTime, down, keysUp, axisValues);
            keysUp = down;
        }

        public static void Execute(string line)
        {
            // Only the first space splits, so click LoginMgr/Enter/Password gives command click
            // and the whole path as its argument; command names are case-sensitive.
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "click":
                    Click(arg);
                    break;
                case "select":
                    Select(arg);
                    break;
                case "back":
                    if (UICamera.selectedObject == null)
                    {
                        Console.WriteLine("nothing is selected");
                    }
                    else
                    {
                        CallUpwards(UICamera.selectedObject, "CloseDown");
                    }
                    break;
                case "key":
                    // Key names ignore case, so key space queues KeyCode.Space; an unknown name
                    // makes Enum.Parse throw.
                    keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    break;
                case "axis":
                    string[] axis = arg.Split(' ');
                    axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
                    break;
                case "wait":
                    // At Time.time 10, wait 2.5 sets WaitUntil to 12.5; frames keep running, but
                    // Program.Main reads no further command until then.
                    WaitUntil = Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
                    break;
                case "show":
                    // Printed paths have the form Resolve accepts, so they can be passed to click
                    // or select.
                    foreach (GameObject root in Host.Roots)
                    {
                        Show(root.transform, root.name);
                    }
                    break;
                case "pause":
                    paused = !paused;
                    Host.Pause(paused);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                // Blank or all-space lines do nothing instead of printing the help text.
                case "":
                    break;
                default:
                    Console.WriteLine("commands: click PATH, select PATH, back, key KEYCODE, axis NAME VALUE, wait SECONDS, show, pause, quit");
                    break;
            }
        }

        /// <summary>路径的第一段是根物体; 其余的按 Transform.Find 找 (场景没写出来的按钮按名字补上)</summary>
        public static GameObject Resolve(string path)
        {
            string[] parts = path.Trim('/').Split('/', 2);
            foreach (GameObject root in Host.Roots)
            {
                // Inactive roots are skipped, so the first active root with that name wins; with
                // no match the result is null.
                if (root.name == parts[0] && root.activeInHierarchy)
                {
                    // Transform.Find creates missing children, so once a root matches the result
                    // is never null; Active then checks that the object is showing.
                    return parts.Length == 1 ? root : root.transform.Find(parts[1]).gameObject;
                }
            }
            return null;
        }

        static GameObject Active(string path)
        {
            GameObject go = Resolve(path);
            if (go == null || !go.activeInHierarchy)
            {
                Console.WriteLine(path + " is not showing");
                return null;
            }
            return go;
        }

        // 选中物体, 设 UIButton.current, 执行它的 onClick; 没有就调用上面最近的脚本的 OnClickEvent
        static void Click(string path)
        {
            GameObject go = Active(path);
            if (go == null)
            {
                return;
            }
            UICamera.selectedObject = go;
            //复选框被点击时切换 (NGUI 的 UIToggle.OnClick)
            foreach (UIToggle toggle in go.GetComponents<UIToggle>())
            {
                // Toggles flip before the handlers run, so the handlers read the new value.
                toggle.value = !toggle.value;
            }
            UIButton button = go.GetComponent<UIButton>();
            UIButton.current = button;
            try
            {
                // OnClickEvent on a script above is the fallback only when onClick holds no
                // delegates.
                if (button.onClick.Count > 0)
                {
                    EventDelegate.Execute(button.onClick);
                }
                else
                {
                    CallUpwards(go, "OnClickEvent");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[error] " + ex);
            }
            // This runs after the catch, so current is reset even when a handler threw.
            UIButton.current = null;
        }

        static void Select(string path)
        {
            GameObject go = Active(path);
            if (go == null)
            {
                return;
            }
            UICamera.selectedObject = go;
            // OnSelectEvent is tried only when no script above has ScrollValue; neither search
            // reports a miss.
            if (!CallUpwards(go, "ScrollValue", false))
            {
                CallUpwards(go, "OnSelectEvent", false);
            }
        }

        static bool CallUpwards(GameObject go, string method, bool report = true)
        {
            // Searches from the object up to its root, checking each object's components in order;
            // only the first parameterless method with this name, public or not, is called.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(mb, null);
                        }
                        catch (TargetInvocationException ex)
                        {
                            Console.WriteLine("[error] " + ex.InnerException);
                        }
                        // A method that threw still counts as found, so callers such as Select try
                        // no fallback.
                        return true;
                    }
                }
            }
            if (report)
            {
                Console.WriteLine("no script above " + go.name + " has " + method);
            }
            return false;
        }

        static void Show(Transform t, string path)
        {
            // A hidden object skips its whole subtree.
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (UILabel label in t.gameObject.GetComponents<UILabel>())
            {
                if (label.enabled && label.text != string.Empty)
                {
                    // Newlines become spaces so each label prints on one line.
                    Console.WriteLine(path + " = " + label.text.Replace("\n", " "));
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
            }
        }
    }
}
