/*
 * Tests the main menu through a Play session against a loopback server. Helpers click paths under
 * UI Root/Menu, type on the on-screen keyboard, and post straight to the server to give an account
 * skills or diamonds. They wait for replies by polling labels, the three menu flags or a quiet
 * server log. Most tests start from NewGuestToMenu and check labels, globals and log lines for the
 * gold vault, skills, player info, phone binding, shop and heartbeat. A few build GameObjects by
 * hand with Attach and step the host directly to check SelectButton, TabType, BtnRotation and
 * GamePattern on their own. WinBossFights logs in as a second raw TCP client to level the account,
 * and the server alias supplies the skill cap.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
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
    /// <summary>
    /// Every menu path in T, S and Click is relative to this root. The other constants are
    /// sub-paths of it.
    /// </summary>
    const string M = "UI Root/Menu/";
    const string Skills = "SkillUI/";
    const string Item = Skills + "Scroll View/Skill_";
    const string Shop = "Shopping/Market/";
    const string Info = "PlayerInfo/";

    static string T(string path) => Play.Text(M + path);

    static bool S(string path) => Play.Showing(M + path);

    /// <summary>
    /// Returns empty while the popup is hidden, so an old label text is never read as a new
    /// message.
    /// </summary>
    static string Message() => Play.Showing("UI Root/Message") ? Play.Text("UI Root/Message/Label") : string.Empty;

    /// <summary>
    /// True once SelectOption, AcquireGold and AcquireSkill all report their requests done. Tests
    /// wait on it after entering the menu.
    /// </summary>
    static bool MenuDataIn => SelectOption.isRequireOK && AcquireGold.isRequireOK && AcquireSkill.isRequireOK;

    /// <summary>
    /// Waits until shown is visible and hidden is not, and uses shown as the wait's description.
    /// </summary>
    static void Swap(Play play, string shown, string hidden) => play.Until(() => S(shown) && !S(hidden), shown);

    static void ToLogin(Play play) => play.Until(() => Application.loadedLevelName == "Login" && Play.Showing("LoginMgr/EnterSelect"), "the login");

    static void Click(Play play, params string[] paths)
    {
        foreach (string path in paths)
        {
            play.Do("click " + M + path);
        }
    }

    /// <summary>开始训练技能并立刻用钻石完成</summary>
    static void UpgradeSkill(int skill)
    {
        // reqType 1 starts training skill number skill, and reqType 2 finishes it at once; both
        // replies must contain success true. The index is zero-based: UpgradeSkill(0) raises the
        // skill shown as Skill_1.
        Assert.Contains("\"success\":true", Play.Post("Skill", "uid", GlobalConst.account.uid, "action", skill.ToString(), "reqType", "1"));
        Assert.Contains("\"success\":true", Play.Post("Skill", "uid", GlobalConst.account.uid, "action", skill.ToString(), "reqType", "2"));
    }

    /// <summary>打开技能界面, 等回复及其引出的追问: 服务器日志 0.3 秒 (实际时间) 不再增长</summary>
    static void OpenSkills(Play play, string firstLevel = "0")
    {
        Click(play, "SelectOption/Skill");
        // The first skill's level and the sixth skill's gem label show the whole list has been
        // filled. WaitServer being hidden shows the reply was handled.
        play.Until(() => T(Item + "1/SkillLevel") == firstLevel && T(Item + "6/SkillGem") != "" && !S("WaitServer"), "the six skills");
        // Starting at -1 makes the first poll see a change and restart the stopwatch, and any
        // later growth of the log restarts it again. The wait therefore ends only after 300 ms of
        // real time with no new log text, however many frames pass.
        int length = -1;
        Stopwatch quiet = Stopwatch.StartNew();
        play.Until(() =>
        {
            if (play.ServerText().Length != length)
            {
                length = play.ServerText().Length;
                quiet.Restart();
            }
            return quiet.ElapsedMilliseconds > 300;
        }, "a quiet server");
    }

    /// <summary>点开输入框, 在屏幕键盘上输入 text</summary>
    static void Type(Play play, string input, string text, string keyboard = M + Info + "Keyboard")
    {
        // The waits before and after let the keyboard open and close. The default keyboard is the
        // player info one; the login keyboard path is passed in when typing on the login scene.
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
        using Play play = new Play();
        play.Do("click LoginMgr/EnterSelect/UserButton");
        play.Until(() => Application.loadedLevelName == "Guide", "the guide");
        play.Do("key Escape");
        play.Until(() => Application.loadedLevelName == "Menu", "the menu");
        // One frame lets the menu start its requests before the overlay is checked.
        play.Frames(1);
        // 等待层一直转, 直到三个回复都到了
        play.Until(() =>
        {
            // The assertion runs on each poll. WaitServer may only be hidden once all three flags
            // are set, so an overlay that closes early fails here.
            Assert.True(S("WaitServer") || MenuDataIn, "the overlay stopped early");
            return MenuDataIn && !S("WaitServer");
        }, "the menu's data");
        play.Until(() => T("InfoBar/gold") == "1000", "the info bar's gold");
        // A new guest has 1000 gold, 20 diamonds, level 1 and 0 of 100 experience.
        Assert.Equal(("1000", "20"), (T("SelectOption/Message/GoldLabel"), T("SelectOption/Message/DiamondLabel")));
        Assert.Equal(("1", "0/100", 1, 0, 100), (T("InfoBar/level"), T("InfoBar/exp"), GlobalConst.nowLevel, GlobalConst.exp, GlobalConst.expTotal));

        Click(play, "SelectOption/Playground");
        // Playground is not open and only shows a message.
        Assert.Equal("精彩内容，稍后播出.....", Message());

        // 敏捷升一级: 回到主菜单时重新取的数值来自服务器
        UpgradeSkill(0);
        // The menu labels change only after the store round trip, from 1000 to 800 gold and from
        // 20 to 17 diamonds.
        Click(play, "SelectOption/Store");
        Swap(play, "Shopping", "SelectOption");
        play.Do("select " + M + Shop + "Diamond/Item1", "back");
        play.Until(() => S("SelectOption") && MenuDataIn && !S("WaitServer"), "the menu again");
        play.Frames(2);
        Assert.Equal(("800", "17"), (T("SelectOption/Message/GoldLabel"), T("SelectOption/Message/DiamondLabel")));
        // The level-1 agility skill gives a score rate of 0.05. The gold rate and both experience
        // bonuses stay 0.
        Assert.Equal((0.05f, 0f, 0f, 0f), (GlobalConst.scoreRate, GlobalConst.goldRate, GlobalConst.winExpUp, GlobalConst.loseExpUp));

        Click(play, "SelectOption/Skill");
        Swap(play, "SkillUI", "SelectOption");
        play.Wait(0.6f);
        play.Do("back");
        Swap(play, "SelectOption", "SkillUI");
        Click(play, "SelectOption/Message");
        Swap(play, Info + "InfoBG", "SelectOption");
        play.Wait(0.4f);
        play.Do("back");
        Swap(play, "SelectOption", "PlayerInfo");
        play.Wait(0.4f);
        play.Do("back");
        // Back from the menu returns to Login and drops the Photon connection.
        ToLogin(play);
        Assert.False(PhotonConnect.GetInstance.isConnected);
    }

    [Fact]
    public void FreeGoldIsCollectedAndTheFillRestarts()
    {
        using Play play = new Play();
        // Taken before NewGuestToMenu so the sleep below counts the setup time.
        DateTime start = DateTime.Now;
        play.NewGuestToMenu();
        string gold = "SelectOption/Acquiremoney/";
        // The vault timer starts at 30:00 and may already show 29:5x.
        Assert.Matches("^00:(30:00|29:5)", T(gold + "Time"));
        // 空的金库点了不算
        Click(play, "SelectOption/Acquiremoney");
        // An empty vault sends no collect request.
        Assert.DoesNotContain("GetAddUpGold action=0", play.ServerText());
        // 金库 30 分钟装满 200 金币: 实际时间过 9 秒才有 1 枚
        Thread.Sleep(Math.Max(0, 9500 - (int)(DateTime.Now - start).TotalMilliseconds));
        play.Until(() => T(gold + "goldNum") != "0/200", "gold in the vault");
        // The progress slider moves along with the count.
        Assert.True(Play.Object(M + gold + "Progress").GetComponent<UISlider>().value > 0);

        Click(play, "SelectOption/Acquiremoney");
        play.Until(() => GlobalConst.goldTotal > 1000, "the collected gold");
        // 金币动画 (2.6 秒) 没放完就离开又回来: 手柄仍能选到收金币的按钮
        UIKeyNavigation navigation = Play.Object(M + gold).GetComponent<UIKeyNavigation>();
        Assert.False(navigation.enabled);
        Click(play, "SelectOption/Message");
        Swap(play, "PlayerInfo", "SelectOption");
        Click(play, Info + "InfoBG/CloseButton");
        Swap(play, "SelectOption", "PlayerInfo");
        Assert.True(navigation.enabled);
        play.Frames(3);
        // After the collect, the vault reads 0/200 and the timer restarts from 30:00. The server's
        // answer reports the gold added, which must equal the rise over 1000.
        Assert.Equal("0/200", T(gold + "goldNum"));
        Assert.Matches("^00:(30:00|29:5)", T(gold + "Time"));
        play.Until(() => T("SelectOption/Message/GoldLabel") == GlobalConst.goldTotal.ToString(), "the new total");
        Assert.Contains("action=0 uid=" + GlobalConst.account.uid + " -> {\"gold\":" + (GlobalConst.goldTotal - 1000) + ",", play.ServerText());
    }

    [Fact]
    public void SkillsShowTrainAndFinishWithDiamonds()
    {
        using Play play = new Play().NewGuestToMenu();
        // The upgrade badge on the Skill button is lit for a new guest.
        const string badge = "SelectOption/Skill/Upgrade";
        Assert.True(S(badge));
        OpenSkills(play);
        for (int i = 1; i <= 6; i++)
        {
            // Each of the six level-0 skills costs 200 gold, 2 diamonds and five minutes.
            Assert.Equal(("0", "200", "2", "00:05:00"), (T(Item + i + "/SkillLevel"), T(Item + i + "/SkillGold"), T(Item + i + "/SkillGem"), T(Item + i + "/SkillTime")));
        }
        Assert.Equal(("答题分数      0%", "金库扩至      200"), (T(Item + "1/SkillContent"), T(Item + "5/SkillContent")));

        // Clicking a skill opens the opponent dialog with the same costs. YES starts training, and
        // gold drops from 1000 to 800.
        Click(play, Item + "1");
        string o = Skills + "opponent/bg/";
        Assert.Equal(("200", "2", "00:05:00"), (T(o + "Gold"), T(o + "Diamond"), T(o + "Time")));
        Click(play, Skills + "opponent/YES");
        play.Until(() => T(Skills + "UserInfo/PlayerGold") == "800", "the training's start");
        // Two seconds in, the time label is enabled and counting down from 00:05:00.
        play.Wait(2);
        Assert.True(Play.Object(M + Item + "1/SkillTime").GetComponent<UILabel>().enabled);
        Assert.Matches("^00:04:5", T(Item + "1/SkillTime"));

        // 训练中升级标记不亮; 再打开技能界面, 计时按服务器的开始时间继续
        play.Do("select " + M + Item + "1", "back");
        play.Until(() => S("SelectOption") && !S("SkillUI") && MenuDataIn, "the menu");
        Assert.False(S(badge));
        OpenSkills(play);
        Assert.StartsWith("00:04", T(Item + "1/SkillTime"));

        // A second skill cannot start while one is training. Clicking the training skill offers to
        // finish it, naming 敏捷度 at 1 diamond.
        Click(play, Item + "2");
        Assert.Equal("有技能正在升级中！", Message());
        Click(play, Item + "1");
        Assert.Equal(("敏捷度", "1"), (T(Skills + "quickUpgrade/bg/SkillName"), T(Skills + "quickUpgrade/bg/SkillDiamond")));
        Click(play, Skills + "quickUpgrade/YES_QuickUpgrade");
        play.Until(() => T(Item + "1/SkillLevel") == "1", "the finished skill");
        Assert.Equal("技能升级成功", Message());
        // After finishing there are 800 gold and 17 diamonds, and the description's last two
        // characters read 5%.
        Assert.Equal(("800", "17", "5%"), (T(Skills + "UserInfo/PlayerGold"), T(Skills + "UserInfo/PlayerDiamond"), T(Item + "1/SkillContent")[^2..]));

        play.Do("select " + M + Item + "1", "back");
        play.Until(() => S("SelectOption") && !S("SkillUI") && MenuDataIn, "the menu");
        // With no training running, the badge lights again.
        Assert.True(S(badge));

        // 快速完成的钻石不够 (-5): 没钱面板照样能关
        Assert.Contains("\"success\":\"true\"", Play.Post("Charge", "uid", GlobalConst.account.uid, "action", "0", "diamondNr", "15"));
        // Skill 1 is now level 1, so the wait expects 1. Starting skill 2 leaves 0 diamonds, and
        // the quick finish then opens the no-money panel with the diamond text.
        OpenSkills(play, "1");
        Click(play, Item + "2", Skills + "opponent/YES");
        play.Until(() => T(Skills + "UserInfo/PlayerDiamond") == "0", "the second training");
        Click(play, Item + "2", Skills + "quickUpgrade/YES_QuickUpgrade");
        play.Until(() => S(Skills + "noMoney"), "the no-money panel");
        Assert.Equal("您的钻石不足，请去商店购买", T(Skills + "noMoney/bg/Label"));
        Click(play, Skills + "noMoney/Close");
        Assert.False(S(Skills + "noMoney"));
    }

    [Fact]
    public void SkillsShortOfGoldOrDiamondsOpenTheNoMoneyPanel()
    {
        using Play play = new Play().NewGuestToMenu();
        OpenSkills(play);
        // Skill 2 cannot be trained before the skill ahead of it.
        Click(play, Item + "2");
        play.Until(() => Message() == "前置技能等级不足", "the skill before it");

        // 前五个技能各升一级: 金币用光, 剩 5 颗钻石
        for (int i = 0; i < 5; i++)
        {
            UpgradeSkill(i);
        }
        // With the gold spent, skill 6 opens the no-money panel with the gold text. After the
        // charge, diamonds are what fall short, and GoShopping opens the shop with shoppingType 3.
        Click(play, Item + "6");
        play.Until(() => S(Skills + "noMoney"), "the no-money panel");
        Assert.Equal("您的金币不足，请去商店兑换", T(Skills + "noMoney/bg/Label"));
        Click(play, Skills + "noMoney/Close");
        Assert.False(S(Skills + "noMoney"));

        Assert.Contains("\"success\":\"true\"", Play.Post("Charge", "uid", GlobalConst.account.uid, "action", "0", "diamondNr", "5"));
        Click(play, Item + "6");
        play.Until(() => S(Skills + "noMoney"), "the no-money panel");
        Assert.Equal("您的钻石不足，请去商店购买", T(Skills + "noMoney/bg/Label"));
        Click(play, Skills + "noMoney/GoShopping");
        Swap(play, "Shopping", "SkillUI");
        Assert.Equal(3, GlobalConst.shoppingType);
    }

    /// <summary>在绑定界面输入手机号, 发验证码</summary>
    static void SendPhone(Play play, string phone)
    {
        Type(play, M + Info + "Bound/CellphoneInput", phone);
        Click(play, Info + "Bound/SendButton");
    }

    /// <summary>在校验界面输入验证码 (缺省为服务器发出的) 和两次密码</summary>
    static string Verify(Play play, string phone, string password, string again, string code = null)
    {
        Swap(play, Info + "Verify", Info + "Bound");
        // Without a given code, the first six-digit code texted to the phone is used. The code
        // used is returned so a caller can pick a different one.
        code ??= Regex.Match(play.ServerText(), "SMS to " + phone + ": (\\d{6})").Groups[1].Value;
        Type(play, M + Info + "Verify/CellphoneInput", code);
        Type(play, M + Info + "Verify/PasswordInput", password);
        Type(play, M + Info + "Verify/ArePasswordInput", again);
        Click(play, Info + "Verify/BoundButton");
        return code;
    }

    [Fact]
    public void PlayerInfoChangesTheHeadAndBindsAPhoneThatLogsIn()
    {
        using Play play = new Play().NewGuestToMenu();
        string uid = GlobalConst.account.uid, bg = Info + "InfoBG/";
        UpgradeSkill(0);
        Click(play, "SelectOption/Message");
        play.Until(() => T(bg + "ScoreUpLevel") == "1" && !S("WaitServer"), "the player's stats");
        // Expects level 1, experience 0 of 100 split over two labels, a 0/0 record, the 5% from
        // the upgrade, and the uid.
        Assert.Equal(("1", "0/", "/100", "0/0", "5%", "UID:" + uid), (T(bg + "LevelLabel"), T(bg + "ExpLabel"), T(bg + "ExpLabel2"), T(bg + "WarLabel"), T(bg + "ScoreUpLabel"), T(bg + "uid")));

        // Head3 is picked and Back closes the chooser, which saves the change. The head sprite and
        // headid both become 3.
        Click(play, bg + "HeadButton", Info + "SelectHead/Scroll View/Head3", Info + "SelectHead/Back");
        play.Until(() => Message() == "头像更改成功！", "the head's change");
        Assert.False(S(Info + "SelectHead"));
        Assert.Equal(("3", 3), (Play.Object(M + bg + "HeadSprite").GetComponent<UISprite>().spriteName, GlobalConst.account.headid));

        Click(play, bg + "BoundButton");
        // Binding texts a code to the number, and Verify types it in with matching passwords.
        SendPhone(play, "13800138000");
        Verify(play, "13800138000", "123456", "123456");
        play.Until(() => Message() == "手机号绑定成功！", "the binding");
        play.Until(() => !S(Info + "Verify"), "the info");

        // 回到登录, 用手机号和密码登录
        Click(play, bg + "CloseButton");
        Swap(play, "SelectOption", "PlayerInfo");
        play.Wait(0.4f);
        play.Do("back");
        ToLogin(play);
        play.Do("click LoginMgr/EnterSelect/TouristrButton");
        play.Until(() => Play.Showing("LoginMgr/Enter"), "the phone login");
        Assert.Equal("13800138000", Play.Text("LoginMgr/Enter/CellphoneInput/Label"));
        // The login scene has its own keyboard, so its path replaces the default.
        Type(play, "LoginMgr/Enter/Password", "123456", "LoginMgr/Keyboard");
        play.Do("click LoginMgr/Enter/EnterButton");
        play.Until(() => Application.loadedLevelName == "Menu" && MenuDataIn, "the menu");
        Assert.Equal(uid, GlobalConst.account.uid);
    }

    [Fact]
    public void PhoneBindingRefusesABadNumberMismatchedPasswordsAndAWrongCode()
    {
        using Play play = new Play().NewGuestToMenu();
        Click(play, "SelectOption/Message");
        Swap(play, Info + "InfoBG", "SelectOption");
        Click(play, Info + "InfoBG/BoundButton");
        SendPhone(play, "12800138000");
        // 12800138000 fails the number check in the client, so no code is texted.
        Assert.Equal("请输入正确的手机号", Message());
        Assert.DoesNotContain("SMS to", play.ServerText());
        SendPhone(play, "13900139000");
        // Mismatched passwords are refused before any binding. The second try uses the right
        // passwords but a code that cannot be the texted one: 111111 if that was 000000, otherwise
        // 000000.
        string code = Verify(play, "13900139000", "123456", "654321");
        Assert.Equal("两次输入的密码不相符", Message());
        Verify(play, "13900139000", "654321", "654321", code == "000000" ? "111111" : "000000");
        play.Until(() => Message() == "手机号绑定失败！", "the refused code");
        // The server refused the code, so it logged no binding.
        Assert.DoesNotContain("bound to phone", play.ServerText());
    }

    [Fact]
    public void ShopExchangesDiamondsBuysPropsAndChargesThroughTheStore()
    {
        using Play play = new Play().NewGuestToMenu();
        string diamonds() => T("Shopping/Player/DiamondLabel");
        Click(play, "SelectOption/Store");
        // At rate 100, the preset 20 diamonds exchange for 2000 gold.
        play.Until(() => diamonds() == "20" && T(Shop + "Gold/exGoldNum") == "2000", "the shop");
        Assert.Equal(("1000", "20", 100), (T("Shopping/Player/GoldLabel"), T(Shop + "Gold/exDiamondNum"), ShoppingGold.rate));

        // 20 颗减到 16, 再加到 17: 换 1700 金币
        play.Do("select " + M + Shop + "Gold/Minus", "key LeftArrow", "key LeftArrow", "key LeftArrow", "key LeftArrow");
        play.Do("select " + M + Shop + "Gold/Plus", "key RightArrow");
        Assert.Equal(("17", "1700"), (T(Shop + "Gold/exDiamondNum"), T(Shop + "Gold/exGoldNum")));
        // Return asks for confirmation. YES spends 17 of the 20 diamonds, leaving 3, and adds 1700
        // gold to reach 2700.
        play.Do("key Return");
        play.Until(() => S(Shop + "Gold/opponent"), "the question");
        play.Wait(0.2f);
        Click(play, Shop + "Gold/opponent/YES");
        play.Until(() => diamonds() == "3", "the exchange");
        Assert.Equal(("2700", "购买成功！", 2700, 3), (T("Shopping/Player/GoldLabel"), Message(), GlobalConst.goldTotal, GlobalConst.diamondTotal));

        // 5 个鸡蛋 3 颗钻石: 先买得起, 再买不起
        Click(play, Shop + "Prop/Item1", Shop + "Prop/opponent/YES");
        // The first buy spends all 3 diamonds. The second finds 0 left, is refused, and changes
        // nothing.
        play.Until(() => diamonds() == "0", "the bought prop");
        Assert.Equal("购买成功！", Message());
        play.Wait(0.2f);
        Click(play, Shop + "Prop/Item1", Shop + "Prop/opponent/YES");
        play.Until(() => Message() == "购买失败！", "the refused prop");
        Assert.Equal(("0", 0), (diamonds(), GlobalConst.diamondTotal));

        // 商店 (替身) 回答未付款: 什么都不加, 商店还能用
        Click(play, Shop + "Diamond/Item2", Shop + "Diamond/opponent/YES");
        // By default the store reports no payment. After 2.5 s nothing has been added, and the
        // dialog still opens again.
        play.Wait(2.5f);
        Assert.Equal(("0", 0), (diamonds(), GlobalConst.diamondTotal));
        Click(play, Shop + "Diamond/Item2");
        Assert.True(S(Shop + "Diamond/opponent"));
        // finally turns paid answers off again even if the wait fails, so later purchases get the
        // default answer.
        AndroidJavaObject.StoreAnswersPaid(true);
        try
        {
            Click(play, Shop + "Diamond/opponent/YES");
            play.Until(() => diamonds() == "65", "the charged diamonds");
        }
        finally
        {
            AndroidJavaObject.StoreAnswersPaid(false);
        }
        Assert.Equal(("购买成功！", 65), (Message(), GlobalConst.diamondTotal));
        // The server logs the 65 diamonds for this uid.
        Assert.Contains(GlobalConst.account.uid + ": +65 diamonds", play.ServerText());
    }

    [Fact]
    public void HeartbeatRunsAndALostServerSendsBackToLogin()
    {
        using Play play = new Play().NewGuestToMenu();
        // 不走帧: 服务器对心跳的回答留在队列里
        Assert.True(SpinWait.SpinUntil(() => NetIO.Instance.messages.Any(m => m.type == 1 && m.command == UserProtocol.ONLINE_SRES), 10000), "no heartbeat answered");
        // Stopping the server makes the menu show the connection-lost message and return to Login.
        play.Server.Stop();
        play.Until(() => Message() == "连接失败，请重新登录！", "the lost connection's message");
        ToLogin(play);
    }

    /// <summary>场景里的物体: 加上组件后才激活</summary>
    static C Attach<C>(Transform parent, string name, float x = 0, float y = 0, Action<C> set = null) where C : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        C component = go.AddComponent<C>();
        set?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// Finds the child by path. A missing path gives a null Transform, and reading gameObject then
    /// throws NullReferenceException.
    /// </summary>
    static bool On(Component c, string path) => c.transform.Find(path).gameObject.activeSelf;

    static string Label(Component c, string path) => c.transform.Find(path).GetComponent<UILabel>().text;

    /// <summary>
    /// Holds key for one 0.05 s step and checks the focus is now on focus. It then steps 0.25 s
    /// more so that button is past its wait before the next key.
    /// </summary>
    static void Key(KeyCode key, SelectButton focus)
    {
        Host.Step(0.05f, new[] { key });
        Assert.Same(focus.gameObject, UICamera.selectedObject);
        Host.Step(0.25f);
    }

    [Fact]
    public void SelectButtonMovesTheFocusToTheNearestButtonInThatDirection()
    {
        Host.Reset();
        Transform grid = new GameObject("Grid").transform;
        // A is selected first. B is to the right of A, C is below B and blocks moving down, and D
        // is further down.
        SelectButton a = Attach<SelectButton>(grid, "A", 0, 0, b => b.isSelect = true);
        SelectButton b1 = Attach<SelectButton>(grid, "B", 100, 0);
        SelectButton c = Attach<SelectButton>(grid, "C", 100, -100, b => b.notDirection.Down = true);
        Attach<SelectButton>(grid, "D", 100, -300);
        Assert.Same(a.gameObject, UICamera.selectedObject);
        // Nothing lies to the left of A, so focus stays.
        Key(KeyCode.LeftArrow, a);
        // 刚得到焦点的按钮要等 stopTime 才接受按键
        Host.Step(0.05f, new[] { KeyCode.RightArrow });
        Key(KeyCode.DownArrow, b1);
        // Down then reaches C. Another Down stays on C because its Down is blocked, so D is never
        // selected.
        Key(KeyCode.DownArrow, c);
        Key(KeyCode.DownArrow, c);
        // A Vertical axis value of 1 moves focus up from C to B.
        Host.Step(0.05f, null, null, new Dictionary<string, float> { { "Vertical", 1f } });
        Assert.Same(b1.gameObject, UICamera.selectedObject);
        Host.Reset();

        // 横向带滚动条: 右移滚动条前进半格, 左移退回
        Transform row = new GameObject("Row").transform;
        UISlider slider = new GameObject("Slider").AddComponent<UISlider>();
        SelectButton Wide(string name, float x, bool selected = false) => Attach<SelectButton>(row, name, x, 0, b =>
        {
            b.moveement = SelectButton.Movement.Horizontal;
            b.isHaveSlider = true;
            b.isSelect = selected;
            b.slider = slider;
            b.GetComponent<UISprite>().localSize = new Vector2(1000, 100);
        });
        Wide("L", -100);
        SelectButton middle = Wide("M", 0, true), right = Wide("R", 100);
        Key(KeyCode.RightArrow, right);
        Assert.Equal(0.5f, slider.value, 3);
        Key(KeyCode.LeftArrow, middle);
        Assert.Equal(0f, slider.value, 3);
        Host.Reset();
    }

    [Fact]
    public void TabsRotationAndGamePatternDoWhatTheSceneAsks()
    {
        Host.Reset();
        // 商店的金币/钻石标签页: 左右切换, cut 时换显示的面板
        GameObject goldPanel = new GameObject("GoldPanel"), diamondPanel = new GameObject("DiamondPanel");
        diamondPanel.SetActive(false);
        // Each tab starts with its BG hidden, cuts between the two panels, and starts out selected
        // or not.
        TabType Tab(string name, bool selected) => Attach<TabType>(null, name, set: t =>
        {
            t.transform.Find("BG").gameObject.SetActive(false);
            t.isSelect = selected;
            t.cut = true;
            t.tabButton.gold = goldPanel;
            t.tabButton.diammond = diamondPanel;
        });
        TabType gold = Tab("Gold", true), diamond = Tab("Diamond", false);
        gold.tabButton.RightButton = diamond;
        diamond.tabButton.LeftButton = gold;
        // UpDown on the selected tab shows its BG and keeps it selected.
        gold.UpDown();
        Assert.True(On(gold, "BG") && gold.isSelect);
        // RightDown moves selection to the diamond tab, swaps the BGs, and shows the diamond panel
        // in place of the gold one.
        gold.RightDown();
        Assert.Equal((false, false, true, true, false), (gold.isSelect, On(gold, "BG"), On(diamond, "BG"), diamondPanel.activeSelf, goldPanel.activeSelf));
        // A LeftDown straight away is ignored. After 0.25 s it moves back and restores the gold
        // panel.
        diamond.LeftDown();
        Assert.False(goldPanel.activeSelf);
        Host.Step(0.25f);
        diamond.LeftDown();
        Assert.Equal((true, false, false), (goldPanel.activeSelf, diamondPanel.activeSelf, diamond.isSelect));

        // 答题按钮选中时转动, 只在答题时间里
        BtnRotation rotation = Attach<BtnRotation>(null, "TitleOne", set: r => r.gameObject.AddComponent<TweenRotation>().to = new Vector3(0, 0, 30));
        TweenRotation tween = rotation.GetComponent<TweenRotation>();
        // Outside answer time, OnSelected leaves the tween at identity. With BattleInfo.timeIn set
        // it turns to 30 degrees on z, and DisSelected returns it.
        rotation.SendMessage("OnSelected");
        Assert.Equal(Quaternion.identity, tween.value);
        BattleInfo.timeIn = true;
        rotation.SendMessage("OnSelected");
        BattleInfo.timeIn = false;
        Assert.Equal(Quaternion.Euler(0, 0, 30), tween.value);
        rotation.SendMessage("DisSelected");
        Assert.Equal(Quaternion.identity, tween.value);

        // 游戏模式: 选模式, 报名人数到了显示说明; 报名要 1000 金币
        GamePattern pattern = Attach<GamePattern>(null, "GamePattern", set: g =>
        {
            g.transform.Find("Huntsman").gameObject.AddComponent<SelectButton>().isSelect = true;
            g.transform.Find("HighLadder").gameObject.AddComponent<SelectButton>();
            g.transform.Find("Apply").gameObject.SetActive(false);
        });
        // After the click and an ApplyNumber event of 7, Apply is shown with a 1000 fee and the
        // count of 7.
        pattern.SendMessage("OnClickEvent");
        EventDispatcher.Instance().DispatchEvent("ApplyNumber", 7);
        Assert.True(On(pattern, "Apply"));
        Assert.StartsWith("天梯排名是指", Label(pattern, "ExplainLabel"));
        Assert.Equal(("1000", "已有7人报名"), (Label(pattern, "Apply/GoldBg/GoldLabel"), Label(pattern, "Apply/ApplyNumber")));
        UICamera.selectedObject = pattern.transform.Find("Apply/ApplyButton").gameObject;
        // With ApplyButton selected, 999 gold is too little and stays as it is, while 1500 pays
        // 1000 and leaves 500.
        foreach ((int before, int after) in new[] { (999, 999), (1500, 500) })
        {
            GlobalConst.goldTotal = before;
            pattern.SendMessage("OnClickEvent");
            Assert.Equal(after, GlobalConst.goldTotal);
        }
        // CloseDown hides Apply within 0.35 s.
        pattern.SendMessage("CloseDown");
        Host.Step(0.35f);
        Assert.False(On(pattern, "Apply"));
        Host.Reset();
    }

    /// <summary>另一个客户端: 连胜第 11 所学校的关主, 直到 level 级</summary>
    static void WinBossFights(Play play, string uid, int level)
    {
        using TcpClient tcp = new TcpClient("127.0.0.1", play.SocketPort);
        NetworkStream stream = tcp.GetStream();
        // Writes one encoded SocketModel and reads one reply back, so the next request is only
        // written after a reply has been read.
        object Ask(byte type, int command, object message)
        {
            byte[] data = MessageEncoding.Encode(new SocketModel(type, 11, command, message));
            stream.Write(data, 0, data.Length);
            return MessageEncoding.Read(stream).message;
        }
        // The guest login with the given uid must succeed before any fight.
        Assert.Equal(LOGIN_CODE_SRES.LOGIN_OK, ((AccountInfoDTO)Ask(0, LoginProtocol.LOGIN_GUEST_CREQ, uid)).login_status);
        // Each round gets the lord, enters a match and a fight, and submits a score of 1. It stops
        // once the reply's level reaches level, and gives up after level * 10 rounds, which is 190
        // for level 19.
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

    [Fact]
    public void AMaxedSkillSaysItIsFull()
    {
        using Play play = new Play().NewGuestToMenu();
        string uid = GlobalConst.account.uid;
        bool Full(int i) => Play.Object(M + Item + i + "/Full").GetComponent<UILabel>().enabled;
        // Back from the menu logs out. Waiting for connection 1 to close means the game no longer
        // holds the account when the raw client logs in.
        play.Wait(0.4f);
        play.Do("back");
        play.Until(() => Application.loadedLevelName == "Login" && play.ServerText().Contains("connection 1 closed"), "the logout");
        // 满级 10 要 19 级; 钻石来自升级的奖励
        WinBossFights(play, uid, 19);
        // Skill 0 is upgraded MaxSkillLv times, taking it to the cap. The server closing
        // connection 2 shows the raw client is gone before the game logs in again.
        for (int lv = 0; lv < server::GameServer.Rules.MaxSkillLv; lv++)
        {
            UpgradeSkill(0);
        }
        play.Until(() => play.ServerText().Contains("connection 2 closed"), "the logout");

        play.Do("click LoginMgr/EnterSelect/UserButton");
        play.Until(() => Application.loadedLevelName == "Menu" && MenuDataIn, "the menu");
        // The first skill reads 10 and only its Full label is on. Clicking it gives the 已满级
        // message.
        OpenSkills(play, "10");
        Assert.Equal((true, false), (Full(1), Full(2)));
        Click(play, Item + "1");
        Assert.Equal("已满级", Message());
    }
}
