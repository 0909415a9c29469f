/*
 * Holds client-wide constants and the mutable static state of the signed-in player, the shop and
 * the current match, read and written from anywhere with no locking. Most fields are plain statics
 * that stay at their defaults (0, false, null) until other code fills them.
 */
using GameProtocol;
using GameProtocol.dto;

/// <summary>
/// 全局常量与玩家的全局状态
/// </summary>
public class GlobalConst
{
    /// <summary> 一级协议: 执行函数 </summary>
    public class MsgType
    {
        public const int excuteFunction = 0;
    }

    /// <summary> 函数: 延后请求 </summary>
    public class Function
    {
        public const int LaterRequest = 0;
    }

    /// <summary>
    /// Created up front, so code that reads account fields before login gets an empty object rather
    /// than null.
    /// </summary>
    public static AccountInfoDTO account = new AccountInfoDTO();   //账户信息
    public static bool remember;                                    //记住密码
    public static string NowPlatformName = "Android";               //当前平台名

    public static string playerHead;                                //头像
    public static string playerName;                                //名字
    public static string playerTitle;                               //称号

    public static int goldTotal;                                    //金币总数
    public static int diamondTotal;                                 //钻石总数
    public static int nowLevel;                                     //等级
    public static int exp;                                          //经验值
    public static int expTotal;                                     //升级所需经验值
    public static float goldRate;                                   //金币加成
    public static float scoreRate;                                  //分数加成
    public static float winExpUp;                                   //胜利经验加成
    public static float loseExpUp;                                  //失败经验加成

    public static OwnedPropsDTO PropItem = new OwnedPropsDTO();     //拥有的道具
    public static SubmitUsedPropMsg proptype;                       //选择的经验卡
    public static int shoppingType;                                 //去哪个商店 1-道具 2-金币 3-钻石
    public static bool isPostError;                                 //http 请求失败

    /// <summary>
    /// Holds the number of unlocked schools, which UserHandler copies from the server's
    /// UNLOCK_INFO_SRES message.
    /// </summary>
    public static int isCanButton;                                  //已解锁的学校数
    public static SchoolType school;                                //当前关卡(学校)
    public static int roomScore;                                    //房间金币
    public static int boutCount;                                    //回合数
    public static float AllTime;                                    //每题答题时间(秒)
    public static int localBout;                                    //当前回合
    public static PlayerType playerType;                            //对手类型
    /// <summary>
    /// MatchHandler replaces this with the opponent from a match message. That can be null when the
    /// message is not a PlayerInfoDTO.
    /// </summary>
    public static PlayerInfoDTO buttlePlayerinfo = new PlayerInfoDTO(); //对手信息
    public static int defeatTimes;                                  //战胜关主次数
    public static bool isPKAgain;                                   //再次挑战
    public static bool isNeedShowNoProp;                            //是否提示没有道具

    //关主称号, 按学校顺序
    public static string[] bossInfo = new string[] { "助理教师", "实习教师", "助理讲师", "高级讲师", "硕士生", "博士生", "博士生导师", "教工主席", "副校长", "理事长", "校长" };
}
