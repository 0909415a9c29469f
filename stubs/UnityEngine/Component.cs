// 替身: Unity 引擎 (UnityEngine)。组件, 脚本 (MonoBehaviour) 的协程与 Invoke, 以及 Transform 层级。
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's Component, MonoBehaviour and Transform APIs. Messages, coroutines and delayed
    /// invokes are passed to Host, and the hierarchy is kept in child lists.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
            internal set { go = value; }
        }

        public Transform transform => go.transform;

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName, null);

        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

        public void SendMessageUpwards(string methodName) => go.SendMessageUpwards(methodName, null);

        public void SendMessageUpwards(string methodName, object value) => go.SendMessageUpwards(methodName, value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy)
                {
                    Host.Call(mb, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, methodName, value), methodName);
        }

        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, methodName);

        public void StopAllCoroutines() => Host.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time });

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform(GameObject owner)
        {
            go = owner;
        }

        public Transform parent
        {
            get { return parentTransform; }
            // localPosition is left as it is, whereas Unity's parent setter keeps the world
            // position and changes localPosition.
            set
            {
                bool was = go.activeInHierarchy;
                SetParentRaw(value);
                if (was != go.activeInHierarchy)
                {
                    Host.Activate(go, !was);
                }
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Host.roots.Remove(go);
            }
            parentTransform = value;
            if (value != null)
            {
                value.children.Add(this);
            }
            else
            {
                Host.roots.Add(go);
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// 按路径找子物体; 场景没有写出来, 缺的子物体按名字补上
        /// </summary>
        public Transform Find(string path)
        {
            // Missing children are created rather than returning null as Unity does; for example,
            // Find("A/B") on an empty object builds both A and B.
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.children.Find(c => c.name == part);
                if (next == null)
                {
                    GameObject child = new GameObject(part);
                    child.transform.SetParentRaw(t);
                    next = child.transform;
                }
                t = next;
            }
            return t;
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>
        /// Read-only here; Unity's position can also be set.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return localPosition;
                }
                return parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) + parentTransform.position;
            }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    }
}
