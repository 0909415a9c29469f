using UnityEngine;

/// <summary>
/// 标记答题按钮
/// </summary>
public class ButtonType : MonoBehaviour
{
}

/// <summary>
/// 题目委托
/// </summary>
public delegate void SubjectDelegate();
