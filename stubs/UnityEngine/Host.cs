// 替身: Unity 引擎 (UnityEngine)。引擎的帧循环: 宿主程序 (example/ 或测试) 用它一帧一帧地推进,
// 并在 Application.LoadLevel 要求时搭建场景。Unity 里这部分由引擎本身完成, 脚本不会调用它。
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat = -1;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingLevel;
        static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
        static volatile bool quit;

        /// <summary>宿主搭建 Application.LoadLevel 所要的场景</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Application.Quit 之后为 true</summary>
        public static bool QuitRequested => quit;

        public static int frameCount { get; private set; }

        /// <summary>当前所有根物体</summary>
        public static GameObject[] Roots => roots.ToArray();

        /// <summary>在下一帧开始时于主线程执行 (可从任何线程调用)</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>
        /// 推进一帧: 时间, 本帧的输入, Start/Update, 协程, Invoke, 场景加载
        /// </summary>
        public static void Step(float deltaTime, ICollection<KeyCode> keysDown = null, ICollection<KeyCode> keysUp = null, IDictionary<string, float> axes = null)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.SetFrame(keysDown, keysUp, axes);
            while (posted.TryDequeue(out Action action))
            {
                Guard(action);
            }
            LoadPending();
            List<MonoBehaviour> live = behaviours.FindAll(Runs);
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    // In Unity, a Start that returns IEnumerator runs as a coroutine. Here Call
                    // builds the iterator and the result is dropped, so the body of such a Start
                    // never runs.
                    Call(mb, "Start", null);
                }
            }
            foreach (MonoBehaviour mb in live)
            {
                if (mb.started && Runs(mb))
                {
                    Call(mb, "Update", null);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready())
                {
                    Advance(c);
                }
            }
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i))
                {
                    continue;
                }
                if (i.repeat < 0)
                {
                    invokes.Remove(i);
                }
                else
                {
                    i.at += Math.Max(i.repeat, 0.0001f);
                }
                if (!i.owner.destroyed)
                {
                    Call(i.owner, i.method, null);
                }
            }
            LoadPending();
            Input.SetFrame(null, null, null);
        }

        /// <summary>切到后台/回到前台: 通知所有运行中的脚本</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.FindAll(Runs))
            {
                Call(mb, "OnApplicationPause", paused);
            }
        }

        /// <summary>测试之间清空引擎: 所有物体, 协程, 时间, 待加载的场景</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyObject(root);
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            while (posted.TryDequeue(out Action _))
            {
            }
            pendingLevel = null;
            pendingOperations.Clear();
            quit = false;
            Time.time = 0;
            frameCount = 0;
            Application.loadedLevelName = string.Empty;
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static void RequestQuit() => quit = true;

        internal static AsyncOperation RequestLoad(string level)
        {
            pendingLevel = level;
            AsyncOperation op = new AsyncOperation();
            pendingOperations.Add(op);
            return op;
        }

        static void LoadPending()
        {
            if (pendingLevel == null)
            {
                return;
            }
            string level = pendingLevel;
            pendingLevel = null;
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad)
                {
                    DestroyObject(root);
                }
            }
            Application.loadedLevelName = level;
            Guard(() => SceneBuilder?.Invoke(level));
            foreach (AsyncOperation op in pendingOperations)
            {
                op.isDone = true;
            }
            pendingOperations.Clear();
        }

        internal static bool IsStandIn(Type t)
        {
            string assembly = t.Assembly.GetName().Name;
            return assembly == "UnityEngine" || assembly == "NGUI";
        }

        /// <summary>
        /// 像 Unity 的检视面板那样填项目脚本里留空的公开字段: Object 类型取与字段同名的子物体 (不分大小写,
        /// 没有就建; 新建的 GameObject 是面板一类, 先不激活), [Serializable] 类给一个新实例
        /// </summary>
        internal static void FillFields(MonoBehaviour mb)
        {
            if (IsStandIn(mb.GetType()))
            {
                return;
            }
            foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                if (f.GetValue(mb) != null || f.IsDefined(typeof(HideInInspector)) || t.IsArray)
                {
                    continue;
                }
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    Transform child = mb.transform.children.Find(c => string.Equals(c.name, f.Name, StringComparison.OrdinalIgnoreCase));
                    if (child == null && (t == typeof(GameObject) || IsStandIn(t)))
                    {
                        GameObject created = new GameObject(f.Name);
                        created.activeSelfFlag = t != typeof(GameObject);
                        created.transform.SetParentRaw(mb.transform);
                        child = created.transform;
                    }
                    if (child != null)
                    {
                        f.SetValue(mb, t == typeof(GameObject) ? child.gameObject : (object)GetComponentOf(child.gameObject, t));
                    }
                }
                else if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    Object o = (Object)Activator.CreateInstance(t);
                    o.name = f.Name;
                    f.SetValue(mb, o);
                }
                else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute)) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(mb, Activator.CreateInstance(t));
                }
            }
        }

        static object GetComponentOf(GameObject go, Type t)
        {
            MethodInfo get = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(t);
            return get.Invoke(go, null);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable", null);
            }
        }

        /// <summary>物体在层级中变为激活/不激活: Awake, OnEnable / OnDisable, 停掉它的协程</summary>
        internal static void Activate(GameObject go, bool active)
        {
            if (active != go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                {
                    continue;
                }
                if (active)
                {
                    Awaken(mb);
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                }
                else
                {
                    if (mb.awoken && mb.enabled)
                    {
                        Call(mb, "OnDisable", null);
                    }
                    StopCoroutines(mb, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && active == go.activeInHierarchy)
                {
                    Activate(child.gameObject, active);
                }
            }
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                go.activeSelfFlag = false;
                Activate(go, false);
            }
            go.transform.SetParentRaw(null);
            roots.Remove(go);
            MarkDestroyed(go);
        }

        /// <summary>
        /// Unity sends OnDestroy to each destroyed script on the object and its children. This stub
        /// only flags them as destroyed and drops their coroutines and pending invokes, so
        /// OnDestroy is never called.
        /// </summary>
        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    behaviours.Remove(mb);
                    StopCoroutines(mb, null);
                    invokes.RemoveAll(i => i.owner == mb);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        /// <summary>
        /// When Unity destroys a script component, it calls OnDestroy after OnDisable. This stub
        /// calls only OnDisable.
        /// </summary>
        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, "OnDisable", null);
                }
                behaviours.Remove(mb);
                StopCoroutines(mb, null);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        /// <summary>按名字调用脚本的方法 (公开或私有, 0 或 1 个参数); 脚本抛出的异常像 Unity 一样记下并继续</summary>
        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return null;
            }
            object result = null;
            Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return result;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methods[(type, name)] = found;
                return found;
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.Wait(c.routine.Current);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner == owner && (methodName == null || c.methodName == methodName))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }
    }
}
