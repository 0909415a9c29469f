// 替身: Unity 引擎 (UnityEngine)。这里没有声卡, 渲染器和应用商店: 声音只记下并打印, 动画是空白占位,
// AndroidJavaObject 只代替商店的 doPay, 它回答"未付款"; 只有测试自己的调用能让它回答已付款。
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints sound names instead of playing audio, and answers store payments itself.
    /// </summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }

        public void Play() => Record(clip);

        public void PlayOneShot(AudioClip clip) => Record(clip);

        void Record(AudioClip played)
        {
            if (played != null)
            {
                Console.WriteLine("[sound] " + played.name);
            }
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Always 0, where Unity gives the clip's length in seconds.
        /// </summary>
        public float length => 0f;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; } = new AnimationClip { name = "placeholder" };
    }

    public class Camera : Behaviour
    {
    }

    public class AndroidJavaObject : IDisposable
    {
        static bool answerPaid;

        /// <summary>只供测试: 让商店替身回答已付款</summary>
        public static void StoreAnswersPaid(bool paid) => answerPaid = paid;

        /// <summary>
        /// Ignores fieldName and returns a new object, where Unity reads the named static Java
        /// field.
        /// </summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() => new T();

        /// <summary>
        /// currentActivity.Call("doPay", uid, title, amount, callbackObjectName): 商店在下一帧把结果以
        /// messgae 发给名为 callbackObjectName 的物体
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            if (methodName != "doPay")
            {
                return;
            }
            string title = args[1].ToString();
            string target = args[args.Length - 1].ToString();
            string answer = answerPaid
                ? "success ChargeType_Diamond totalNum_" + title.Substring(title.LastIndexOf('x') + 1)
                : "cancel ChargeType_Diamond";
            Host.Post(() =>
            {
                foreach (GameObject root in Host.Roots)
                {
                    if (root.name == target)
                    {
                        root.SendMessage("messgae", answer);
                    }
                }
            });
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
