/*
 * Runs a screen of six upgradeable skill slots. On enable it posts one "Skill" query (reqType 0)
 * for each slot 0 to 5. Request parses each JSON reply into a SkillProp, caches it in skillProp
 * under the reply's "type" index, and passes it to SetSkill, which fills the slot's labels, lock
 * and level-up markers. OnClickEvent opens a confirm, quick-upgrade or no-money panel, or posts an
 * upgrade (reqType 1), quick upgrade (reqType 2) or unlock query, and keyDown blocks repeated
 * presses until it is cleared. The one running upgrade lives in upgradeStatus; the Timer coroutine
 * counts it down each second and, at zero, asks the server to finish it with reqType 3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class Skill : MonoBehaviour
{
	/// <summary>
	/// Slot objects indexed by skill number 0 to 5. Their children ("SkillLevel", "Lock", "lvup",
	/// "Full", "SkillTime" and so on) are found by path throughout, and their labels are the state
	/// later steps read back.
	/// </summary>
	public GameObject[] skillItem = new GameObject[6];
	/// <summary>
	/// True while replies answer background queries (enable time, UpgradeSkill) and false after a
	/// user click. Only when false does Request show messages or the no-money panel, or blink a
	/// prerequisite slot.
	/// </summary>
	private bool reqUnlockInfo = true;
	/// <summary>
	/// Stays true until the reply for slot 5 arrives; until then OnSelectEvent draws no hint.
	/// </summary>
	private bool isLoading = true;
	/// <summary>
	/// Filled in Awake with eight captions, of which SetSkill and OnSelectEvent use entries 0 to 5,
	/// indexed by skill slot.
	/// </summary>
	private string[] skillExplain = new string[0];
	private string[] skillName = new string[] { "Agility", "Observe", "BackBone", "Invest", "Vault", "Suction", "Force", "Reagency" };
	private string[] skillNameChs = new string[] { "敏捷度", "观察力", "毅  力", "投  资", "金  库", "吸金力", "集中力", "反应力" };
	public GameObject opponent;
	public GameObject quickUpgrade;
	/// <summary>
	/// Zero-based slot of the last clicked skill; panel buttons and Delay return focus to
	/// skillItem[skillID].
	/// </summary>
	private int skillID;
	public GameObject noMoney;
	public GameObject skillHint;
	/// <summary>
	/// Quick-upgrade diamond cost per slot, stored as text by SetSkill when a reply carries
	/// "quickupDiamond".
	/// </summary>
	private string[] skillQuickUpDiamond = new string[8];
	/// <summary>
	/// skillName holds the upgrading slot index as a string, so OnClickEvent compares it with
	/// skillID.ToString(); the two time strings feed Timer.
	/// </summary>
	private UpgradeStatus upgradeStatus = new UpgradeStatus(string.Empty, string.Empty, string.Empty, false);
	/// <summary>
	/// 2 when gold was short and 3 when diamonds were short; copied to GlobalConst.shoppingType by
	/// the GoShopping button.
	/// </summary>
	private int goShopping;
	private string unlockLv = string.Empty;
	/// <summary>
	/// Name of the last pressed button. Cleared when a reply is handled, a message is shown or
	/// Delay runs, which re-enables clicks.
	/// </summary>
	private string keyDown = string.Empty;
	private UISprite headSprite;
	private UILabel nameLabel;
	private UILabel titleLabel;
	private UILabel gold;
	private UILabel diamond;
	private SkillProp[] skillProp = new SkillProp[6];
	/// <summary>
	/// Indexed by the hint layout slot n that OnSelectEvent derives, not by skill index.
	/// </summary>
	private Vector3[] skillHintPos = new Vector3[]
	{
		new Vector3(0, 50, 0),
		new Vector3(-450, 50, 0),
		new Vector3(0, 0, 0),
		new Vector3(-450, 0, 0),
		new Vector3(0, -140, 0),
		new Vector3(-450, -140, 0),
	};
	/// <summary>
	/// Picked with n % 2: even layout slots use the first entry, odd ones the second.
	/// </summary>
	private Vector3[] hintBgPos = new Vector3[] {
		new Vector3(330, 40, 0),
		new Vector3(440, 40, 0)
	};
	private UIBasicSprite.Flip[] hintBgFilp = new UIBasicSprite.Flip[]
	{
		UIBasicSprite.Flip.Vertically,
		UIBasicSprite.Flip.Both,
		UIBasicSprite.Flip.Nothing,
		UIBasicSprite.Flip.Horizontally,
		UIBasicSprite.Flip.Nothing,
		UIBasicSprite.Flip.Horizontally,
	};
	/// <summary>
	/// Second hint line, also indexed by layout slot n.
	/// </summary>
	string[] skillContent2 = new string[] {
		"可以轻易干掉回合中的对手",
		"你每次胜利都能额外夺取对手的金币",
		"就算输了也能获得更多的经验值",
		"每个时段都能让你拥有更多免费的金币",
		"让你在每场胜利中赢得更多的经验值",
		"让你更快速拥有免费的金币",
	};

	/// <summary>
	/// Caches the header widgets that OnEnable and SetSkill write to; Unity runs Awake before the
	/// first OnEnable.
	/// </summary>
	void Awake()
	{
		headSprite = this.transform.Find("UserInfo/PlayerHead").GetComponent<UISprite>();
		nameLabel = this.transform.Find("UserInfo/PlayerName").GetComponent<UILabel>();
		titleLabel = this.transform.Find("UserInfo/PlayerTitle").GetComponent<UILabel>();
		gold = this.transform.Find("UserInfo/PlayerGold").GetComponent<UILabel>();
		diamond = this.transform.Find("UserInfo/PlayerDiamond").GetComponent<UILabel>();

		skillExplain = new string[]{	"答题分数",
										"战胜后经验值",
										"战败后经验值",
										"金库充满时间",
										"金库扩至",
										"比赛金币获得",
										"答题分数",
										"答题分数"
		};

		// Fresh entries let OnSelectEvent and SetSkill read skillProp[i] before any reply has been
		// cached.
		for (int i = 0; i < 6; i++)
		{
			skillProp[i] = new SkillProp();
		}
	}

	void OnEnable()
	{
		keyDown = string.Empty;
		isLoading = true;
		headSprite.spriteName = GlobalConst.playerHead;
		nameLabel.text = GlobalConst.playerName;
		titleLabel.text = GlobalConst.playerTitle;
		// Stops any Timer or quick-upgrade refresh from an earlier visit; a running upgrade is
		// restarted only when a reqType 0 reply finds startUpSkillServerTime set.
		StopAllCoroutines();
		Dictionary<string, string> info = new Dictionary<string, string>();
		info.Add("uid", GlobalConst.account.uid);
		info.Add("reqType", "0");
		info.Add("action", "0");
		// One query per slot, with "action" set to the slot number 0 to 5.
		for (int i = 0; i < 6; i++)
		{
			info["action"] = i.ToString();
			StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Skill", info));
		}
		StartCoroutine(DelaySelected());
		Menu._instance.InfoBarShow(false);
	}

	void OnDisable()
	{
		for (int i = 0; i < 6; i++)
		{
			skillItem[i].transform.Find("lvup").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Sets reqUnlockInfo so the enable-time replies stay silent, then focuses the first slot after
	/// half a second.
	/// </summary>
	IEnumerator DelaySelected()
	{
		reqUnlockInfo = true;
		Music.isFirstSelect = true;
		yield return new WaitForSeconds(0.5f);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = skillItem[0];
		yield return 0;
	}
	public void OnClickEvent()
	{
		// Ignores a second press of the same button, and any press while a YES or YES_QuickUpgrade
		// request is pending. If GlobalConst.isPostError is set, keyDown is cleared so the next
		// press goes through.
		if (UIButton.current.name == keyDown || keyDown == "YES" || keyDown == "YES_QuickUpgrade")
		{
			if (GlobalConst.isPostError)
			{
				keyDown = string.Empty;
			}
			return;
		}
		Music._instance.OnClick();
		keyDown = UIButton.current.name;
		// These defaults are overwritten by every branch that posts.
		Dictionary<string, string> info = new Dictionary<string, string>();
		info.Add("uid", GlobalConst.account.uid);
		info.Add("action", "1");
		info.Add("reqType", "1");
		switch (UIButton.current.name)
		{
			// Confirms a normal upgrade of skillID (reqType 1); the reply starts the countdown.
			case "YES":
				info["action"] = skillID.ToString();
				info["reqType"] = "1";
				StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Skill", info));
				opponent.gameObject.SetActive(false);
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = skillItem[skillID];
				break;
			case "NO":
				opponent.gameObject.SetActive(false);
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = skillItem[skillID];
				break;
			// Quick upgrade (reqType 2). The refresh coroutine must be stopped by name, because
			// Unity only stops string-started coroutines through the string overload.
			case "YES_QuickUpgrade":
				info["action"] = skillID.ToString();
				info["reqType"] = "2";
				StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Skill", info));
				quickUpgrade.gameObject.SetActive(false);
				StopCoroutine("SetQuickUpgradeInfo");
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = skillItem[skillID];
				break;
			case "NO_QuickUpgrade":
				quickUpgrade.gameObject.SetActive(false);
				StopCoroutine("SetQuickUpgradeInfo");
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = skillItem[skillID];
				break;
			case "GoShopping":
				noMoney.gameObject.SetActive(false);
				GlobalConst.shoppingType = goShopping;
				Menu._instance.ShowScene(Menu.UIType.Shopping, Menu.UIType.SkillUI);
				break;
			case "Close":
				noMoney.gameObject.SetActive(false);
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = skillItem[skillID];
				break;
			// Any other name is a slot button; its name after the first six characters is a
			// one-based number.
			default:
				string objName = UIButton.current.name;
				// For example, a name such as "Skill_3" gives Remove(0, 6) = "3", so skillID = 2.
				skillID = int.Parse(objName.Remove(0, 6)) - 1;
				// Only one upgrade runs at a time. Clicking the upgrading slot opens the
				// quick-upgrade panel; clicking another slot shows a message and clears keyDown so
				// the press can be repeated.
				if (upgradeStatus.isUpgrade)
				{
					if (upgradeStatus.skillName == skillID.ToString())
					{
						quickUpgrade.SetActive(true);
						UICamera.currentScheme = UICamera.ControlScheme.Controller;
						UICamera.selectedObject = quickUpgrade.transform.Find("YES_QuickUpgrade").gameObject;
						Hashtable hash = new Hashtable();
						hash.Add("gameobject", quickUpgrade);
						hash.Add("skillID", skillID);
						StartCoroutine("SetQuickUpgradeInfo", hash);
					}
					else
					{
						Menu._instance.ShowMessage("有技能正在升级中！");
						keyDown = string.Empty;
					}
					// Returning here skips the reqUnlockInfo reset below.
					return;
				}
				// A locked slot gets a reqType 0 query; because reqUnlockInfo is false afterwards,
				// its reply shows the failure reason or the no-money panel.
				if (skillItem[skillID].transform.Find("Lock").gameObject.activeSelf)
				{
					info["action"] = skillID.ToString();
					info["reqType"] = "0";
					StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Skill", info));
				}
				else if (skillItem[skillID].transform.Find("Full").GetComponent<UILabel>().enabled)
				{
					Menu._instance.ShowMessage("已满级");
					keyDown = string.Empty;
				}
				else
				{
					opponent.gameObject.SetActive(true);
					SetOpponentInfo(opponent, skillID);
					UICamera.currentScheme = UICamera.ControlScheme.Controller;
					UICamera.selectedObject = opponent.transform.Find("YES").gameObject;
				}
				break;
		}
		// Marks the replies to this click as user-triggered, so Request shows their messages.
		reqUnlockInfo = false;
	}

	/// <summary>
	/// Back key: ignored while a YES request is pending. It closes the topmost panel in the order
	/// confirm, quick upgrade, no money, and otherwise leaves for the SelectOption screen.
	/// </summary>
	public void CloseDown()
	{
		if (keyDown == "YES" || keyDown == "YES_QuickUpgrade")
		{
			return;
		}
		Music._instance.OnBack();
		if (opponent.gameObject.activeSelf)
		{
			opponent.gameObject.SetActive(false);
			Music.isFirstSelect = true;
			StartCoroutine(Delay());
		}
		else if (quickUpgrade.gameObject.activeSelf)
		{
			quickUpgrade.gameObject.SetActive(false);
			Music.isFirstSelect = true;
			StartCoroutine(Delay());
		}
		else if (noMoney.gameObject.activeSelf)
		{
			noMoney.gameObject.SetActive(false);
			Music.isFirstSelect = true;
			StartCoroutine(Delay());
		}
		else
		{
			Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.SkillUI);
		}
	}
	/// <summary>
	/// Clears keyDown so the slot can be pressed again, then refocuses it after 0.1 s.
	/// </summary>
	IEnumerator Delay()
	{
		keyDown = string.Empty;
		yield return new WaitForSeconds(0.1f);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = skillItem[skillID];
		yield return 0;
	}

	/// <summary>
	/// Request sets missing numbers to -1 and leaves missing strings empty, so those checks leave
	/// the slot's current labels unchanged for absent fields.
	/// </summary>
	public void SetSkill(SkillProp prop, int i)
	{
		int skillLv = 0;
		if (prop.skillLevel >= 0)
		{
			skillLv = prop.skillLevel;
			skillItem[i].transform.Find("SkillLevel").GetComponent<UILabel>().text = prop.skillLevel.ToString();
		}
		if (!string.IsNullOrEmpty(prop.skillContent))
		{
			string temp = string.Empty;
			if (i != 4)
			{
				// Server effects are multipliers. For example, "1.25" becomes (1.25 - 1) * 100 =
				// 25, shown as "25%". Slot 4's value is shown raw.
				temp = ((float.Parse(prop.skillContent) - 1) * 100).ToString("f0") + "%";
			}
			else
			{
				temp = prop.skillContent;
			}
			skillItem[i].transform.Find("SkillContent").GetComponent<UILabel>().text = skillExplain[i] + "      " + temp;
		}
		if (!string.IsNullOrEmpty(prop.nextSkillContext))
		{
			string nextSkillContext = string.Empty;
			// The max-level marker shows "Full", hides "lvup" and is cached in skillProp[i], where
			// OnSelectEvent reads it.
			if (prop.nextSkillContext == "已满级")
			{
				skillItem[i].transform.Find("Full").GetComponent<UILabel>().enabled = true;
				skillProp[i].nextSkillContext = prop.nextSkillContext;
				skillItem[i].transform.Find("lvup").gameObject.SetActive(false);
			}
			else
			{
				skillItem[i].transform.Find("Full").GetComponent<UILabel>().enabled = false;
				if (i != 4)
				{
					nextSkillContext = ((float.Parse(prop.nextSkillContext) - 1) * 100).ToString("f0") + "%";
				}
				else
				{
					nextSkillContext = prop.nextSkillContext;
				}
				// Caches the formatted next value for the hint panel.
				skillProp[i].nextSkillContext = nextSkillContext;
			}
		}
		int skillGold = 0;
		if (prop.skillGold >= 0)
		{
			skillGold = prop.skillGold;
			skillItem[i].transform.Find("SkillGold").GetComponent<UILabel>().text = prop.skillGold.ToString();
		}
		int skillGem = 0;
		if (prop.skillGem >= 0)
		{
			skillGem = prop.skillGem;
			skillItem[i].transform.Find("SkillGem").GetComponent<UILabel>().text = prop.skillGem.ToString();
		}
		if (!string.IsNullOrEmpty(prop.skillTime))
		{
			skillItem[i].transform.Find("SkillTime").GetComponent<UILabel>().text = prop.skillTime;
		}
		// Leftover currency refreshes the header and the global totals used by the lock test
		// below.
		if (prop.gold >= 0)
		{
			gold.text = prop.gold.ToString();
			GlobalConst.goldTotal = prop.gold;
		}
		if (prop.diamond >= 0)
		{
			diamond.text = prop.diamond.ToString();
			GlobalConst.diamondTotal = prop.diamond;
		}
		// Locks when the account level is below the reply's skill level or the totals are below
		// the costs. A missing field counts as 0 and never locks; for example, a cost of 500 gold
		// with 300 gold held sets the lock.
		if (GlobalConst.account.level < skillLv || GlobalConst.goldTotal < skillGold || GlobalConst.diamondTotal < skillGem)
		{
			if (skillProp[i].nextSkillContext != "已满级")
			{
				prop.isLock = true;
			}
		}
		if (prop.isLock)
		{
			skillItem[i].transform.Find("Lock").gameObject.SetActive(true);
			skillItem[i].transform.Find("lvup").gameObject.SetActive(false);
		}
		else
		{
			skillItem[i].transform.Find("Lock").gameObject.SetActive(false);
			// "lvup" shows only on unlocked slots that are not at max level.
			skillItem[i].transform.Find("lvup").gameObject.SetActive(skillProp[i].nextSkillContext != "已满级" ? true : false);
		}
		if (!string.IsNullOrEmpty(prop.skillAssistName) && prop.skillAssistLv >= 0)
		{
			skillItem[i].transform.Find("SkillAssistLevel").GetComponent<UILabel>().text = prop.skillAssistName + prop.skillAssistLv + "级";
		}
		if (prop.quickUpDiamond >= 0)
		{
			skillQuickUpDiamond[i] = prop.quickUpDiamond.ToString();
		}
		// After slot 1 or 2 is drawn, slot 0 is queried again; after slot 3 or 4, slot 5 is. Slots
		// 0 and 5 trigger nothing further, so this cannot loop.
		switch (i)
		{
			case 1:
			case 2:
				Dictionary<string, string> info = new Dictionary<string, string>();
				info.Add("action", "0");
				info.Add("reqType", "0");
				UpgradeSkill(info);
				break;
			case 3:
			case 4:
				Dictionary<string, string> info2 = new Dictionary<string, string>();
				info2.Add("action", "5");
				info2.Add("reqType", "0");
				UpgradeSkill(info2);
				break;
			default:
				break;
		}
		// Redraws the hint if the focused slot was just updated.
		if (UICamera.selectedObject.name == skillItem[i].name)
		{
			OnSelectEvent();
		}
	}
	/// <summary>
	/// Sets reqUnlockInfo so the reply is silent. Timer also calls this by name through
	/// SendMessage. info must not already hold "uid", because Dictionary.Add throws on a duplicate
	/// key.
	/// </summary>
	void UpgradeSkill(Dictionary<string, string> info)
	{
		reqUnlockInfo = true;
		info.Add("uid", GlobalConst.account.uid);
		StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Skill", info));
	}

	void SetOpponentInfo(GameObject obj, int i)
	{
		obj.transform.Find("bg/Gold").GetComponent<UILabel>().text = skillItem[i].transform.Find("SkillGold").GetComponent<UILabel>().text;
		obj.transform.Find("bg/Diamond").GetComponent<UILabel>().text = skillItem[i].transform.Find("SkillGem").GetComponent<UILabel>().text;
		obj.transform.Find("bg/Time").GetComponent<UILabel>().text = skillItem[i].transform.Find("SkillTime").GetComponent<UILabel>().text;
	}
	/// <summary>
	/// Hash keys are "gameobject" and "skillID". The loop copies the slot's time label, which Timer
	/// updates, into the panel every second until the coroutine is stopped by name.
	/// </summary>
	IEnumerator SetQuickUpgradeInfo(Hashtable hash)
	{
		GameObject obj = hash["gameobject"] as GameObject;
		int i = (int)hash["skillID"];
		obj.transform.Find("bg/SkillName").GetComponent<UILabel>().text = skillNameChs[i];
		obj.transform.Find("bg/SkillDiamond").GetComponent<UILabel>().text = skillQuickUpDiamond[i];
		while (true)
		{
			obj.transform.Find("bg/SkillTime").GetComponent<UILabel>().text = skillItem[i].transform.Find("SkillTime").GetComponent<UILabel>().text;
			yield return new WaitForSeconds(1);
		}
	}
	void Request(string result)
	{
		Debug.Log(result);
		JsonData json = JsonMapper.ToObject(result);
		// A reply that is not a JSON object only clears keyDown.
		if (json == null || !json.IsObject)
		{
			keyDown = string.Empty;
			return;
		}
		IDictionary dict = json as IDictionary;
		SkillProp prop = new SkillProp();
		// "type" is the slot index; it is parsed with int.Parse below, so replies that get past
		// the early returns need it.
		string type = dict.Contains("type") ? json["type"].ToString() : string.Empty;
		// Stays "1" when there is no statusCode, which matches none of the special message checks.
		string message = "1";
		if (dict.Contains("statusCode"))
		{
			message = json["statusCode"].ToString();
			switch (message)
			{
				case "100":
					message = "无action参数";
					break;
				case "101":
					message = "无uid参数";
					break;
				// Codes -1 and -6 mark the slot locked. Codes -2 and -3 leave it unlocked and open
				// the no-money panel only for user actions.
				case "-1":
					message = "解锁等级不够";
					prop.isLock = true;
					break;
				case "-2":
					message = "解锁金币不够";
					prop.isLock = false;
					if (!reqUnlockInfo)
					{
						noMoney.gameObject.SetActive(true);
						goShopping = 2;
						noMoney.transform.Find("bg/Label").GetComponent<UILabel>().text = "您的金币不足，请去商店兑换";
						UICamera.currentScheme = UICamera.ControlScheme.Controller;
						UICamera.selectedObject = noMoney.transform.Find("GoShopping").gameObject;
					}
					break;
				case "-3":
					message = "解锁钻石不够";
					prop.isLock = false;
					if (!reqUnlockInfo)
					{
						noMoney.gameObject.SetActive(true);
						goShopping = 3;
						noMoney.transform.Find("bg/Label").GetComponent<UILabel>().text = "您的钻石不足，请去商店购买";
						UICamera.currentScheme = UICamera.ControlScheme.Controller;
						UICamera.selectedObject = noMoney.transform.Find("GoShopping").gameObject;
					}
					break;
				case "-4":
					message = "已满级";
					prop.isLock = false;
					break;
				// Returns early, so nothing is cached or redrawn for this reply.
				case "-5":
					message = "快速解锁钻石不够";
					Menu._instance.ShowMessage(message);
					prop.isLock = false;
					if (!reqUnlockInfo)
					{
						noMoney.gameObject.SetActive(true);
						goShopping = 3;
						noMoney.transform.Find("bg/Label").GetComponent<UILabel>().text = "您的钻石不足，请去商店购买";
						UICamera.currentScheme = UICamera.ControlScheme.Controller;
						UICamera.selectedObject = noMoney.transform.Find("GoShopping").gameObject;
					}
					keyDown = string.Empty;
					return;
				case "-6":
					message = "前置技能等级不足";
					prop.isLock = true;
					break;
				// Unlisted codes read "success". reqType 1 starts the countdown, 2 ends a quick
				// upgrade, and 3 follows Timer's completion request.
				default:
					prop.isLock = false;
					string isSuccess = json["success"].ToString();
					if (isSuccess == "True" || isSuccess == "true")
					{
						if (dict.Contains("reqType"))
						{
							switch (json["reqType"].ToString())
							{
								case "1":
									message = "技能升级学习开始";
									upgradeStatus.skillName = json["type"].ToString();
									upgradeStatus.isUpgrade = true;
									upgradeStatus.skillName = type;
									DisplayTime(int.Parse(type), true);
									// Start and now are both the local clock, so Timer's first
									// pass sees zero elapsed time and counts the full train time.
									upgradeStatus.startUpSkillServerTime = upgradeStatus.nowServerTime = System.DateTime.Now.ToString();
									StartCoroutine("Timer", int.Parse(json["type"].ToString()));
									keyDown = string.Empty;
									break;
								case "2":
									Menu._instance.ShowMessage("技能升级成功");
									StopCoroutine("Timer");
									upgradeStatus.isUpgrade = false;
									Dictionary<string, string> info1 = new Dictionary<string, string>();
									info1.Add("action", upgradeStatus.skillName);
									info1.Add("reqType", "0");
									UpgradeSkill(info1);
									keyDown = string.Empty;
									// Returns early after re-querying the slot; the reqType 0
									// reply redraws it.
									return;
								case "3":
									type = upgradeStatus.skillName;
									Dictionary<string, string> info2 = new Dictionary<string, string>();
									info2.Add("action", upgradeStatus.skillName);
									info2.Add("reqType", "0");
									UpgradeSkill(info2);
									break;
								default:
									break;
							}
							// Leaves the default case, skipping the failure text. It is reached
							// only when success is true and reqType is present.
							break;
						}
					}
					message = "技能升级失败";
					break;
			}
			// Messages appear only for user-triggered replies.
			if (!reqUnlockInfo)
			{
				Menu._instance.ShowMessage(message);
			}
		}
		prop.unlockLv = dict.Contains("unlocklv") ? int.Parse(json["unlocklv"].ToString()) : 0;
		prop.skillLevel = dict.Contains("NowSkillLv") ? int.Parse(json["NowSkillLv"].ToString()) : -1;
		prop.skillGold = dict.Contains("gold") ? int.Parse(json["gold"].ToString()) : -1;
		prop.skillGem = dict.Contains("diamond") ? int.Parse(json["diamond"].ToString()) : -1;
		if (dict.Contains("skillEffect"))
		{
			prop.skillContent = json["skillEffect"].ToString();
		}
		if (dict.Contains("nextSkillEffect"))
		{
			prop.nextSkillContext = json["nextSkillEffect"].ToString();
		}
		if (dict.Contains("trainTime"))
		{
			// Train time arrives in minutes; for example, 90 gives "01:30:00", which Timer reads
			// back with TimeSpan.Parse.
			prop.skillTime = TimeSpan.FromMinutes(double.Parse(json["trainTime"].ToString())).ToString();
		}
		prop.gold = dict.Contains("LeftGold") ? int.Parse(json["LeftGold"].ToString()) : -1;
		prop.diamond = dict.Contains("LeftDiamond") ? int.Parse(json["LeftDiamond"].ToString()) : -1;
		prop.quickUpDiamond = dict.Contains("quickupDiamond") ? int.Parse(json["quickupDiamond"].ToString()) : -1;
		if (dict.Contains("preSkillName"))
		{
			prop.skillAssistName = json["preSkillName"].ToString();
			int id = 0;
			// Maps the prerequisite name to its slot. Unknown names map to 0, and id 0 also skips
			// the blink.
			switch (prop.skillAssistName)
			{
				case "毅力":
					id = 2;
					break;
				case "观察力":
					id = 1;
					break;
				case "金库":
					id = 4;
					break;
				case "投资":
					id = 3;
					break;
				default:
					id = 0;
					break;
			}
			prop.skillAssistID = id;
			if (!reqUnlockInfo && id != 0)
			{
				StartCoroutine("SkillAnim", skillItem[id]);
			}
		}
		else
		{
			prop.skillAssistName = string.Empty;
		}
		prop.skillAssistLv = dict.Contains("preSkillLv") ? int.Parse(json["preSkillLv"].ToString()) : -1;

		// Caches the reply, except for max-level replies and reqType 1 (upgrade start) replies,
		// which keep the earlier cached data.
		if (message != "已满级" && json["reqType"].ToString() != "1")
		{
			skillProp[int.Parse(type)] = prop;
		}
		// Max level caches a fresh SkillProp holding only the marker, which hides the hint for
		// this slot.
		if (message == "已满级")
		{
			skillProp[int.Parse(type)] = new SkillProp();
			skillProp[int.Parse(type)].nextSkillContext = "已满级";
			prop.nextSkillContext = "已满级";
		}
		SetSkill(prop, int.Parse(type));
		if (dict.Contains("nowServerTime"))
		{
			upgradeStatus.nowServerTime = json["nowServerTime"].ToString();
		}
		if (dict.Contains("startUpSkillServerTime"))
		{
			upgradeStatus.startUpSkillServerTime = json["startUpSkillServerTime"].ToString();
		}
		// startUpSkillServerTime is shared state that stays set until Timer reaches zero and
		// clears it. Meanwhile, any reqType 0 reply marks its own slot as upgrading and starts
		// Timer for it.
		if (!string.IsNullOrEmpty(upgradeStatus.startUpSkillServerTime) && json["reqType"].ToString() == "0")
		{
			upgradeStatus.isUpgrade = true;
			upgradeStatus.skillName = type;
			DisplayTime(int.Parse(type), true);
			StartCoroutine("Timer", int.Parse(type));
		}
		else if (json["reqType"].ToString() != "1")
		{
			DisplayTime(int.Parse(type), false);
		}

		// The reply for slot 5 ends the loading indicator and enables hints.
		if (int.Parse(type) == 5)
		{
			Menu._instance.StopLoading();
			isLoading = false;
		}

		keyDown = string.Empty;
	}

	/// <summary>
	/// Shows or hides the slot's time label together with its progress bar.
	/// </summary>
	private void DisplayTime(int i,bool isShow)
	{
		skillItem[i].transform.Find("SkillTime").GetComponent<UILabel>().enabled = isShow;
		skillItem[i].transform.Find("SkillTime/Progress").gameObject.SetActive(isShow);
	}

	/// <summary>
	/// Shared record of the single running upgrade; all fields are strings or flags filled from
	/// replies.
	/// </summary>
	private class UpgradeStatus
	{
		public string skillName;
		public bool isUpgrade;
		public string nowServerTime = string.Empty;
		public string startUpSkillServerTime = string.Empty;

		public UpgradeStatus(string skillName, string nowServerTime, string startUpSkillServerTime, bool isUpgrade)
		{
			this.skillName = skillName;
			this.nowServerTime = nowServerTime;
			this.startUpSkillServerTime = startUpSkillServerTime;
			this.isUpgrade = isUpgrade;
		}
	}

	/// <summary>
	/// Reads the train time back from the slot label that SetSkill wrote and computes remaining =
	/// train - (now - start), held as a DateTime offset from zero ticks.
	/// </summary>
	IEnumerator Timer(int skillType)
	{
		DateTime d1 = new DateTime(0);
		TimeSpan timeSpan = new TimeSpan(0);
		TimeSpan skillTrainTime = TimeSpan.Parse(skillItem[skillType].transform.Find("SkillTime").GetComponent<UILabel>().text);
		DateTime startTrainTime = Convert.ToDateTime(upgradeStatus.startUpSkillServerTime);
		UILabel label = skillItem[skillType].transform.Find("SkillTime").GetComponent<UILabel>();
		UISlider slider = skillItem[skillType].transform.Find("SkillTime/Progress").GetComponent<UISlider>();
		// For example, with train 01:30:00, start 10:00 and now 10:20, elapsed is 20 min and d1
		// becomes 01:10:00. If elapsed exceeds the train time, d1 stays zero and the first loop
		// pass completes.
		timeSpan = Convert.ToDateTime(upgradeStatus.nowServerTime) - startTrainTime;
		Debug.Log(timeSpan + "  " + skillTrainTime);
		if (timeSpan.TotalSeconds > skillTrainTime.TotalSeconds)
		{
			d1=d1.AddSeconds(0);
			upgradeStatus.isUpgrade = false;
		}
		else
		{
			d1 = d1.AddSeconds(skillTrainTime.TotalSeconds - timeSpan.TotalSeconds);
		}
		while (true)
		{
			// At zero it clears the shared status and asks the server to finish the upgrade with
			// reqType 3, then ends.
			if (d1 == new DateTime(0))
			{
				Menu._instance.ShowMessage("技能升级完成");
				upgradeStatus.isUpgrade = false;
				upgradeStatus.startUpSkillServerTime = string.Empty;
				upgradeStatus.nowServerTime = string.Empty;
				Dictionary<string, string> info = new Dictionary<string, string>();
				info.Add("action", skillType.ToString());
				info.Add("reqType", "3");
				SendMessage("UpgradeSkill", info);
				break;
			}
			// 10,000,000 ticks is one second. More than a second left steps down by one second;
			// otherwise d1 snaps to zero and completes on the next pass.
			if (d1.Ticks > 10000000)
			{
				d1 = d1.AddSeconds(-1);
			}
			else
			{
				d1 = new DateTime(0);
			}
			label.text = d1.ToString("HH:mm:ss");
			// Progress is the elapsed fraction; with 70 of 90 minutes left, it is 1 - 70/90 ≈
			// 0.22.
			slider.value = 1-Convert.ToSingle((d1 - new DateTime(0)).TotalSeconds / (skillTrainTime.TotalSeconds));
			yield return new WaitForSeconds(1);
		}
	}
	/// <summary>
	/// Blinks a prerequisite slot for 20 steps of 0.1 s, about two seconds, then restores full
	/// alpha.
	/// </summary>
	IEnumerator SkillAnim(GameObject obj)
	{
		UISprite sp = obj.GetComponent<UISprite>();
		for (int i = 0; i < 20; i++)
		{
			sp.alpha = Mathf.PingPong(Time.time * 2.5f, 1.1f);
			yield return new WaitForSeconds(0.1f);
		}
		sp.alpha = 1;
		yield return 0;
	}
	public void OnSelectEvent()
	{
		// Slot index comes from the selected object's name, as in OnClickEvent. The switch maps it
		// to a layout slot n for the hint position tables; for example, i = 5 gives n = 1,
		// position (-450, 50, 0), background entry 1 and flip Both.
		int i = int.Parse(UICamera.selectedObject.name.Remove(0, 6)) - 1;
		int n = 0;
		switch (i)
		{
			case 0:
				n = 0;
				break;
			case 5:
				n = 1;
				break;
			case 2:
				n = 2;
				break;
			case 4:
				n = 3;
				break;
			case 1:
				n = 4;
				break;
			case 3:
				n = 5;
				break;
		}
		
		// The mapping runs before this check, but nothing is drawn while replies are still
		// loading.
		if (isLoading)
		{
			return;
		}
		
		skillHint.gameObject.SetActive(skillProp[i].nextSkillContext == "已满级" ? false : true);
		// The arrow is flipped only for layout slot 5.
		skillHint.transform.Find("up").GetComponent<UISprite>().flip = n == 5 ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
		// Restarts the fade-in each time the selection changes.
		skillHint.GetComponent<TweenAlpha>().ResetToBeginning();
		skillHint.GetComponent<TweenAlpha>().PlayForward();
		skillHint.transform.localPosition = skillHintPos[n];
		skillHint.transform.Find("bg").localPosition = hintBgPos[n % 2];
		skillHint.transform.Find("bg").GetComponent<UISprite>().flip = hintBgFilp[n];
		skillHint.transform.Find("SkillContent_1").GetComponent<UILabel>().text = skillExplain[i];
		if (!string.IsNullOrEmpty(skillProp[i].nextSkillContext))
		{
			skillHint.transform.Find("Skill_Value").GetComponent<UILabel>().text = skillProp[i].nextSkillContext;
		}
		skillHint.transform.Find("SkillContent_2").GetComponent<UILabel>().text = skillContent2[n];
		// The prerequisite row uses the required slot's icon. Its check mark shows when that
		// slot's level label is at least the required level, so the label must hold an integer.
		if (!string.IsNullOrEmpty(skillProp[i].skillAssistName) && skillProp[i].skillAssistLv >= 0)
		{
			skillHint.transform.Find("PreLv_Sprite").GetComponent<UISprite>().enabled = true;
			skillHint.transform.Find("PreLv_Sprite").GetComponent<UISprite>().spriteName = skillItem[skillProp[i].skillAssistID].transform.Find("SkillSprite").GetComponent<UISprite>().spriteName;
			skillHint.transform.Find("PreLv_Value").GetComponent<UILabel>().text = skillProp[i].skillAssistName + skillProp[i].skillAssistLv + "级";
			skillHint.transform.Find("PreLv_Condition").gameObject.SetActive(true);
			skillHint.transform.Find("PreLv_Condition").GetComponent<UISprite>().enabled = int.Parse(skillItem[skillProp[i].skillAssistID].transform.Find("SkillLevel").GetComponent<UILabel>().text) >= skillProp[i].skillAssistLv ? true : false;
		}
		else
		{
			skillHint.transform.Find("PreLv_Sprite").GetComponent<UISprite>().enabled = false;
			skillHint.transform.Find("PreLv_Value").GetComponent<UILabel>().text = string.Empty;
			skillHint.transform.Find("PreLv_Condition").gameObject.SetActive(false);
		}
		skillHint.transform.Find("UserLv_Value").GetComponent<UILabel>().text = skillProp[i].unlockLv.ToString();
		// Each check mark compares a cached requirement with the account level or the header
		// labels, which must hold integers for int.Parse.
		skillHint.transform.Find("UserLv_Condition").GetComponent<UISprite>().enabled = skillProp[i].unlockLv <= GlobalConst.account.level ? true : false;
		skillHint.transform.Find("Gold_Value").GetComponent<UILabel>().text = skillProp[i].skillGold.ToString();
		skillHint.transform.Find("Gold_Condition").GetComponent<UISprite>().enabled = skillProp[i].skillGold <= int.Parse(gold.text) ? true : false;
		skillHint.transform.Find("Diamond_Value").GetComponent<UILabel>().text = skillProp[i].skillGem.ToString();
		skillHint.transform.Find("Diamond_Condition").GetComponent<UISprite>().enabled = skillProp[i].skillGem <= int.Parse(diamond.text) ? true : false;
		if (!string.IsNullOrEmpty(skillProp[i].skillTime))
		{
			skillHint.transform.Find("Time_Value").GetComponent<UILabel>().text = skillProp[i].skillTime;
		}
	}
}
