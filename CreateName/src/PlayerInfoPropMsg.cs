using UnityEngine;

/// <summary>
/// Player info data class
/// 玩家信息数据类
/// </summary>
public class PlayerInfoPropMsg {
        /// <summary>
        /// Level
        /// 等级
        /// </summary>
        public int level;

        /// <summary>
        /// 离下一级需要经验值
        /// </summary>
        public int needExp;

        /// <summary>
        /// Total experience
        /// 总经验值
        /// </summary>
        public int exp;


        /// <summary>
        /// Total number of problems answered
        /// 总回答题
        /// </summary>
        public int totalQuestions;

        /// <summary>
        /// Total number of questions correct
        /// 总回答正确题
        /// </summary>
        public int rightQuestions;


        /// <summary>
        /// Total winning percentage
        /// 总胜率
        /// </summary>
        public double victories;

        /// <summary>
        /// The information type
        /// 身份标识
        /// </summary>
        public int lord;

        /// <summary>
        /// Total gold value
        /// 总金币
        /// </summary>
        public int gold;

        /// <summary>
        /// In the game, the player is gold increased or decreased, each round between this value will accumulate, the game end of the day
        /// 在游戏中，玩家金币的增加或减少值，每一轮之间这个值会累积，游戏结束才入账
        /// </summary>
        public int goldUp;

        /// <summary>
        /// In the game, the player's score is added or decreased, each round between this value will accumulate, the end of the game
        /// 在游戏中，玩家的分数的增加或减少值，每一轮之间这个值会累积，游戏结束才入账
        /// </summary>
        public int scoreUp;

        /// <summary>
        /// 经验发生增长值
        /// </summary>
        public int expUp;



        /// <summary>
        /// Player head icon
        /// 玩家头像图标
        /// </summary>
        public string headname;
        /// <summary>
        /// current title
        /// 当前称谓
        /// </summary>
        public string title;
        /// <summary>
        /// Player name
        /// 玩家名字
        /// </summary>
        public string name;

        /// <summary>
        /// Indicates whether a loss warning in place 0 normal game 1 exit warning 2 release points 3 deduct points  4NO.1
        /// </summary>
        public int roomMark;
}
