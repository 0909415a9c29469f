// 替身: NGUI 控件库 (全局命名空间, 与 NGUI 相同)。只含游戏脚本调用的成员; 没有渲染器, 控件只保存它们的值。
using UnityEngine;

/// <summary>
/// Holds widget values as plain fields, with no rendering or layout.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    /// <summary>上一级控件: 父物体上的控件 (父物体没有就给它一个 UIWidget)</summary>
    public UIRect parent => transform.parent == null ? null : transform.parent.GetComponent<UIWidget>();
}

public class UIWidget : UIRect
{
    public Color color = new Color(1, 1, 1);

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Vector2 localSize = new Vector2(100, 100);
}

public class UILabel : UIWidget
{
    string mText = string.Empty;

    /// <summary>文本, 从不为 null (设为 null 得到 "")</summary>
    public string text
    {
        get { return mText; }
        set { mText = value ?? string.Empty; }
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both
    }

    public Flip flip = Flip.Nothing;
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName = string.Empty;
}

public class UIToggle : UIWidget
{
    public bool startsActive;
    bool? mValue;

    public bool value
    {
        get { return mValue ?? startsActive; }
        set { mValue = value; }
    }
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

public class UISlider : UIWidget
{
    public float value;
}

public class UIKeyNavigation : MonoBehaviour
{
}

public class UIPanel : UIRect
{
    /// <summary>
    /// Always 1280 by 720, where NGUI reports the panel's actual clipped or screen size.
    /// </summary>
    public Vector2 GetViewSize() => new Vector2(1280, 720);
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom
    }

    public Movement movement = Movement.Horizontal;
}

public static class NGUITools
{
    public static bool GetActive(Behaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;

    public static bool GetActive(GameObject go) => go && go.activeInHierarchy;
}
