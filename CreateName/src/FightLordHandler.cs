/*
 * Routes messages from the fight-lord mode to the same EventDispatcher event names the normal
 * fight handler uses, so one battle UI can serve both modes. Each handled command forwards
 * model.message unchanged; unhandled commands are dropped in the default. This mode has no prop,
 * refuse, cancel or opponent-info commands.
 */
using GameProtocol;
using NetFrame.auto;
using UnityEngine;

/// <summary>
/// FightLord process handler
/// 关主对战流程处理者
/// </summary>
public class FightLordHandler : IHandler
{
    public void MessageReceive(SocketModel model)
    {
        switch (model.command)
        {
            //游戏开始
            case FightLordProtocol.START_BRO:
                Debug.Log("FightLordProtocol.START_BRO:" + model.command);
                // Game start and each new problem both raise "Subject"; the listener takes the
                // first question the same way as any later one.
                EventDispatcher.Instance().DispatchEvent("Subject", model.message);
                break;
            //期待回答问题
            case FightLordProtocol.REQ_PROBLEM_BRO:
                Debug.Log("FightLordProtocol.REQ_PROBLEM_BRO:" + model.command);
                EventDispatcher.Instance().DispatchEvent("Subject", model.message);
                break;
            //广播对方分数
            case FightLordProtocol.FORWARD_OPPONENT_INFO_SRES:
                Debug.Log("FORWARD_OPPONENT_INFO_SRES:" + model.command);
                // Opponent score updates pass through unchanged under "ReceiveScore".
                EventDispatcher.Instance().DispatchEvent("ReceiveScore", model.message);
                break;
            //结算
            case FightLordProtocol.SUBMIT_RATE_SRES:
                Debug.Log("SUBMIT_RATE_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("Over", model.message);
                break;
            //挑战
            case FightLordProtocol.REQPK_AGAIN_SRES:
                Debug.Log("REQPK_AGAIN_SRES:" + model.command);
                // Both the challenge request and its acceptance are only forwarded; nothing is
                // stored here.
                EventDispatcher.Instance().DispatchEvent("ReqPKOpponent", model.message);
                break;
            //挑战
            case FightLordProtocol.ACCEPT_PK_SRES:
                Debug.Log("ACCEPT_PK_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("AcceptPK", model.message);
                break;

            //退出对战中的房间 新的对战开始后 对方退出了
            case FightLordProtocol.GAMEOVER_QUITROOM_SRES:
                Debug.Log("QUITROOM_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("OpponentQuitRoom", model.message);
                break;
            //对战中 本地玩家退出了
            case FightLordProtocol.NORMAL_GAMING_QUITROOM_OK_SRES :
                // The local player's own mid-game exit raises the same "OpponentGameingQuit" event
                // as the opponent's exit, after a notice. Listeners cannot tell the two apart by
                // event name alone.
                Menu._instance.ShowMessage("本地玩家已退出游戏！！！...");
                EventDispatcher.Instance().DispatchEvent("OpponentGameingQuit", model.message);
                break;
            //对战中 对方退出了
            case FightLordProtocol.NORMAL_GAMING_QUITROOM_SRES:
                  // The opponent's mid-game exit dispatches with no notice and no log.
                  EventDispatcher.Instance().DispatchEvent("OpponentGameingQuit", model.message);
                break;
            default:
                break;
        }
    }
}
