namespace GameProtocol.dto.fight
{
    //配置道具类型 食油 无养分成功，加金币，和经验卡，额外计算，结算的时候再计算或者无选择类型
    [System.Serializable]
    public class BeforeMatchDTO
    {
        public float goldRate;                   //最终金币倍数
        public float winExpAddUpRate;          //胜利经验卡额外加成
        public float loseExpAddUpRate;         //失败经验卡额外加成
        public float scoreAddUpRate;         //胜利场次额外加成  （：外挂算法中的弄啥T(R)）
        /// <summary>
        /// 0 is the default and not a member. Set NOT_SELECT (-1) when no card is chosen.
        /// </summary>
        public OpCode.BEFORE_GAME_SELECTED_PROP_TYPE expCardType;      //经验卡加成类型

    }
}
