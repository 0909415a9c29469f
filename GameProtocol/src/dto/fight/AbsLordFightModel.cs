/*
 * Serializable robot side of a fight; reset() clears basicInfo to null and score to 0.
 */
using GameProtocol.dto.Robot;
using System;

namespace GameProtocol.dto.fight
{
    //抽象"Lord"对战类
    [Serializable]
    public class AbsLordFightModel
    {
        public LordDTO basicInfo;
        public int score;

        public void reset()
        {
            basicInfo = null;
            score = 0;
        }
    }
}
