using System;
using GameProtocol.OpCode;

//PK 返回的结果，计算在插页游戏中得到的总金币 给客户端用
[Serializable]
public class RecvResultDTO
{
    /** 奖励钻石的数目(解锁学校) */
    public int awardDiamond4UnlockSchool;
    /** 奖励钻石的数目(升级) */
    public int awardDiamond4LvUp;
    /** 是否解锁学校 */
    public bool unlockSchoolFlg;
    /** 钻石的数目 */
    public int totalDiamondNumber;
    /** 金币的数目 */
    public int goldNumberRound;
    /** 金币的数目基础 */
    public int goldNumberBasic;
    /** 金币的数目技能 */
    public int goldNumber4Skill;
    /** 金币的数目对子奖励 */
    public int goldNumber4PairAward;
    /** 经验值 */
    public int roundExpAll;
    /** 经验值基础 */
    public int roundExpBasic;
    /** 经验值增加（技能） */
    public int roundExp4Skill;
    /** 经验值增加（道具）*/
    public int roundExp4Card;
    /// <summary>
    /// Field names and types make up the serialized form, so rename them only together with the
    /// side that reads them.
    /// </summary>
    public int expUpTotal;     // 总的经验增加值
    public int nowExpVal;     // 经验值新的结果
    /** 当前级数 */
    public int level;
    // 0输赢 1赢，-1输
    public int gameResult;
    /** 升级判定 */
    public bool isUpgrade;
    /** 挑战后总的金币数量  */
    public int totalLeftGold;
    /** 玩家的称号 */
    public string honor_name;
    /** 游戏结局对应的总金币成就 */
    public string totalGoldAchievment_name;
    /** 游戏结局对应的单局金币成就 */
    public string sglGoldAchievment_name;
    /** 称谓对应的奖励金币 */
    public int mainAchievment_AwardGold;
    /** 游戏结局对应的总金币成就奖励 */
    public int totalGoldAchievment_AwardGold;
    /** 游戏结局对应的单局金币成就奖励 */
    public int sglGoldAchievment_AwardGold;

    public PK_LATER_ACHIEVEMENT_SRES_CODE errorCode;  //异常code
}
