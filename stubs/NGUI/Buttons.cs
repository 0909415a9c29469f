// 替身: NGUI 控件库 (全局命名空间, 与 NGUI 相同)。按钮, 事件委托, 界面摄像机 (当前选中的物体与操控方式)。
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps NGUI's click delegate lists, the current button and the selected object as plain fields.
/// </summary>
public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    EventDelegate(Callback callback)
    {
        this.callback = callback;
    }

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        if (!list.Exists(d => d.callback == callback))
        {
            list.Add(new EventDelegate(callback));
        }
    }

    public static void Remove(List<EventDelegate> list, Callback callback) => list.RemoveAll(d => d.callback == callback);

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.callback();
        }
    }
}

public class UIButton : MonoBehaviour
{
    /// <summary>正在触发 onClick 的按钮</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = new Color(1, 1, 1);
    public Color hover = new Color(1, 1, 1);

    bool mEnabled = true;

    public bool isEnabled
    {
        get { return enabled && mEnabled; }
        set { mEnabled = value; }
    }
}

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller
    }

    public static ControlScheme currentScheme = ControlScheme.Mouse;

    /// <summary>当前选中 (手柄焦点所在) 的物体</summary>
    public static GameObject selectedObject;

    static Camera camera;

    public static Camera mainCamera
    {
        get
        {
            if (camera == null)
            {
                // Creates a camera object on first use, where NGUI returns the camera of an
                // existing UICamera, which can be null.
                camera = new GameObject("UI Camera").AddComponent<Camera>();
            }
            return camera;
        }
    }
}
