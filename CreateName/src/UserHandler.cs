/*
 * Handles user replies. The unlock count is stored and the level selection screen is shown. Prop,
 * boss and charge replies are passed on as named events through EventDispatcher.
 */
using GameProtocol;
using NetFrame.auto;
using UnityEngine;

/// <summary>
/// User process handler
/// 用户信息处理者
/// </summary>
public class UserHandler : IHandler
{
    public void MessageReceive(SocketModel model)
    {
        switch (model.command)
        {
            //解锁信息, 显示选关界面
            case UserProtocol.UNLOCK_INFO_SRES:
                Debug.Log("UNLOCK_INFO_SRES:" + model.message);
                // The unboxing cast throws if the message is not a boxed int, for example when it
                // is null.
                GlobalConst.isCanButton = (int)model.message;
                if (!Menu._instance.GetShow(Menu.UIType.SelectLevel))
                {
                    // Opens level selection only if it is not already showing. It replaces
                    // SelectOption when that screen is showing and PlayerBattle otherwise.
                    Menu._instance.ShowScene(Menu.UIType.SelectLevel, Menu._instance.GetShow(Menu.UIType.SelectOption) ? Menu.UIType.SelectOption : Menu.UIType.PlayerBattle);
                }
                Menu._instance.StopLoading();
                break;
            //道具信息
            case UserProtocol.GETPROPS_SRES:
                EventDispatcher.Instance().DispatchEvent("GetLevleGoldProp", model.message);
                break;
            //挑战关主
            case UserProtocol.GET_DEFEAT_LORD_SRES:
                Menu._instance.StopLoading();
                EventDispatcher.Instance().DispatchEvent("StartAction", model.message);
                break;
            //充值钻石
            case UserProtocol.CHARGE_SRES:
                EventDispatcher.Instance().DispatchEvent("ChargeDiamond", model.message);
                break;
            case UserProtocol.First_Charge_SRES:
                // These event names are the same as the handler method names in PromotionInputCtl.
                EventDispatcher.Instance().DispatchEvent("Promotion_First_Charge_OK", model.message);
                break;
            case UserProtocol.Promotion_MidCharge_SRES:
                EventDispatcher.Instance().DispatchEvent("Promotion_MidCharge_OK", model.message);
                break;
            default:
                break;
        }
    }
}
