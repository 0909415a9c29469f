// 替身: 游戏服务器 (stand-in for the game server, which cannot be had here)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace GameServer
{
    /// <summary>
    /// HTTP 接口 (POST 表单, 回一个 JSON 对象): GetUserInfo, GetAddUpGold, Skill, Charge
    /// </summary>
    public partial class Server
    {
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        void HttpLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve(context);
                }
                catch (Exception e)
                {
                    Log("http error: " + e.Message);
                    context.Response.Abort();
                }
            }
        }

        void Serve(HttpListenerContext context)
        {
            Dictionary<string, string> form = ReadForm(context.Request);
            string endpoint = context.Request.Url.AbsolutePath.Trim('/');
            Dictionary<string, object> reply;
            lock (sync)
            {
                switch (endpoint)
                {
                    case "GetUserInfo":
                        reply = GetUserInfo(form);
                        break;
                    case "GetAddUpGold":
                        reply = GetAddUpGold(form);
                        break;
                    case "Skill":
                        reply = Skill(form);
                        break;
                    case "Charge":
                        reply = Charge(form);
                        break;
                    default:
                        reply = null;
                        break;
                }
            }
            string text = reply == null ? "{\"error\":\"no such endpoint\"}" : JsonSerializer.Serialize(reply, json);
            StringBuilder request = new StringBuilder();
            foreach (KeyValuePair<string, string> f in form)
            {
                request.Append(' ').Append(f.Key).Append('=').Append(f.Value);
            }
            Log("http " + endpoint + request + " -> " + text);
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary> 查询串与 urlencoded 表单的字段 </summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            AddFields(form, HttpUtility.ParseQueryString(request.Url.Query));
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    AddFields(form, HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }
            return form;
        }

        static void AddFields(Dictionary<string, string> form, NameValueCollection fields)
        {
            foreach (string key in fields.AllKeys)
            {
                if (key != null)
                {
                    form[key] = fields[key];
                }
            }
        }

        static Dictionary<string, object> Reply(params object[] pairs)
        {
            Dictionary<string, object> reply = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                reply[(string)pairs[i]] = pairs[i + 1];
            }
            return reply;
        }

        static string Field(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : null;
        }

        static int IntField(Dictionary<string, string> form, string key)
        {
            int value;
            return int.TryParse(Field(form, key), out value) ? value : -1;
        }

        Account FindAccount(Dictionary<string, string> form)
        {
            Account a;
            string uid = Field(form, "uid");
            return uid != null && accounts.TryGetValue(uid, out a) ? a : null;
        }

        static int Percent(int part, int whole)
        {
            return whole == 0 ? 0 : part * 100 / whole;
        }

        // ---------------- GetUserInfo ----------------

        Dictionary<string, object> GetUserInfo(Dictionary<string, string> form)
        {
            Account a = FindAccount(form);
            string phone = Field(form, "phone");
            switch (IntField(form, "action"))
            {
                case 0:
                    if (a == null)
                    {
                        return Reply("success", false);
                    }
                    return Reply(
                        "goldRate", Rules.SkillPct(5, a.skillLv[5]), "scoreRate", Rules.SkillPct(0, a.skillLv[0]),
                        "expSuccessRate", Rules.SkillPct(1, a.skillLv[1]), "expFailRate", Rules.SkillPct(2, a.skillLv[2]),
                        "level", a.level, "exp", a.exp, "totalExp", Rules.ExpNeed(a.level),
                        "leftGold", a.gold, "leftDiamond", a.diamond,
                        "victoryTimes", a.victoryTimes, "playTimes", a.playTimes, "victoryRate", Percent(a.victoryTimes, a.playTimes),
                        "defeatLordTimes", a.defeatLordTimes, "LJGold", a.ljGold,
                        "rightProblems", a.rightProblems, "rightRate", Percent(a.rightProblems, a.totalProblems),
                        "mkMoneylv", a.skillLv[5], "agilitylv", a.skillLv[0], "observationlv", a.skillLv[1], "willpowerLv", a.skillLv[2]);
                case 1:
                    // 头像: 取 headid 中的数字 ("3" 或 "Head3")
                    string digits = string.Empty;
                    foreach (char ch in Field(form, "headid") ?? string.Empty)
                    {
                        if (char.IsDigit(ch))
                        {
                            digits += ch;
                        }
                    }
                    int head = 0;
                    bool changed = a != null && int.TryParse(digits, out head) && head > 0;
                    if (changed)
                    {
                        a.headid = head;
                    }
                    return Reply("success", changed ? "true" : "false");
                case 3:
                {
                    // 发验证码: 绑定时给 uid 的账户, 找回密码时给绑了这个手机号的账户
                    Account owner = ByPhone(phone);
                    Account target = a ?? owner;
                    bool sent = !string.IsNullOrEmpty(phone) && target != null && (owner == null || owner == target);
                    if (sent)
                    {
                        string code = random.Next(100000, 1000000).ToString();
                        smsCodes[phone] = code;
                        Log("SMS to " + phone + ": " + code);
                    }
                    return Reply("success", sent);
                }
                case 2:
                {
                    // 验证码对了: 绑定手机号并设密码
                    Account owner = ByPhone(phone);
                    Account target = a ?? owner;
                    string code = phone == null ? null : Field(smsCodes, phone);
                    string pwd = Field(form, "pwd");
                    bool bound = target != null && code != null && code == Field(form, "sms") && !string.IsNullOrEmpty(pwd)
                        && (owner == null || owner == target);
                    if (bound)
                    {
                        smsCodes.Remove(phone);
                        target.phone = phone;
                        target.password = pwd;
                        Log("account " + target.uid + " bound to phone " + phone);
                    }
                    return Reply("success", bound);
                }
                default:
                    return Reply("success", false);
            }
        }

        // ---------------- GetAddUpGold (金库) ----------------

        Dictionary<string, object> GetAddUpGold(Dictionary<string, string> form)
        {
            Account a = FindAccount(form);
            DateTime now = DateTime.Now;
            if (a == null)
            {
                return Reply("success", false);
            }
            switch (IntField(form, "action"))
            {
                case 1:
                    return Reply("timestamp", now.ToString(TimeFormat), "lastReqTime", a.vaultTime.ToString(TimeFormat),
                        "investVal", a.InvestVal, "treasureVal", a.Treasure, "success", true);
                case 0:
                    int gold = a.VaultGold(now);
                    a.gold += gold;
                    a.vaultTime = now;
                    return Reply("gold", gold, "success", true);
                default:
                    return Reply("success", false);
            }
        }

        // ---------------- Skill ----------------

        /// <summary>
        /// action = 技能 0..5 (6: 有没有能升级的技能); reqType 0 查询, 1 开始训练, 2 用钻石立刻完成, 3 训练时间到了完成
        /// </summary>
        Dictionary<string, object> Skill(Dictionary<string, string> form)
        {
            string action = Field(form, "action");
            string reqType = Field(form, "reqType") ?? "0";
            if (string.IsNullOrEmpty(action))
            {
                return Reply("statusCode", "100");
            }
            Account a = FindAccount(form);
            if (a == null)
            {
                return Reply("type", action, "reqType", reqType, "statusCode", "101");
            }
            DateTime now = DateTime.Now;
            // 完成训练时容许客户端计时慢几秒
            a.UpdateTraining(reqType == "3" ? now.AddSeconds(5) : now);
            int i = IntField(form, "action");
            if (i == 6)
            {
                bool possible = false;
                for (int k = 0; k < 6; k++)
                {
                    possible |= a.CheckUpgrade(k) == null;
                }
                return Reply("type", "6", "reqType", reqType, "statusCode", a.training < 0 && possible ? "1" : "0");
            }
            if (i < 0 || i > 5)
            {
                return Reply("type", action, "reqType", reqType, "statusCode", "100");
            }
            string status = null;
            bool? success = null;
            switch (reqType)
            {
                case "1":
                    status = a.CheckUpgrade(i);
                    if (status == null)
                    {
                        status = "0";
                        success = a.training < 0;
                        if (a.training < 0)
                        {
                            a.gold -= Rules.SkillGold(a.skillLv[i] + 1);
                            a.diamond -= Rules.SkillDiamond(a.skillLv[i] + 1);
                            a.training = i;
                            a.trainStart = now;
                        }
                    }
                    break;
                case "2":
                    int cost = a.QuickDiamond(i, now);
                    if (a.training == i && a.diamond < cost)
                    {
                        status = "-5";
                    }
                    else
                    {
                        status = "0";
                        success = a.training == i;
                        if (a.training == i)
                        {
                            a.diamond -= cost;
                            a.skillLv[i]++;
                            a.training = -1;
                        }
                    }
                    break;
                case "3":
                    status = "0";
                    success = a.training != i;
                    break;
                default:
                    if (a.training != i)
                    {
                        status = a.CheckUpgrade(i);
                    }
                    break;
            }
            int lv = a.skillLv[i];
            bool full = lv >= Rules.MaxSkillLv;
            Dictionary<string, object> reply = Reply("type", i.ToString(), "reqType", reqType);
            if (status != null)
            {
                reply["statusCode"] = status;
            }
            if (success.HasValue)
            {
                reply["success"] = success.Value;
            }
            reply["NowSkillLv"] = lv;
            reply["gold"] = full ? 0 : Rules.SkillGold(lv + 1);
            reply["diamond"] = full ? 0 : Rules.SkillDiamond(lv + 1);
            reply["LeftGold"] = a.gold;
            reply["LeftDiamond"] = a.diamond;
            reply["skillEffect"] = Rules.SkillEffect(i, lv);
            reply["nextSkillEffect"] = full ? "已满级" : Rules.SkillEffect(i, lv + 1);
            reply["trainTime"] = full ? 0 : Rules.SkillMinutes(lv + 1);
            reply["quickupDiamond"] = a.QuickDiamond(i, now);
            reply["unlocklv"] = Rules.SkillUnlockLv(full ? lv : lv + 1);
            if (i > 0)
            {
                reply["preSkillName"] = Rules.SkillNames[i - 1];
                reply["preSkillLv"] = full ? lv : lv + 1;
            }
            reply["nowServerTime"] = now.ToString(TimeFormat);
            reply["startUpSkillServerTime"] = a.training == i ? a.trainStart.ToString(TimeFormat) : string.Empty;
            return reply;
        }

        // ---------------- Charge (商店) ----------------

        /// <summary> action 0: diamondNr 颗钻石按 rate 换金币 (0 颗即查询); action 1: 用 diamondNr 颗钻石买 propNr 个 propType 道具 </summary>
        Dictionary<string, object> Charge(Dictionary<string, string> form)
        {
            Account a = FindAccount(form);
            int diamonds = IntField(form, "diamondNr");
            switch (IntField(form, "action"))
            {
                case 0:
                    bool exchanged = a != null && diamonds >= 0 && diamonds <= a.diamond;
                    if (exchanged)
                    {
                        a.diamond -= diamonds;
                        a.gold += diamonds * Rules.ExchangeRate;
                    }
                    return Reply("success", exchanged ? "true" : "false", "leftZS", a == null ? 0 : a.diamond,
                        "leftGold", a == null ? 0 : a.gold, "rate", Rules.ExchangeRate);
                case 1:
                    int count = IntField(form, "propNr");
                    int type = IntField(form, "propType");
                    bool bought = a != null && count > 0 && type >= 1 && type <= 6 && diamonds > 0 && diamonds <= a.diamond;
                    if (bought)
                    {
                        a.diamond -= diamonds;
                        a.AddProp(type, count);
                    }
                    return Reply("success", bought, "leftZS", a == null ? 0 : a.diamond);
                default:
                    return Reply("success", false);
            }
        }
    }
}
