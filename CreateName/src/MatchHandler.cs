/*
 * Handles match replies. A matched player or robot is stored as the opponent, and the battle
 * screen then replaces the search screen. A boss match is passed on as a GotoScene event.
 */
using GameProtocol;
using GameProtocol.dto;
using NetFrame.auto;
using UnityEngine;

/// <summary>
/// Match process handler
/// 匹配处理者
/// </summary>
public class MatchHandler : IHandler
{
    public void MessageReceive(SocketModel model)
    {
        switch (model.command)
        {
            //匹配到玩家
            case MatchProtocol.MATCH_PLAYER_SRES:
                Debug.Log("MATCH_PLAYER_SRES");
                // The as cast yields null when the message is of another type, and that null is
                // stored as the opponent.
                StartBattle(PlayerType.Player, model.message as PlayerInfoDTO);
                break;
            //匹配到机器人
            case MatchProtocol.MATCH_ROBOT_SRES:
                Debug.Log("MATCH_ROBOT_SRES");
                StartBattle(PlayerType.AI, model.message as PlayerInfoDTO);
                break;
            //挑战关主
            case MatchProtocol.MATCH_BOSS_SRES:
                EventDispatcher.Instance().DispatchEvent("GotoScene", model.message);
                break;
            default:
                break;
        }
    }

    void StartBattle(PlayerType type, PlayerInfoDTO opponent)
    {
        GlobalConst.playerType = type;
        GlobalConst.buttlePlayerinfo = opponent;
        Menu._instance.ShowScene(Menu.UIType.PlayerBattle, Menu.UIType.FindPlayer);
    }
}
