using System;
namespace GameProtocol.dto.fight
{
    /// <summary>
    /// Sent from the client, so score and both counts are client-reported values.
    /// </summary>
    [Serializable]
    public class AnswerDTO
    {
        //以玩家为基础客户端这边直接判断。
        public int score;  //最后结果 服务器需要验证。
        public int itemId;  //itemId
        public Boolean isRight; //是否win。
        public Boolean isLastProblem; //是否为最后题目
        public int playerContinueAnswerRightCnt; // 取得本局该玩家回答正确个数
        public int robotContinueAnswerRightCnt; // 取得本局对方回答正确个数

    }
}
