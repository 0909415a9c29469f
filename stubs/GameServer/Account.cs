// 替身: 游戏服务器 (stand-in for the game server, which cannot be had here)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using GameProtocol.dto;
using GameProtocol.dto.charge;
using GameProtocol.dto.Robot;
using GameProtocol.OpCode;

namespace GameServer
{
    /// <summary>
    /// 一个账户 (游客或手机) 的全部状态
    /// </summary>
    public class Account
    {
        public string uid;
        public string name;
        public int headid = 1;
        public string phone;
        public string password;                     // 大写十六进制 MD5
        public int level = 1;
        public int exp;
        public int gold = Rules.StartGold;
        public int diamond = Rules.StartDiamond;
        public uint[] expCards = { 2, 2, 2, 2 };    // 经验卡 1.2 / 1.5 / 2.0 / 3.0
        public uint eggs = 5;
        public uint updown = 5;
        public int unlocked = 1;                    // 已解锁的学校数
        public int[] skillLv = new int[6];          // 敏捷 观察力 毅力 投资 金库 吸金力
        public int training = -1;                   // 正在训练的技能, -1 为无
        public DateTime trainStart;
        public DateTime vaultTime = DateTime.Now;   // 金库上次领取的时间
        public int playTimes;
        public int victoryTimes;
        public int defeatLordTimes;
        public int ljGold;                          // 对局累计赢得的金币
        public int rightProblems;
        public int totalProblems;
        public int bossWins;                        // 在下一所学校连续战胜关主的次数
        public int sglAchieved;                     // 已达成的单局金币成就个数
        public int totalAchieved;                   // 已达成的累计金币成就个数
        public Connection conn;                     // 在线时所在的连接

        public AccountInfoDTO Info(LOGIN_CODE_SRES status)
        {
            return new AccountInfoDTO
            {
                uid = uid, phoneNr = phone, password = password, name = name, level = level,
                headid = headid, honor_name = Rules.Title(level), login_status = status
            };
        }

        public PlayerInfoDTO PlayerInfo(float scoreAddUp)
        {
            return new PlayerInfoDTO { uid = uid, name = name, level = level, headid = headid, honor_name = Rules.Title(level), scoreAddUp = scoreAddUp };
        }

        public OwnedPropsDTO Props()
        {
            return new OwnedPropsDTO
            {
                xpLowCard = expCards[0], xpMidCard = expCards[1], xpHighCard = expCards[2], xpHighestCard = expCards[3],
                eggCount = eggs, updown = updown, goldNr = gold
            };
        }

        /// <summary> 道具: 1 鸡蛋, 2 压半, 3..6 经验卡 1.2/1.5/2.0/3.0 </summary>
        public void AddProp(int type, int count)
        {
            if (type == 1)
            {
                eggs += (uint)count;
            }
            else if (type == 2)
            {
                updown += (uint)count;
            }
            else
            {
                expCards[type - 3] += (uint)count;
            }
        }

        public double InvestVal
        {
            get { return Rules.SkillPct(3, skillLv[3]) / 100.0; }
        }

        public int Treasure
        {
            get { return Rules.Treasure(skillLv[4]); }
        }

        /// <summary> 金库中已积攒的金币: 30*(1-investVal) 分钟充满 treasureVal </summary>
        public int VaultGold(DateTime now)
        {
            double fill = 30 * (1 - InvestVal);
            return (int)(Treasure * Math.Min(1.0, (now - vaultTime).TotalMinutes / fill));
        }

        public DateTime TrainEnd
        {
            get { return trainStart.AddMinutes(Rules.SkillMinutes(skillLv[training] + 1)); }
        }

        /// <summary> 训练时间到了就完成训练 </summary>
        public void UpdateTraining(DateTime now)
        {
            if (training >= 0 && now >= TrainEnd)
            {
                skillLv[training]++;
                training = -1;
            }
        }

        /// <summary> 技能 i 升一级的条件: 满足时为 null, 否则为状态码 </summary>
        public string CheckUpgrade(int i)
        {
            int next = skillLv[i] + 1;
            if (next > Rules.MaxSkillLv)
            {
                return "-4";
            }
            if (level < Rules.SkillUnlockLv(next))
            {
                return "-1";
            }
            if (i > 0 && skillLv[i - 1] < next)
            {
                return "-6";
            }
            if (gold < Rules.SkillGold(next))
            {
                return "-2";
            }
            if (diamond < Rules.SkillDiamond(next))
            {
                return "-3";
            }
            return null;
        }

        /// <summary> 快速完成训练要的钻石: 每 5 分钟 1 颗, 至少 1 颗 </summary>
        public int QuickDiamond(int i, DateTime now)
        {
            if (skillLv[i] >= Rules.MaxSkillLv)
            {
                return 0;
            }
            double minutes = training == i ? (TrainEnd - now).TotalMinutes : Rules.SkillMinutes(skillLv[i] + 1);
            return Math.Max(1, (int)Math.Ceiling(minutes / 5));
        }
    }

    /// <summary>
    /// 游戏的规则和数值表
    /// </summary>
    public static class Rules
    {
        public const int StartGold = 1000;
        public const int StartDiamond = 20;
        public const int MaxLevel = 50;
        public const int MaxSkillLv = 10;
        public const int ExchangeRate = 100;        // 1 钻石换的金币

        // 学校 1..11 的房间金币与回合数 (Level.cs SchoolInfo)
        static readonly int[] prices = { 25, 100, 400, 1500, 5000, 20000, 80000, 250000, 1000000, 4000000, 10000000 };
        static readonly int[] bouts = { 5, 5, 7, 7, 7, 10, 10, 10, 12, 12, 12 };
        public static readonly string[] BossTitles = { "助理教师", "实习教师", "助理讲师", "高级讲师", "硕士生", "博士生", "博士生导师", "教工主席", "副校长", "理事长", "校长" };
        public static readonly string[] SkillNames = { "敏捷", "观察力", "毅力", "投资", "金库", "吸金力" };
        public static readonly string[] RobotNames = { "小明", "阿强", "学霸小王", "题海战神", "知识达人", "路人甲", "问答小能手", "机智的小李" };
        static readonly int[] titleLevels = { 1, 3, 6, 10, 15, 20, 25, 30, 40, 50 };
        static readonly string[] titles = { "学童", "秀才", "举人", "贡士", "进士", "探花", "榜眼", "状元", "翰林", "大学士" };
        // 金币成就: 单局赢得 / 累计赢得的金币达到门槛
        public static readonly int[] SglGold = { 100, 1000, 10000, 100000, 1000000 };
        public static readonly string[] SglNames = { "小有收获", "日进斗金", "一本万利", "盆满钵满", "富可敌国" };
        public static readonly int[] TotalGold = { 1000, 10000, 100000, 1000000, 10000000 };
        public static readonly string[] TotalNames = { "千金之家", "万贯家财", "十万富翁", "百万富翁", "千万富翁" };

        public static int School(int area)
        {
            return Math.Max(1, Math.Min(11, area));
        }

        public static int Price(int school)
        {
            return prices[school - 1];
        }

        public static int Bouts(int school)
        {
            return bouts[school - 1];
        }

        public static string Title(int level)
        {
            string title = titles[0];
            for (int i = 0; i < titleLevels.Length; i++)
            {
                if (level >= titleLevels[i])
                {
                    title = titles[i];
                }
            }
            return title;
        }

        /// <summary> 从 level 升到下一级要的经验 </summary>
        public static int ExpNeed(int level)
        {
            return 100 * level;
        }

        public static float CardRate(BEFORE_GAME_SELECTED_PROP_TYPE card)
        {
            switch (card)
            {
                case BEFORE_GAME_SELECTED_PROP_TYPE.EXP_12: return 1.2f;
                case BEFORE_GAME_SELECTED_PROP_TYPE.EXP_15: return 1.5f;
                case BEFORE_GAME_SELECTED_PROP_TYPE.EXP_20: return 2f;
                case BEFORE_GAME_SELECTED_PROP_TYPE.EXP_30: return 3f;
                default: return 1f;
            }
        }

        /// <summary> 关主与机器人的正确率随学校升高 </summary>
        public static LordDTO Lord(int school, bool boss)
        {
            float normal = boss ? 0.55f + 0.035f * (school - 1) : 0.45f + 0.03f * (school - 1);
            return new LordDTO { _CorrectRateNormal = normal, _CorrectRateKey = normal - 0.1f, boss_Name = boss ? BossTitles[school - 1] : "机器人" };
        }

        public static PlayerInfoDTO BossInfo(int school)
        {
            return new PlayerInfoDTO { uid = "boss" + school, name = BossTitles[school - 1], honor_name = BossTitles[school - 1], level = school, headid = school + 20 };
        }

        // 技能: 下一级 n 的花费、训练时间 (分钟)、解锁等级; 效果为百分比 (金库为容量)
        public static int SkillGold(int n) { return 200 * n * n; }
        public static int SkillDiamond(int n) { return 2 * n; }
        public static int SkillMinutes(int n) { return 5 * n; }
        public static int SkillUnlockLv(int n) { return 2 * n - 1; }
        public static int SkillPct(int skill, int lv) { return skill == 1 || skill == 2 ? 10 * lv : 5 * lv; }
        public static int Treasure(int lv) { return 200 + 100 * lv; }

        public static string SkillEffect(int skill, int lv)
        {
            if (skill == 4)
            {
                return Treasure(lv).ToString();
            }
            return (1 + SkillPct(skill, lv) / 100.0).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary> 促销档位 (UserProtocol 18 首充, 22 低, 24 中, 26 高) </summary>
        public static PromotionEntity Promotion(int command)
        {
            switch (command)
            {
                case 18: return new PromotionEntity { rmb = 1, zsCharge = 10, egg = 5, updown = 5, lowExpCard = 2, zsBonus = 10 };
                case 22: return new PromotionEntity { rmb = 6, zsCharge = 60, egg = 5, updown = 5, lowExpCard = 3, zsBonus = 6 };
                case 24: return new PromotionEntity { rmb = 30, zsCharge = 300, egg = 10, updown = 10, midExpCard = 3, highExpCard = 1, zsBonus = 60 };
                case 26: return new PromotionEntity { rmb = 98, zsCharge = 980, egg = 30, updown = 30, highExpCard = 3, topExpCard = 2, zsBonus = 300 };
                default: return null;
            }
        }
    }

    /// <summary>
    /// 题库中的一道题, 以 JSON 字符串发给客户端 (title, item1..3, type, person, right 1..3)
    /// </summary>
    public class Question
    {
        public string title;
        public string item1;
        public string item2;
        public string item3;
        public string type;
        public string person;
        public int right;

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public string ToJson()
        {
            return JsonSerializer.Serialize(this, options);
        }

        /// <summary> 读程序目录下的 questions.json: { "questions": [ ... ] } </summary>
        public static List<Question> Load()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "questions.json");
            if (!File.Exists(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(Question).Assembly.Location), "questions.json");
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                return doc.RootElement.GetProperty("questions").Deserialize<List<Question>>(options);
            }
        }
    }
}
