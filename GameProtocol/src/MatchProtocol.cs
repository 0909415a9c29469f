/*
 * Match command numbers. The server replies use odd values, and MatchHandler switches on them.
 */
namespace GameProtocol
{
    //匹配的协议
    public class MatchProtocol
    {
        public const int ENTER_CREQ = 0;            //客户端申请匹配 BeforeMatchDTO

        public const int MATCH_PLAYER_SRES = 1;     //匹配到玩家

        public const int MATCH_ROBOT_SRES = 3;      //匹配到机器人

        public const int MATCH_BOSS_SRES = 5;       //匹配到关主
    }
}
