/*
 * Turns fight-mode socket messages into named events on the shared EventDispatcher, so the battle
 * UI reacts without knowing protocol codes. MessageReceive switches on model.command and usually
 * forwards model.message unchanged as the event argument. A few commands do something else: they
 * store the opponent's profile in a global, show a menu notice, or set a quit flag. Commands with
 * no case fall to the default and are dropped.
 */
using GameProtocol;
using GameProtocol.dto;
using NetFrame.auto;
using UnityEngine;


/// <summary>
/// Battle process handler
/// 对战流程处理者
/// </summary>
public class FightHandler : IHandler
{
    public void MessageReceive(SocketModel model)
    {
        // Several commands share one event name. Both start and problem broadcasts raise
        // "Subject", and both settlement and opponent-run wins raise "Over". Listeners on a shared
        // event must therefore accept each payload that can arrive under that name.
        switch (model.command)
        {
            //游戏开始
            case FightProtocol.START_BRO:
                Debug.Log("FightProtocol.START_BRO:" + model.command);
                // The game-start payload goes out under the same event as a new question, so one
                // listener drives both the first and the later questions.
                EventDispatcher.Instance().DispatchEvent("Subject", model.message);
                break;
            //期待回答问题
            case FightProtocol.REQ_PROBLEM_BRO:
                Debug.Log("FightProtocol.REQ_PROBLEM_BRO:" + model.command);
                EventDispatcher.Instance().DispatchEvent("Subject", model.message);
                break;

            //广播对方分数
            case FightProtocol.FORWARD_OPPONENT_INFO_SRES:
                 Debug.Log("FORWARD_OPPONENT_INFO_SRES:" + model.command);
                // The opponent's score update is passed on as it came, and no local state is
                // touched here.
                EventDispatcher.Instance().DispatchEvent("ReceiveScore", model.message);
                break;
            //结算
            case FightProtocol.SUBMIT_RATE_SRES:
                Debug.Log("SUBMIT_RATE_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("Over", model.message);
                break;
            //扔汤圆伐
            case FightProtocol.USE_EGG_SRES:
                Debug.Log("USE_EGG_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("UseEggProp", model.message);
                break;
            //天王盖地虎
            case FightProtocol.USE_UPDOWN_SRES:
                Debug.Log("USE_UPDOWN_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("UseUPDOWNProp", model.message);
                break;
            //挑战
            case FightProtocol.REQPK_AGAIN_SRES:
                Debug.Log("REQPK_AGAIN_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("ReqPKOpponent", model.message);
                break;
            //挑战
            case FightProtocol.ACCEPT_PK_SRES:
                Debug.Log("ACCEPT_PK_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("AcceptPK", model.message);
                break;
            //挑战结果
            case FightProtocol.REFUSE_PK_SRES:
                Debug.Log("REFUSE_PK_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("RefusePK", model.message);
                break;

            //本局对战结束后重新开始游戏时， 对方退出了
            case FightProtocol.GAMEOVER_QUITROOM_SRES:
                Debug.Log("QUITROOM_SRES:" + model.command);
                EventDispatcher.Instance().DispatchEvent("OpponentQuitRoom", model.message);
                break;

            case FightProtocol.OPPONENT_INFO_SRES:
                // Nothing is dispatched for this command; the opponent profile is only cached for
                // later readers. The `as` cast stores null if the message is not a PlayerInfoDTO.
                GlobalConst.buttlePlayerinfo = model.message as PlayerInfoDTO;
                break;

            //对战中 对方退出了
            case FightProtocol.NORMAL_GAMING_QUITROOM_SRES:
                // Unlike the other quit cases, this one dispatches without logging first.
                EventDispatcher.Instance().DispatchEvent("OpponentGameingQuit", model.message);
                break;

            //对战中 退出房间
            case FightProtocol.NORMAL_GAMING_QUITROOM_OK_SRES:
                // Confirmation that the local player left mid-game is only logged; no event or UI
                // change follows.
                Debug.Log("NORMAL_GAMING_QUITROOM_OK_SRES:" + model.command);
                break;

            //对战中 对方退出了 本方获胜
            case FightProtocol.OPPONENT_RUN_WIN_SRES:
                Debug.Log("OPPONENT_RUN_WIN_SRES:" + model.command);
                // "Over" is raised first, so the result screen runs the same path as a normal
                // settlement. The notice and the quit flag follow.
                EventDispatcher.Instance().DispatchEvent("Over", model.message);
                Menu._instance.ShowMessage("对方已退出游戏！！！...");
                // The flag is set only after DispatchEvent returns, so code run inside the "Over"
                // dispatch sees its old value.
                BattleInfo.isQuitRoom = true;
                break;

            //取消挑战操作成功
            case FightProtocol.CanclePKAgain_SRES:
                Debug.Log("CanclePKAgain_SRES:" + model.command);
                // Confirming our own cancel only shows a notice; no event is raised.
                Menu._instance.ShowMessage("取消挑战成功！！！...");
                break;
            case FightProtocol.RecvCanclePKAgain_REQ:
                Debug.Log("RecvCanclePKAgain_REQ:" + model.command);
                Menu._instance.ShowMessage("对方已取消挑战请求！！！...");
                // When the other side withdraws its challenge, the player gets a notice and
                // listeners get "CancelPK" to reset the challenge UI.
                EventDispatcher.Instance().DispatchEvent("CancelPK", model.message);
                break;

            case FightProtocol.ROOM_REQPK_AGAIN_STATE :
                Debug.Log("ROOM_REQPK_AGAIN_STATE:" + model.command);
                // The room's rematch state is forwarded under its own event name, "RePKAgain",
                // apart from "ReqPKOpponent".
                EventDispatcher.Instance().DispatchEvent("RePKAgain", model.message);
                break;

            default:
                break;
        }
    }
}
