/*
 * Recharge panel whose confirmation handlers clear the pending key and hide the panel through Menu
 * using its TweenAlpha.
 */
using UnityEngine;

/// <summary>
/// 促销充值界面
/// </summary>
public class PromotionInputCtl : MonoBehaviour
{
    private string keyDown = string.Empty;

    /// <summary>
    /// 取消充值: 清除未完成的购买
    /// </summary>
    public void CancelCharge()
    {
        keyDown = string.Empty;
    }

    public void Promotion_MidCharge_OK(EventBase eb)
    {
        Close();
    }

    public void Promotion_First_Charge_OK(EventBase eb)
    {
        Close();
    }

    void Close()
    {
        keyDown = string.Empty;
        Menu._instance.ShowLayer(GetComponent<TweenAlpha>(), false);
    }
}
