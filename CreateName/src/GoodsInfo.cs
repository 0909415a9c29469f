/*
 * Fades out and hides the enclosing shop window only when this tab is selected, then sends
 * ShopingWindow up the hierarchy.
 */
using UnityEngine;

public class GoodsInfo : MonoBehaviour
{
    TabType tab;

    void Awake()
    {
        tab = GetComponent<TabType>();
    }
    void OnClickEvent()
    {

    }

    void CloseDown()
    {
        if (!tab.isSelect)
        {
            return;
        }
        Transform parent = transform.parent.parent;
        parent.GetComponent<TweenAlpha>().PlayReverse();
        // The 0.3 s delay lets the reverse alpha tween play before CloseWindow deactivates the
        // grandparent.
        Invoke("CloseWindow", 0.3f);
    }
    void CloseWindow()
    {
        transform.parent.parent.gameObject.SetActive(false);
        SendMessageUpwards("ShopingWindow");
    }
}
