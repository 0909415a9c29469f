/*
 * Links payment results to the game. messgae receives a result string and finds the charge type by
 * substring. On success it sends the matching server message; on cancel it tells the open panel to
 * unlock its buttons. Server confirmations arrive as dispatcher events that are registered only
 * while this component is enabled. Each one updates GlobalConst.diamondTotal and is passed on to
 * the ShoppingDiamond or PromotionInputCtl child when that panel is active.
 */
using UnityEngine;
using GameProtocol.dto.item;
using GameProtocol.dto;
using GameProtocol.dto.charge;

public class ShopEvent : MonoBehaviour
{
    /// <summary>
    /// Kept across calls: a success string that matches no ChargeType token reuses the type from
    /// the previous call.
    /// </summary>
    ChargeType nowChargeType;
    void OnEnable()
    {
        // Paired with the removals in OnDisable, so the handlers fire only while this object is
        // enabled.
        EventDispatcher.Instance().RegistEventListener("ChargeDiamond", ChargeDiamond);
        EventDispatcher.Instance().RegistEventListener("Promotion_MidCharge_OK", Promotion_MidCharge_OK);
        EventDispatcher.Instance().RegistEventListener("Promotion_First_Charge_OK", Promotion_First_Charge_OK);
    }
    void OnDisable()
    {
        EventDispatcher.Instance().UnregistEventListener("ChargeDiamond", ChargeDiamond);
        EventDispatcher.Instance().UnregistEventListener("Promotion_MidCharge_OK", Promotion_MidCharge_OK);
        EventDispatcher.Instance().UnregistEventListener("Promotion_First_Charge_OK", Promotion_First_Charge_OK);
    }
    public void messgae(string str)
    {
        // Only strings containing success or cancel have any effect; other text is ignored.
        if (str.Contains("success"))
        {
            if (str.Contains("ChargeType_First_Charge"))
            {
                nowChargeType = ChargeType.FirstCharge;
            }
            else if (str.Contains("ChargeType_LowCharge"))
            {
                nowChargeType = ChargeType.LowCharge;
            }
            else if (str.Contains("ChargeType_MidCharge"))
            {
                nowChargeType = ChargeType.MiddleCharge;
            }
            else if (str.Contains("ChargeType_HighCharge"))
            {
                nowChargeType = ChargeType.HighCharge;
            }
            else if (str.Contains("ChargeType_Diamond"))
            {
                nowChargeType = ChargeType.DiamondCharge;
            }
            Debug.Log("--------- nowChargeType is ---------" + nowChargeType.ToString());
            switch (nowChargeType)
            {
                case ChargeType.FirstCharge:
                    // Each package maps to its own code, sent with GlobalConst.NowPlatformName.
                    PhotonConnect.GetInstance.MessageSend(1, 0, 18, GlobalConst.NowPlatformName);
                    break;
                case ChargeType.LowCharge:
                    PhotonConnect.GetInstance.MessageSend(1, 0, 22, GlobalConst.NowPlatformName);
                    break;
                case ChargeType.MiddleCharge:
                    PhotonConnect.GetInstance.MessageSend(1, 0, 24, GlobalConst.NowPlatformName);
                    break;
                case ChargeType.HighCharge:
                    PhotonConnect.GetInstance.MessageSend(1, 0, 26, GlobalConst.NowPlatformName);
                    break;
                case ChargeType.DiamondCharge:
                    string tempDiamond = string.Empty;
                    // The diamond amount comes from a totalNum_ token; if none matches, the amount
                    // stays empty and the message starts with |.
                    if (str.Contains("totalNum_10"))
                    {
                        tempDiamond = "10";
                    }
                    else if (str.Contains("totalNum_65"))
                    {
                        tempDiamond = "65";
                    }
                    else if (str.Contains("totalNum_180"))
                    {
                        tempDiamond = "180";
                    }
                    else if (str.Contains("totalNum_400"))
                    {
                        tempDiamond = "400";
                    }
                    else if (str.Contains("totalNum_800"))
                    {
                        tempDiamond = "800";
                    }
                    // Example: totalNum_65 with platform name P builds 65|P, which is passed
                    // through EncryptUtil.toBase64String before sending.
                    string zhuanMessage = tempDiamond + "|" + GlobalConst.NowPlatformName;
                    PhotonConnect.GetInstance.MessageSend(1, 0, 14, MLServer.Common.EncryptUtil.toBase64String(zhuanMessage));
                    break;
            }
        }
        else if (str.Contains("cancel"))
        {
            // Package cancels go to the Promotion panel and diamond cancels go to the Diamond
            // market, each only while that panel is active; for the market, CancelCharge clears
            // its keyDown lock.
            if (str.Contains("ChargeType_First_Charge") || str.Contains("ChargeType_LowCharge") || str.Contains("ChargeType_MidCharge") || str.Contains("ChargeType_HighCharge"))
            {
                if (transform.Find("Promotion").gameObject.activeSelf)
                {
                    transform.Find("Promotion").GetComponent<PromotionInputCtl>().CancelCharge();
                }
            }
            else if (str.Contains("ChargeType_Diamond"))
            {
                if (transform.Find("Menu/Shopping").gameObject.activeSelf)
                {
                    transform.Find("Menu/Shopping/Market/Diamond").GetComponent<ShoppingDiamond>().CancelCharge();
                }
            }
        }
    }


    /// <summary>
    /// The event value is parsed with int.Parse and stored as the new total, replacing the old one
    /// rather than adding to it; the market panel also receives the event when it is open.
    /// </summary>
    public void ChargeDiamond(EventBase eb)
    {
        Menu._instance.ShowMessage("购买成功！");
        string total = eb.eventValue.ToString();
        GlobalConst.diamondTotal = int.Parse(total);
        if (transform.Find("Menu/Shopping").gameObject.activeSelf)
        {
            transform.Find("Menu/Shopping/Market/Diamond").GetComponent<ShoppingDiamond>().ChargeDiamond(eb);
        }
    }

    /// <summary>
    /// Adds both the bonus and the charged amounts: a total of 100 with zsBonus 20 and zsCharge 60
    /// becomes 180. The message shows only while Menu is active, but the total is updated either
    /// way.
    /// </summary>
    public void Promotion_MidCharge_OK(EventBase eb)
    {
        if (transform.Find("Menu").gameObject.activeSelf)
        {
            Menu._instance.ShowMessage("购买成功！");
        }
        PromotionEntity pden = eb.eventValue as PromotionEntity;
        GlobalConst.diamondTotal = GlobalConst.diamondTotal + pden.zsBonus + pden.zsCharge;
        if (transform.Find("Promotion").gameObject.activeSelf)
        {
            transform.Find("Promotion").GetComponent<PromotionInputCtl>().Promotion_MidCharge_OK(eb);
        }
    }
    /// <summary>
    /// Same steps as Promotion_MidCharge_OK, except that the Promotion panel gets its first-charge
    /// handler.
    /// </summary>
    public void Promotion_First_Charge_OK(EventBase eb)
    {
        if (transform.Find("Menu").gameObject.activeSelf)
        {
            Menu._instance.ShowMessage("购买成功！");
        }
        PromotionEntity pden = eb.eventValue as PromotionEntity;
        GlobalConst.diamondTotal = GlobalConst.diamondTotal + pden.zsBonus + pden.zsCharge;
        if (transform.Find("Promotion").gameObject.activeSelf)
        {
            transform.Find("Promotion").GetComponent<PromotionInputCtl>().Promotion_First_Charge_OK(eb);
        }
    }

}
