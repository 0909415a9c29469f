// 替身: NGUI 控件库 (全局命名空间, 与 NGUI 相同)。补间动画: 没有渲染器, PlayForward 立即到终值, PlayReverse 立即回到起始值。
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public abstract void PlayForward();

    public abstract void PlayReverse();

    /// <summary>
    /// Always sets from, whereas NGUI after PlayReverse resets to the end value.
    /// </summary>
    public void ResetToBeginning() => PlayReverse();
}

public class TweenAlpha : UITweener
{
    public float from = 0f;
    public float to = 1f;
    public float value = 1f;

    public override void PlayForward() => value = to;

    public override void PlayReverse() => value = from;
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public Vector3 value;

    public override void PlayForward() => value = to;

    public override void PlayReverse() => value = from;
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public Vector3 value = Vector3.one;

    public override void PlayForward() => value = to;

    public override void PlayReverse() => value = from;
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public Quaternion value = Quaternion.identity;

    public override void PlayForward() => value = Quaternion.Euler(to);

    public override void PlayReverse() => value = Quaternion.Euler(from);
}
