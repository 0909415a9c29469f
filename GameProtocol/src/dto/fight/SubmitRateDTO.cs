using System;
namespace GameProtocol.dto.fight
{
    [Serializable]
    public class SubmitRateDTO
    {
        /// <summary>
        /// An unsent count deserializes as 0, which reads as no correct answers.
        /// </summary>
        public int rightProblemCount;         //正确数量 (也是(食油)游戏的分值)
        public int score;               //最后结果 有关鸡蛋 拍手  攻击特效的值
    }
}
