/*
 * Lists int operation codes that the room server and clients exchange in the standard fight mode:
 * CREQ codes come from a client, SRES codes are server replies and BRO codes are broadcasts. Most
 * requests have a reply one higher, such as USE_EGG_CREQ 14 and USE_EGG_SRES 15. The 31 constants
 * take each value from 0 to 30 exactly once, so a new code needs 31 or above to stay unique.
 */
namespace GameProtocol
{
    //roomserver对play的，二重协议 Level2 companion protocol
    public class FightProtocol
    {
        public const int ENTER_CREQ = 0;             //客户端发送过来自己要玩的游戏类型，查找房间

        public const int START_BRO = 1;              //开始游戏

        public const int REQ_PROBLEM_CREQ = 2;        //客户端发过来题目请求,rid,flag

        public const int REQ_PROBLEM_BRO = 3;         //隔FightConstans.PROBLEM_PROCESS_TIME请求题目

        public const int SUBMIT_RATE_CREQ = 4;             //客户端发送叼回合数给服务器，并申请确认金额

        public const int SUBMIT_RATE_SRES = 5;             //两人回合数发送完成，进行金币结算，客户端收到这个命令后，关闭网络，等待结果http。

        public const int REQPK_AGAIN_CREQ = 6;       //客户端申请再玩一局

        public const int REQPK_AGAIN_SRES = 7;       //发送再玩一局请求

        public const int CanclePKAgain_CREQ = 8;       //客户端取消再玩一局

        public const int CanclePKAgain_SRES = 9;       //发送取消再玩一局请求

        /// <summary>
        /// Value 25 fills the slot between OPPONENT_INFO_SRES at 24 and the OK pair at 26, so it is
        /// not next to its cancel pair at 8 and 9.
        /// </summary>
        public const int RecvCanclePKAgain_REQ = 25;       // 服务器通知对方：倒计时20秒等待玩家选择再玩一局后结束对手等待

        public const int ACCEPT_PK_CREQ = 10;  //客户端接收再来一局挑战，或者认为花掉经验实在亏

        public const int ACCEPT_PK_SRES = 11;  //主动或者被动得知对方接受再来一局

        public const int REFUSE_PK_CREQ = 12;  //这个service并没有涉及到自由，或者自私这种感觉

        public const int REFUSE_PK_SRES = 13;  //发送对方拒绝再来一局

        public const int USE_EGG_CREQ = 14;

        public const int USE_EGG_SRES = 15;

        public const int USE_UPDOWN_CREQ = 16;

        public const int USE_UPDOWN_SRES = 17;

        public const int FORWARD_OPPONENT_INFO_CREQ = 18;

        public const int FORWARD_OPPONENT_INFO_SRES = 19;

        public const int GAMEOVER_QUITROOM_CREQ = 20;      //客户端发送这个再游戏结算后退出房间协议，表示退出战斗状态。

        public const int GAMEOVER_QUITROOM_SRES = 21;      //上诉的回执协议，共享。

        public const int NORMAL_GAMING_QUITROOM_CREQ = 22;      //在gaming状态退出，判定为逃跑。

        public const int NORMAL_GAMING_QUITROOM_SRES = 23;      //告知对方你已经逃跑

        public const int OPPONENT_INFO_SRES = 24;      //对手信息

        /// <summary>
        /// 29 is declared ahead of 26 to 28; declaration order has no effect on the values.
        /// </summary>
        public const int ROOM_REQPK_AGAIN_STATE = 29;   // 状态信号显示是否已经请求了再玩一局

        public const int NORMAL_GAMING_QUITROOM_OK_CREQ = 26;      //在gaming状态退出，判定为逃跑。

        public const int NORMAL_GAMING_QUITROOM_OK_SRES = 27;      //告知对方你已经逃跑

        public const int OPPONENT_RUN_WIN_SRES = 28;        //告知对方他已经胜利了，那么如果你还玩PK，就直接把题目的屏幕马上切换掉吧。

        public const int PK_AGAIN_SELECT_ExpCard_TYPE = 30;// PK后重选经验卡
   }
}
