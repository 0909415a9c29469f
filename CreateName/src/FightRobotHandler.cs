/*
 * Routes messages from the robot fight mode to the event names shared with the other fight
 * handlers, so the battle UI does not need to know which mode is running. Each handled command
 * forwards model.message unchanged, and unknown commands are ignored. The log text still says
 * "FightProtocol" even though the constants come from FightRobotProtocol.
 */
using GameProtocol;
using NetFrame.auto;
using UnityEngine;


/// <summary>
/// FightRobot process handler
/// 机器人对战流程处理者
/// </summary>
public class FightRobotHandler : IHandler
{
    public void MessageReceive(SocketModel model)
    {
        switch (model.command)
        {
            //游戏开始
            case FightRobotProtocol.START_BRO:
                Debug.Log("FightProtocol.START_BRO:" + model.command);
                // Start and problem broadcasts both go to "Subject", so the first question needs
                // no separate path.
                EventDispatcher.Instance().DispatchEvent("Subject", model.message);
                break;
            //期待回答问题
            case FightRobotProtocol.REQ_PROBLEM_BRO:
                Debug.Log("FightProtocol.REQ_PROBLEM_BRO:" + model.command);
                EventDispatcher.Instance().DispatchEvent("Subject", model.message);
                break;
            //广播对方分数
            case FightRobotProtocol.FORWARD_OPPONENT_INFO_SRES:
                Debug.Log("FORWARD_OPPONENT_INFO_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("ReceiveScore", model.message);
                break;
            //结算
            case FightRobotProtocol.SUBMIT_RATE_SRES:
                Debug.Log("SUBMIT_RATE_SRES:" + model.command);
                // Settlement raises "Over"; this handler has no opponent-run win case.
                EventDispatcher.Instance().DispatchEvent("Over", model.message);
                break;
            //挑战
            case FightRobotProtocol.REQPK_AGAIN_SRES:
                Debug.Log("REQPK_AGAIN_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("ReqPKOpponent", model.message);
                break;
            //挑战
            case FightRobotProtocol.ACCEPT_PK_SRES:
                Debug.Log("ACCEPT_PK_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("AcceptPK", model.message);
                break;
            //退出房间
            case FightRobotProtocol.GAMEOVER_QUITROOM_SRES:
                Debug.Log("QUITROOM_SRES:" + model.command);
                // An after-game quit is reported as "OpponentQuitRoom" for the rematch screen.
                EventDispatcher.Instance().DispatchEvent("OpponentQuitRoom", model.message);
                break;
            //退出对战中的房间
            case FightRobotProtocol.NORMAL_GAMING_QUITROOM_OK_SRES:
                // The local exit confirmation shows a notice and then reuses the opponent-quit
                // event. Listeners handle both exits with one code path.
                Menu._instance.ShowMessage("本地玩家已退出游戏！！！...");
                EventDispatcher.Instance().DispatchEvent("OpponentGameingQuit", model.message);
                break;
            case FightRobotProtocol.NORMAL_GAMING_QUITROOM_SRES:
                EventDispatcher.Instance().DispatchEvent("OpponentGameingQuit", model.message);
                break;
            default:
                break;
        }
    }
}
