// 替身: Unity 引擎 (UnityEngine)。Unity 是整个引擎, 这里不重写它, 只给游戏脚本调用的成员一个能跑的替身。
// Object / GameObject: 按名字组成的层级, 激活与销毁, 复制 (Instantiate)。
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Unity defers Destroy until the end of the current frame, so the object still tests
        /// non-null until then. This stub destroys at once, so the object compares equal to null
        /// right after the call. Passing a Transform does nothing here, while Unity logs an error
        /// that a Transform cannot be destroyed.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                Host.DestroyObject(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Host.DestroyComponent(c);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (Object o in map.Values)
            {
                if (o is Component c && !(c is Transform))
                {
                    Remap(c, map);
                }
            }
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (copy.activeSelf)
            {
                Host.Activate(copy, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Unity adds a "(Clone)" suffix to the name of the top clone. Here every copy, root
            // included, keeps the source name unchanged.
            GameObject copy = new GameObject(source.name);
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour mb)
                {
                    mb.awoken = false;
                    mb.started = false;
                    Host.behaviours.Add(mb);
                }
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentRaw(copy.transform);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
            }
            return copy;
        }

        // 指向被复制树内部的字段改为指向副本
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object v && map.TryGetValue(v, out Object mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
            components.Add(transform);
            Host.roots.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy => activeSelfFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Animation animation => GetComponent<Animation>();

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy)
            {
                Host.Activate(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Host.FillFields(mb);
                Host.behaviours.Add(mb);
                if (activeInHierarchy)
                {
                    Host.Awaken(mb);
                }
            }
            return c;
        }

        /// <summary>
        /// 场景没有写出来: 替身类型 (控件, 动画, 音源...) 缺了就加上; 项目脚本缺了返回 null
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            if (Host.IsStandIn(typeof(T)) && !typeof(T).IsAbstract && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Host.Call(mb, methodName, value);
                }
            }
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                t.gameObject.SendMessage(methodName, value);
            }
        }
    }
}
