/*
 * Holds one player's side of a fight: profile, chosen experience card, question score, and the
 * reward rates and pair bonus used at settlement. reset() returns every field to its empty state
 * and clears basicInfo to null.
 */
using GameProtocol.OpCode;
using System;

namespace GameProtocol.dto.fight
{
    //抽象"player"对战类
    [Serializable]
    public class AbsFightPlayerModel
    {
        public PlayerInfoDTO basicInfo;        //先不做具体化。
        public OpCode.BEFORE_GAME_SELECTED_PROP_TYPE expCardType;

        public int score ;              //这个是题目的得分。
        //如果玩游戏前选择了道具
        public float expCardRate;          //经验卡倍数
        public float goldRate;             //已经计算到的金币最后倍数
        public float winExpAddUpRate;          //胜利经验卡额外加成
        public float loseExpAddUpRate;         //失败经验卡额外加成
        public double scoreAddUpRate;         //胜利场次额外加成  （：外挂算法中的弄啥T(R)）
        public int pairAwardGold;               //配对题目的阶梯奖励。
        public void reset()
        {
            basicInfo = null;
            // The enum has no member with value 0, so reset sets NOT_SELECT (-1) explicitly.
            expCardType = OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;
            score = 0;
        //如果玩游戏前选择了道具
        expCardRate = 0.0f;          //经验卡倍数
         goldRate = 0.0f;             //已经计算到的金币最后倍数
         winExpAddUpRate = 0.0f;          //胜利经验卡额外加成
         loseExpAddUpRate = 0.0f;         //失败经验卡额外加成
         scoreAddUpRate = 0.0f;         //胜利场次额外加成  （：外挂算法中的弄啥T(R)）
         pairAwardGold = 0;               //配对题目的阶梯奖励。
        }
    }
}
