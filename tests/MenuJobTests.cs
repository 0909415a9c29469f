extern alias server;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.fight;
using GameProtocol.OpCode;
using NetFrame.auto;
using UnityEngine;
using Xunit;

/// <summary>
/// 主菜单的各项工作: 宿主搭建的 Menu 场景, 回环上的替身服务器, 玩家输入的命令
/// </summary>
public class MenuJobTests
{
    const string M = "UI Root/Menu/";
    const string Skills = M + "SkillUI/";
    const string Shop = M + "Shopping/Market/";
    const string Info = M + "PlayerInfo/";

    static string Message() => Play.Showing("UI Root/Message") ? Play.Text("UI Root/Message/Label") : string.Empty;

    static bool MenuDataIn => SelectOption.isRequireOK && AcquireGold.isRequireOK && AcquireSkill.isRequireOK;

    /// <summary>像另一个客户端那样向替身服务器发 HTTP 表单</summary>
    static string Post(string endpoint, string form)
    {
        using (HttpClient http = new HttpClient())
        {
            StringContent body = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
            return http.PostAsync("http://" + Environment.GetEnvironmentVariable("QUIZ_HTTP_SERVER") + "/" + endpoint, body).Result.Content.ReadAsStringAsync().Result;
        }
    }

    /// <summary>开始训练技能并立刻用钻石完成</summary>
    static void UpgradeSkill(int skill)
    {
        string uid = GlobalConst.account.uid;
        Assert.Contains("\"success\":true", Post("Skill", "uid=" + uid + "&action=" + skill + "&reqType=1"));
        Assert.Contains("\"success\":true", Post("Skill", "uid=" + uid + "&action=" + skill + "&reqType=2"));
    }

    /// <summary>技能界面打开后还会追问几个技能: 走帧直到服务器的日志 0.3 秒 (实际时间) 不再增长</summary>
    static void Quiet(Play play)
    {
        int length = -1;
        Stopwatch quiet = Stopwatch.StartNew();
        play.Until(() =>
        {
            int now = play.ServerLog.ToString().Length;
            if (now != length)
            {
                length = now;
                quiet.Restart();
            }
            return quiet.ElapsedMilliseconds > 300;
        }, "a quiet server");
    }

    /// <summary>点开输入框, 在屏幕键盘上按下 text 的每个键, 再按 ok</summary>
    static void Type(Play play, string input, string keyboard, string text)
    {
        play.Do("click " + input);
        play.Wait(0.6f);
        foreach (char c in text)
        {
            play.Do("click " + keyboard + "/" + c);
        }
        play.Do("click " + keyboard + "/ok");
        play.Wait(0.6f);
    }

    [Fact]
    public void MainMenuShowsTheAccountAndOpensItsScreens()
    {
        using (Play play = new Play())
        {
            play.Do("click LoginMgr/EnterSelect/UserButton");
            play.Until(() => Application.loadedLevelName == "Guide", "the guide");
            play.Do("key Escape");
            play.Until(() => Application.loadedLevelName == "Menu", "the menu");
            play.Frames(1);
            // 等待层一直转, 直到三个回复都到了
            play.Until(() =>
            {
                Assert.True(Play.Showing(M + "WaitServer") || MenuDataIn, "the loading overlay stopped before all replies were in");
                return MenuDataIn && !Play.Showing(M + "WaitServer");
            }, "the menu's data");
            play.Until(() => Play.Text(M + "InfoBar/gold") == "1000", "the info bar's gold");
            Assert.Equal(("1000", "20"), (Play.Text(M + "SelectOption/Message/GoldLabel"), Play.Text(M + "SelectOption/Message/DiamondLabel")));
            Assert.Equal(("1", "0/100", "1000"), (Play.Text(M + "InfoBar/level"), Play.Text(M + "InfoBar/exp"), Play.Text(M + "InfoBar/gold")));
            Assert.Equal((1, 0, 100, 1000, 20), (GlobalConst.nowLevel, GlobalConst.exp, GlobalConst.expTotal, GlobalConst.goldTotal, GlobalConst.diamondTotal));

            play.Do("click " + M + "SelectOption/Playground");
            Assert.Equal("精彩内容，稍后播出.....", Message());

            // 敏捷升一级: 回到主菜单时重新取的数值来自服务器
            UpgradeSkill(0);
            play.Do("click " + M + "SelectOption/Store");
            play.Until(() => Play.Showing(M + "Shopping") && !Play.Showing(M + "SelectOption"), "the shop");
            play.Do("select " + Shop + "Diamond/Item1", "back");
            play.Until(() => Play.Showing(M + "SelectOption") && MenuDataIn && !Play.Showing(M + "WaitServer"), "the menu again");
            play.Frames(2);
            Assert.Equal(("800", "17"), (Play.Text(M + "SelectOption/Message/GoldLabel"), Play.Text(M + "SelectOption/Message/DiamondLabel")));
            Assert.Equal((0.05f, 0f, 0f, 0f), (GlobalConst.scoreRate, GlobalConst.goldRate, GlobalConst.winExpUp, GlobalConst.loseExpUp));

            play.Do("click " + M + "SelectOption/Skill");
            play.Until(() => Play.Showing(M + "SkillUI") && !Play.Showing(M + "SelectOption"), "the skills");
            play.Wait(0.6f);
            play.Do("back");
            play.Until(() => Play.Showing(M + "SelectOption") && !Play.Showing(M + "SkillUI"), "the menu from the skills");

            play.Do("click " + M + "SelectOption/Message");
            play.Until(() => Play.Showing(Info + "InfoBG") && !Play.Showing(M + "SelectOption"), "the player's info");
            play.Wait(0.4f);
            play.Do("back");
            play.Until(() => Play.Showing(M + "SelectOption") && !Play.Showing(M + "PlayerInfo"), "the menu from the player's info");

            play.Wait(0.4f);
            play.Do("back");
            play.Until(() => Application.loadedLevelName == "Login" && Play.Showing("LoginMgr/EnterSelect"), "the login");
            Assert.False(PhotonConnect.GetInstance.isConnected);
        }
    }

    [Fact]
    public void FreeGoldIsCollectedAndTheFillRestarts()
    {
        using (Play play = new Play())
        {
            DateTime start = DateTime.Now;
            play.NewGuestToMenu();
            string gold = M + "SelectOption/Acquiremoney/";
            Assert.Matches("^00:(30:00|29:5)", Play.Text(gold + "Time"));
            // 金库 30 分钟装满 200 金币: 实际时间过 9 秒才有 1 枚
            Thread.Sleep(TimeSpan.FromSeconds(9.5) - (DateTime.Now - start));
            play.Until(() => Play.Text(gold + "goldNum") != "0/200", "gold in the vault");
            Assert.True(Play.Object(gold + "Progress").GetComponent<UISlider>().value > 0);

            play.Do("click " + M + "SelectOption/Acquiremoney");
            play.Until(() => GlobalConst.goldTotal > 1000, "the collected gold");
            play.Frames(3);
            Assert.Matches("^00:(30:00|29:5)", Play.Text(gold + "Time"));
            Assert.Equal("0/200", Play.Text(gold + "goldNum"));
            play.Until(() => Play.Text(M + "SelectOption/Message/GoldLabel") == GlobalConst.goldTotal.ToString(), "the new total");
            Assert.Contains("GetAddUpGold action=0 uid=" + GlobalConst.account.uid + " -> {\"gold\":" + (GlobalConst.goldTotal - 1000) + ",", play.ServerLog.ToString());
        }
    }

    [Fact]
    public void SkillsShowTrainAndFinishWithDiamonds()
    {
        using (Play play = new Play().NewGuestToMenu())
        {
            string badge = M + "SelectOption/Skill/Upgrade";
            Assert.True(Play.Showing(badge));
            play.Do("click " + M + "SelectOption/Skill");
            play.Until(() => Play.Text(Skills + "Scroll View/Skill_6/SkillGold") == "200" && !Play.Showing(M + "WaitServer"), "the six skills");
            Quiet(play);
            for (int i = 1; i <= 6; i++)
            {
                string item = Skills + "Scroll View/Skill_" + i + "/";
                Assert.Equal(("0", "200", "2", "00:05:00"), (Play.Text(item + "SkillLevel"), Play.Text(item + "SkillGold"), Play.Text(item + "SkillGem"), Play.Text(item + "SkillTime")));
            }
            Assert.Equal("答题分数      0%", Play.Text(Skills + "Scroll View/Skill_1/SkillContent"));
            Assert.Equal("金库扩至      200", Play.Text(Skills + "Scroll View/Skill_5/SkillContent"));

            play.Do("click " + Skills + "Scroll View/Skill_1");
            Assert.True(Play.Showing(Skills + "opponent"));
            Assert.Equal(("200", "2", "00:05:00"), (Play.Text(Skills + "opponent/bg/Gold"), Play.Text(Skills + "opponent/bg/Diamond"), Play.Text(Skills + "opponent/bg/Time")));
            play.Do("click " + Skills + "opponent/YES");
            play.Until(() => Play.Text(Skills + "UserInfo/PlayerGold") == "800", "the training's start");
            play.Wait(2);
            UILabel time = Play.Object(Skills + "Scroll View/Skill_1/SkillTime").GetComponent<UILabel>();
            Assert.True(time.enabled);
            Assert.Matches("^00:04:5", time.text);

            // 训练中: 主菜单的升级标记不亮; 回到技能界面, 计时按服务器的开始时间继续
            play.Do("select " + Skills + "Scroll View/Skill_1", "back");
            play.Until(() => Play.Showing(M + "SelectOption") && !Play.Showing(M + "SkillUI") && MenuDataIn, "the menu");
            Assert.False(Play.Showing(badge));
            play.Do("click " + M + "SelectOption/Skill");
            play.Until(() => !Play.Showing(M + "WaitServer") && Play.Text(Skills + "Scroll View/Skill_1/SkillTime").StartsWith("00:04"), "the running timer");
            Quiet(play);

            play.Do("click " + Skills + "Scroll View/Skill_2");
            Assert.Equal("有技能正在升级中！", Message());
            play.Do("click " + Skills + "Scroll View/Skill_1");
            Assert.True(Play.Showing(Skills + "quickUpgrade"));
            Assert.Equal(("敏捷度", "1"), (Play.Text(Skills + "quickUpgrade/bg/SkillName"), Play.Text(Skills + "quickUpgrade/bg/SkillDiamond")));
            play.Do("click " + Skills + "quickUpgrade/YES_QuickUpgrade");
            play.Until(() => Play.Text(Skills + "Scroll View/Skill_1/SkillLevel") == "1", "the finished skill");
            Assert.Equal("技能升级成功", Message());
            Assert.Equal(("800", "17", "5%"), (Play.Text(Skills + "UserInfo/PlayerGold"), Play.Text(Skills + "UserInfo/PlayerDiamond"), Play.Text(Skills + "Scroll View/Skill_1/SkillContent").Split(' ').Last()));

            play.Do("select " + Skills + "Scroll View/Skill_1", "back");
            play.Until(() => Play.Showing(M + "SelectOption") && !Play.Showing(M + "SkillUI") && MenuDataIn, "the menu");
            Assert.True(Play.Showing(badge));
        }
    }

    [Fact]
    public void SkillsShortOfGoldOrDiamondsOpenTheNoMoneyPanel()
    {
        using (Play play = new Play().NewGuestToMenu())
        {
            play.Do("click " + M + "SelectOption/Skill");
            play.Until(() => Play.Text(Skills + "Scroll View/Skill_6/SkillGold") == "200" && !Play.Showing(M + "WaitServer"), "the six skills");
            Quiet(play);
            play.Do("click " + Skills + "Scroll View/Skill_2");
            play.Until(() => Message() == "前置技能等级不足", "the missing skill before it");

            // 前五个技能各升一级: 金币用光, 剩 5 颗钻石
            for (int i = 0; i < 5; i++)
            {
                UpgradeSkill(i);
            }
            play.Do("click " + Skills + "Scroll View/Skill_6");
            play.Until(() => Play.Showing(Skills + "noMoney"), "the no-money panel");
            Assert.Equal("您的金币不足，请去商店兑换", Play.Text(Skills + "noMoney/bg/Label"));
            play.Do("click " + Skills + "noMoney/Close");
            Assert.False(Play.Showing(Skills + "noMoney"));

            Assert.Contains("\"success\":\"true\"", Post("Charge", "uid=" + GlobalConst.account.uid + "&action=0&diamondNr=5"));
            play.Do("click " + Skills + "Scroll View/Skill_6");
            play.Until(() => Play.Showing(Skills + "noMoney"), "the no-money panel");
            Assert.Equal("您的钻石不足，请去商店购买", Play.Text(Skills + "noMoney/bg/Label"));
            play.Do("click " + Skills + "noMoney/GoShopping");
            play.Until(() => Play.Showing(M + "Shopping") && !Play.Showing(M + "SkillUI"), "the shop");
            Assert.Equal(3, GlobalConst.shoppingType);
        }
    }

    /// <summary>另一个客户端: 以这个账户登录, 在第 11 所学校连胜关主, 直到 level 级</summary>
    static void WinBossFights(Play play, string uid, int level)
    {
        using (TcpClient tcp = new TcpClient("127.0.0.1", play.SocketPort))
        {
            NetworkStream stream = tcp.GetStream();
            object Ask(byte type, int command, object message)
            {
                byte[] data = MessageEncoding.Encode(new SocketModel(type, 11, command, message));
                stream.Write(data, 0, data.Length);
                return MessageEncoding.Read(stream).message;
            }
            Assert.Equal(LOGIN_CODE_SRES.LOGIN_OK, ((AccountInfoDTO)Ask(0, LoginProtocol.LOGIN_GUEST_CREQ, uid)).login_status);
            for (int won = 0; won < level * 10; won++)
            {
                Ask(1, UserProtocol.GET_DEFEAT_LORD_CREQ, null);
                Ask(2, MatchProtocol.ENTER_CREQ, new BeforeMatchDTO());
                Ask(6, FightProtocol.ENTER_CREQ, null);
                if (((RecvResultDTO)Ask(6, FightRobotProtocol.SUBMIT_RATE_CREQ, new SubmitRateDTO { score = 1 })).level >= level)
                {
                    return;
                }
            }
        }
    }

    [Fact]
    public void AMaxedSkillSaysItIsFull()
    {
        using (Play play = new Play().NewGuestToMenu())
        {
            string uid = GlobalConst.account.uid;
            play.Wait(0.4f);
            play.Do("back");
            play.Until(() => Application.loadedLevelName == "Login" && play.ServerLog.ToString().Contains("connection 1 closed"), "the logout");
            // 满级 10 要 19 级; 钻石来自升级的奖励
            WinBossFights(play, uid, 19);
            for (int lv = 0; lv < server::GameServer.Rules.MaxSkillLv; lv++)
            {
                UpgradeSkill(0);
            }
            play.Until(() => play.ServerLog.ToString().Contains("connection 2 closed"), "the other client's logout");

            play.Do("click LoginMgr/EnterSelect/UserButton");
            play.Until(() => Application.loadedLevelName == "Menu" && MenuDataIn, "the menu");
            play.Do("click " + M + "SelectOption/Skill");
            play.Until(() => Play.Text(Skills + "Scroll View/Skill_1/SkillLevel") == "10" && !Play.Showing(M + "WaitServer"), "the maxed skill");
            Quiet(play);
            Assert.True(Play.Object(Skills + "Scroll View/Skill_1/Full").GetComponent<UILabel>().enabled);
            Assert.False(Play.Object(Skills + "Scroll View/Skill_2/Full").GetComponent<UILabel>().enabled);
            play.Do("click " + Skills + "Scroll View/Skill_1");
            Assert.Equal("已满级", Message());
            Assert.False(Play.Showing(Skills + "opponent"));
        }
    }
}
