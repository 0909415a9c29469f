using UnityEngine;

/// <summary>
/// Plain data holder with no logic; string fields start empty instead of null, and skillTime starts
/// at "00:00:00".
/// </summary>
public class SkillProp{
	public bool isLock;       // 是否解锁
	public string skillName = string.Empty; // 技能名称
	public string skillContent = string.Empty;  // 技能描述
	public string nextSkillContext = string.Empty;  // 升级技能描述
	public int    unlockLv;  // 解锁等级
	public int    skillLevel;   // 技能等级、
	public int    skillGold; // 技能金币数
	public int	  skillGem;	 // 创建角色 的 宝石消耗
	public int    gold;      // 金币数
	public int    diamond;   // 钻石数
	public UISprite SkillLvUp; // 技能升级
	public int quickUpDiamond; // 快速升级的宝石设置
	public int skillAssistID; // 已协助的技能
	public int skillAssistLv;// 协助的技能等级
	public string skillTime = "00:00:00";// 开宝箱时间
	public string skillAssistName = string.Empty;
}
