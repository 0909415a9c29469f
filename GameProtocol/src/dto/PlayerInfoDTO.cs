using System;

namespace GameProtocol.dto
{
    /// <summary>
    /// Serializable because it travels inside fight models such as AbsFightPlayerModel.basicInfo.
    /// </summary>
    [Serializable]
    public class PlayerInfoDTO
    {
        public string uid;    //uid
        public string name;     //姓名
        public int level;     //等级
        public int headid;   //头像
        public string honor_name;       //头衔等级(称号)
        public float scoreAddUp;   //胜利场次额外加成  （：外挂算法中的弄啥T(R)）
    }
}
