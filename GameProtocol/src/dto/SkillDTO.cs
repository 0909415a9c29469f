using System;

namespace GameProtocol.dto
{
    /// <summary>
    /// [Serializable] stores fields by name, so renaming one changes the serialized form.
    /// </summary>
    [Serializable]
    public class SkillDTO
    {
        //敏捷  在金币比赛中 加速倒计时
        public float agility;
        //观察能力 在游戏开始时公布一部分答案
        public float observation;
        //意志力 加速提高经验值
        public float willpower;
        //投资能力 金币 投资鸡蛋
        public float invest;
        // 宝库
        public float treasury;
        // 吸金能力 每局奖励额外增加金币
        public float attractGold;
    }
}
