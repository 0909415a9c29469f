/*
 * Holds int operation codes for the Lord fight mode between room server and player, where CREQ
 * marks a client request, SRES a server reply and BRO a broadcast. Sender and receiver must decode
 * with the same class. Each name it shares with FightRobotProtocol has the same value here, but
 * several differ from FightProtocol, such as SUBMIT_RATE_CREQ at 7 against 4.
 */
using GameProtocol.dto.Robot;

namespace GameProtocol
{
    //roomserver对play的，二重协议 Level2 companion protocol
    public class FightLordProtocol
    {
        public const int ENTER_CREQ = 0;             //客户端发送过来自己要玩的游戏类型，查找房间

        public const int START_BRO = 1;              //开始游戏

        public const int REQ_PROBLEM_CREQ = 2;        //客户端发过来题目请求,rid,flag

        public const int REQ_PROBLEM_BRO = 3;         //隔FightConstans.PROBLEM_PROCESS_TIME请求题目

        public const int REQPK_AGAIN_CREQ = 6;       //客户端申请再玩一局
        /// <summary>
        /// This reply code 4 sits below its request code 6; every value in this class is still
        /// distinct.
        /// </summary>
        public const int REQPK_AGAIN_SRES = 4;       //发送再玩一局请求

        public const int ACCEPT_PK_SRES = 11;  //主动或者被动得知对方接受再来一局

        public const int SUBMIT_RATE_CREQ = 7;             //客户端发送叼回合数给服务器，并申请确认金额
        public const int SUBMIT_RATE_SRES = 8;             //两人回合数发送完成，进行金币结算，客户端收到这个命令后，关闭网络，等待结果http。

        public const int ABNORMAL_GAMING_QUITROOM_SRES = 9;       //应该游戏中的成员，不正常退出

        public const int NORMAL_GAMING_QUITROOM_CREQ = 22;      //在gaming状态退出，判定为逃跑rid

        public const int NORMAL_GAMING_QUITROOM_SRES = 23;      //告知对方你已经逃跑

        public const int FORWARD_OPPONENT_INFO_CREQ = 18;

        public const int FORWARD_OPPONENT_INFO_SRES = 19;

        public const int GAMEOVER_QUITROOM_CREQ = 20;      //客户端发送这个再游戏结算后退出房间协议，表示退出战斗状态。

        public const int GAMEOVER_QUITROOM_SRES = 21;

        public const int SUBMIT_ANSWER_RIGHT_CREQ = 24;     // 通知服务器，玩家回答正确

        public const int NORMAL_GAMING_QUITROOM_OK_CREQ = 26;      //在gaming状态退出，判定为逃跑。

        public const int NORMAL_GAMING_QUITROOM_OK_SRES = 27;      //告知对方你已经逃跑

        public const int PK_AGAIN_SELECT_ExpCard_TYPE = 30;// PK后重选经验卡
    }
}
