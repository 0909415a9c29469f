/*
 * Drives the login scene from start to finish. Each test opens a Play session, sends click, key
 * and back commands through it, and checks the scene's labels, the local SQLite save and the
 * server's text log. The helpers build on each other: Type enters digits on the on-screen
 * keyboard, Bind gives an account a phone by posting to the server and reading the texted code
 * back from its log, and Restart quits and starts the game again over the same save. Restart
 * depends on order: it waits for the server to log the old connection's close before anything new
 * starts. The last test walks the guide through its eighteen steps, using the step names and the
 * Guide.json texts.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using Example;
using GameProtocol;
using GameProtocol.dto;
using UnityEngine;
using Xunit;

/// <summary>
/// 登录场景的工作 (游客, 手机号登录, 键盘, 找回密码, 退出) 与新手引导, 从宿主的命令走到替身服务器
/// </summary>
public class LoginJobTests
{
    /// <summary>
    /// Bindings and SMS lookups both use this number, so the two must stay equal for the texted
    /// code to be found.
    /// </summary>
    const string Phone = "13812345678";

    /// <summary>
    /// Returns the server's whole log as one string. Tests find requests, replies and new accounts
    /// in it with regular expressions, so they rely on its exact wording.
    /// </summary>
    static string Log(Play play) => play.ServerText();

    /// <summary>
    /// Reads the login scene's message label. Client-side checks set it at once, while server
    /// replies set it later and need play.Until.
    /// </summary>
    static string Message() => Play.Text("LoginMgr/Message");

    /// <summary>点输入框, 在屏幕键盘上逐个按数字, 按 ok, 等键盘收起</summary>
    static void Type(Play play, string field, string digits)
    {
        play.Do("click " + field);
        foreach (char c in digits)
        {
            play.Do("click LoginMgr/Keyboard/" + c);
        }
        play.Do("click LoginMgr/Keyboard/ok");
        // Gives the keyboard time to close, so the next command starts with the keyboard hidden.
        play.Wait(0.6f);
    }

    /// <summary>同一个存档目录再启动一次游戏 (先等服务器看到旧连接断开)</summary>
    static void Restart(Play play)
    {
        // Counts the close lines already logged, because an earlier connection may have closed
        // before. Only a higher count proves this quit was seen.
        int closed = Regex.Matches(Log(play), " closed").Count;
        NetIO.Instance.Quit();
        // Fails the test if the server logs no new close within 5000 ms.
        Assert.True(SpinWait.SpinUntil(() => Regex.Matches(Log(play), " closed").Count > closed, 5000));
        // Empties the network message queue, so nothing received on the old connection is handled
        // after the restart.
        while (NetIO.Instance.messages.TryDequeue(out _))
        {
        }
        // Closes the SQLite connection so the new start opens the save afresh. Clearing the
        // account global means later uid checks can only pass through a new login.
        DbSqliteAccess.getInstance.CloseSqlConnection();
        GlobalConst.account = new AccountInfoDTO();
        // Start followed by three frames lets the login scene come up before the first command.
        Commands.Start();
        play.Frames(3);
    }


    /// <summary>
    /// Takes the last code for the phone, because each send logs a new one and only the latest is
    /// expected. With no match the index is -1, and the MatchCollection indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    static string SmsCode(Play play)
    {
        MatchCollection codes = Regex.Matches(Log(play), "SMS to " + Phone + ": (\\d+)");
        return codes[codes.Count - 1].Groups[1].Value;
    }

    /// <summary>给账户绑定手机号 (GetUserInfo action 3 发验证码, action 2 绑定)</summary>
    static void Bind(Play play, string uid, string password)
    {
        // The code is read from the log after the first post. The password goes as
        // GenerateFileMD5Upper of the plain text, the same form the client sends at login, and the
        // second reply must contain "true".
        Play.Post("GetUserInfo", "action", "3", "uid", uid, "phone", Phone);
        Assert.Contains("true", Play.Post("GetUserInfo", "action", "2", "uid", uid, "phone", Phone, "pwd", GlobalData.GenerateFileMD5Upper(password), "sms", SmsCode(play)));
    }

    /// <summary>
    /// TouristrButton leads to the phone login. The wait needs Enter shown and EnterSelect gone, so
    /// a half-finished switch does not count.
    /// </summary>
    static void PhoneLogin(Play play)
    {
        play.Do("click LoginMgr/EnterSelect/TouristrButton");
        play.Until(() => Play.Showing("LoginMgr/Enter") && !Play.Showing("LoginMgr/EnterSelect"), "the phone login");
    }

    [Fact]
    public void ANewGuestIsRegisteredStoredGuidedAndReachesTheMenuWithItsGold()
    {
        using (Play play = new Play())
        {
            // UserButton is the guest entry. A save with no account goes to the Guide scene first.
            play.Do("click LoginMgr/EnterSelect/UserButton");
            play.Until(() => Application.loadedLevelName == "Guide", "the first run's guide");
            // Group 1 is the name the client sent on the request line. Group 2 is the uid the
            // server logged for the new guest on the next line.
            Match registered = Regex.Match(Log(play), "> 0,0,4 (.+)\\n.*new guest account (\\d+) ");
            // The generated name must be text followed by 的, a space, text, a space and text.
            Assert.Matches("^.+的 .+ .+$", registered.Groups[1].Value);
            string uid = registered.Groups[2].Value;
            DbSqliteAccess db = DbSqliteAccess.getInstance;
            // The local save must hold the same uid, the same name in PlayerInfo, and isTrainFlg
            // set to false in SkillTime.
            Assert.Equal(uid, db.GetOneUid());
            Assert.Equal(registered.Groups[1].Value, db.Select("PlayerInfo", "Name", uid));
            Assert.Equal("false", db.Select("SkillTime", "isTrainFlg", uid));

            // Escape leaves the guide for the menu. Both gold labels must show the new account's
            // 1000 before the uid is checked.
            play.Do("key Escape");
            play.Until(() => Application.loadedLevelName == "Menu", "the menu");
            play.Until(() => Play.Text("UI Root/Menu/InfoBar/gold") == "1000" && Play.Text("UI Root/Menu/SelectOption/Message/GoldLabel") == "1000", "the gold");
            Assert.Equal(uid, GlobalConst.account.uid);
        }
    }

    [Fact]
    public void AReturningGuestLogsInWithItsStoredUidAndAnUnknownUidGetsANewAccount()
    {
        // NewGuestToMenu has already registered one guest and reached the menu.
        using (Play play = new Play().NewGuestToMenu())
        {
            string uid = GlobalConst.account.uid;
            Restart(play);
            play.Do("click LoginMgr/EnterSelect/UserButton");
            // With an account in the save, the second run skips the guide.
            play.Until(() => Application.loadedLevelName == "Menu", "the menu, without the guide");
            play.Until(() => Play.Text("UI Root/Menu/InfoBar/gold") == "1000", "the gold");
            // The login request carries the stored uid. This uid's LOGIN_OK now appears twice in
            // the log, once per run.
            Assert.Contains("> 0,0,0 " + uid + "\n", Log(play));
            Assert.Equal(2, Regex.Matches(Log(play), "login " + uid + " -> LOGIN_OK").Count);

            // 服务器不认识本地存的 uid: 状态 -1, 再注册一个新游客
            DbSqliteAccess.getInstance.Update("Account", "99999999", "uid");
            Restart(play);
            play.Do("click LoginMgr/EnterSelect/UserButton");
            play.Until(() => Application.loadedLevelName == "Menu", "the menu with a new account");
            Assert.Contains("login ? -> ACCOUNT_NOTEXIST", Log(play));
            // Index 1 is the second new-account line; index 0 is the guest made by NewGuestToMenu.
            // The fresh uid must replace the old one both in the save and in the account global.
            string fresh = Regex.Matches(Log(play), "new guest account (\\d+)")[1].Groups[1].Value;
            Assert.NotEqual(uid, fresh);
            Assert.Equal(fresh, DbSqliteAccess.getInstance.GetOneUid());
            Assert.Equal(fresh, GlobalConst.account.uid);
        }
    }

    [Fact]
    public void APhoneLoginSendsTheMd5AndTheRememberedPasswordIsFilledInNextTime()
    {
        using (Play play = new Play())
        {
            string uid;
            // The peer makes an account and is disposed before the phone login, so the account is
            // not online elsewhere. The next test keeps its peer open to get that refusal.
            using (Peer other = new Peer(play, "甲"))
            {
                uid = other.Uid;
            }
            Bind(play, uid, "123456");
            PhoneLogin(play);
            Type(play, "LoginMgr/Enter/CellphoneInput", Phone);
            Type(play, "LoginMgr/Enter/Password", "123456");
            // Checkbox is ticked before EnterButton so the phone and password are stored for the
            // next run.
            play.Do("click LoginMgr/Enter/Checkbox", "click LoginMgr/Enter/EnterButton");
            // This save has no account yet, so even an existing account goes through the guide
            // first.
            play.Until(() => Application.loadedLevelName == "Guide", "the first run's guide");
            // The log shows the phone and a fixed hex string as the password, not the typed
            // digits.
            Assert.Contains("\"phoneNr\":\"" + Phone + "\",\"password\":\"E1DB6F0379E148A24BE84916D1457BD0\"", Log(play));
            Assert.Equal(uid, GlobalConst.account.uid);

            Restart(play);
            PhoneLogin(play);
            // After the restart the fields are filled from the save. The number shows as typed,
            // eleven asterisks serve as the mask, and the hidden pwd label holds the hex string,
            // which is what gets sent.
            Assert.Equal(Phone, Play.Text("LoginMgr/Enter/CellphoneInput/Label"));
            Assert.Equal("***********", Play.Text("LoginMgr/Enter/Password/Label"));
            Assert.Equal("E1DB6F0379E148A24BE84916D1457BD0", Play.Text("LoginMgr/Enter/Password/Label/pwd"));
            play.Do("click LoginMgr/Enter/EnterButton");
            play.Until(() => Application.loadedLevelName == "Menu", "the menu");
            // Both logins sent the same string. This uid has three LOGIN_OK lines in all, two of
            // them from these phone logins.
            Assert.Equal(2, Regex.Matches(Log(play), "\"password\":\"E1DB6F0379E148A24BE84916D1457BD0\"").Count);
            Assert.Equal(3, Regex.Matches(Log(play), "login " + uid + " -> LOGIN_OK").Count);
        }
    }

    [Fact]
    public void EnterButtonTellsWhatIsWrongWithTheEntryOrTheAccount()
    {
        using (Play play = new Play())
        {
            using (Peer other = new Peer(play, "甲"))
            {
                // The peer stays connected for the whole block, which the last case needs.
                Bind(play, other.Uid, "123456");
                PhoneLogin(play);
                // The first four checks happen in the client, so the message is already set when
                // Do returns. The last three wait for a server reply.
                play.Do("click LoginMgr/Enter/EnterButton");
                Assert.Equal("手机号不能为空", Message());
                // One digit is too short, and the next eleven digits fail the number check. After
                // that, a five-digit password fails the length check.
                Type(play, "LoginMgr/Enter/CellphoneInput", "1");
                play.Do("click LoginMgr/Enter/EnterButton");
                Assert.Equal("手机号位数错误", Message());
                Type(play, "LoginMgr/Enter/CellphoneInput", "12345678901");
                play.Do("click LoginMgr/Enter/EnterButton");
                Assert.Equal("请输入正确的手机号", Message());
                Type(play, "LoginMgr/Enter/CellphoneInput", "13900000000");
                Type(play, "LoginMgr/Enter/Password", "12345");
                play.Do("click LoginMgr/Enter/EnterButton");
                Assert.Equal("密码不能小于6位", Message());

                Type(play, "LoginMgr/Enter/Password", "123456");
                play.Do("click LoginMgr/Enter/EnterButton");
                // 13900000000 is bound to no account. The bound number then gets the
                // wrong-password reply, and with the right password the reply says the account is
                // online, because the peer still holds it.
                play.Until(() => Message() == "账户不存在！", "no such account");
                Type(play, "LoginMgr/Enter/CellphoneInput", Phone);
                Type(play, "LoginMgr/Enter/Password", "654321");
                play.Do("click LoginMgr/Enter/EnterButton");
                play.Until(() => Message() == "密码有误", "a wrong password");
                Type(play, "LoginMgr/Enter/Password", "123456");
                play.Do("click LoginMgr/Enter/EnterButton");
                play.Until(() => Message() == "账号已经登录在线", "online elsewhere");
            }
            // None of these entries leaves the Login scene.
            Assert.Equal("Login", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheKeyboardTypesDigitsDeletesMasksAPasswordAndWritesIntoTheSelectedField()
    {
        using (Play play = new Play())
        {
            PhoneLogin(play);
            // Reads the keyboard's own Input label, which shows what has been typed so far.
            string input() => Play.Text("LoginMgr/Keyboard/Input");
            play.Do("click LoginMgr/Enter/CellphoneInput");
            Assert.True(Play.Showing("LoginMgr/Keyboard"));
            // Delete removes the last digit: 1, 9, delete, 3 leaves 13.
            play.Do("click LoginMgr/Keyboard/1", "click LoginMgr/Keyboard/9", "click LoginMgr/Keyboard/delete", "click LoginMgr/Keyboard/3");
            Assert.Equal("13", input());
            // Ten more digits give the eleven-digit number, and ok copies it to the field's label.
            foreach (char c in "8123456789")
            {
                play.Do("click LoginMgr/Keyboard/" + c);
            }
            Assert.Equal("13812345678", input());
            play.Do("click LoginMgr/Keyboard/ok");
            play.Until(() => !Play.Showing("LoginMgr/Keyboard"), "the keyboard to hide");
            Assert.Equal("13812345678", Play.Text("LoginMgr/Enter/CellphoneInput/Label"));

            play.Do("click LoginMgr/Enter/Password");
            // The password field starts with an empty keyboard input, even though the phone was
            // just typed.
            Assert.Equal(string.Empty, input());
            // Seven digits show only six masks, so input stops at six. 1234567 keeps 123456,
            // delete makes 12345, and 9 gives 123459. The hidden pwd label holds that value after
            // ok, while the phone label stays unchanged.
            foreach (char c in "1234567")
            {
                play.Do("click LoginMgr/Keyboard/" + c);
            }
            Assert.Equal("******", input());
            play.Do("click LoginMgr/Keyboard/delete", "click LoginMgr/Keyboard/9");
            Assert.Equal("******", input());
            play.Do("click LoginMgr/Keyboard/ok");
            play.Until(() => !Play.Showing("LoginMgr/Keyboard"), "the keyboard to hide");
            Assert.Equal("******", Play.Text("LoginMgr/Enter/Password/Label"));
            Assert.Equal("123459", Play.Text("LoginMgr/Enter/Password/Label/pwd"));
            Assert.Equal("13812345678", Play.Text("LoginMgr/Enter/CellphoneInput/Label"));
        }
    }

    [Fact]
    public void AForgottenPasswordIsResetWithTheTextedCode()
    {
        using (Play play = new Play())
        {
            // A guest account is made and bound to the phone, and the restart keeps it in the
            // save.
            play.Do("click LoginMgr/EnterSelect/UserButton");
            play.Until(() => Application.loadedLevelName == "Guide", "the guide");
            string uid = GlobalConst.account.uid;
            Bind(play, uid, "123456");
            Restart(play);

            PhoneLogin(play);
            // ForgetButton opens the Bound screen titled 找回密码. SendButton then texts a code and
            // moves on to Verify.
            play.Do("click LoginMgr/Enter/ForgetButton");
            play.Until(() => Play.Showing("LoginMgr/Bound") && !Play.Showing("LoginMgr/Enter"), "the bound screen");
            Assert.Equal("找回密码", Play.Text("LoginMgr/Bound/Name"));
            Type(play, "LoginMgr/Bound/CellphoneInput", Phone);
            play.Do("click LoginMgr/Bound/SendButton");
            play.Until(() => Play.Showing("LoginMgr/Verify") && !Play.Showing("LoginMgr/Bound"), "the verify screen");
            Assert.Equal("验证码发送成功！", Message());
            Assert.Equal("重设密码", Play.Text("LoginMgr/Verify/Name"));

            // The texted code goes into Verify's CellphoneInput, followed by the new password
            // twice.
            Type(play, "LoginMgr/Verify/CellphoneInput", SmsCode(play));
            Type(play, "LoginMgr/Verify/PasswordInput", "654321");
            Type(play, "LoginMgr/Verify/ArePasswordInput", "654321");
            play.Do("click LoginMgr/Verify/BoundButton");
            // A successful reset returns to the phone login with the message set.
            play.Until(() => Play.Showing("LoginMgr/Enter") && !Play.Showing("LoginMgr/Verify"), "back at the phone login");
            Assert.Equal("密码重设成功！", Message());
            string md5 = GlobalData.GenerateFileMD5Upper("654321");
            // The local Account row now holds the phone and the GenerateFileMD5Upper value of the
            // new password. The number is already filled in, so only the new password is typed to
            // reach the menu.
            Assert.Equal((Phone, md5), (DbSqliteAccess.getInstance.Select("Account", "phone", uid), DbSqliteAccess.getInstance.Select("Account", "password", uid)));
            Assert.Equal(Phone, Play.Text("LoginMgr/Enter/CellphoneInput/Label"));

            Type(play, "LoginMgr/Enter/Password", "654321");
            play.Do("click LoginMgr/Enter/EnterButton");
            play.Until(() => Application.loadedLevelName == "Menu", "the menu with the new password");
        }
    }

    [Fact]
    public void AResetIsRefusedForAShortOrWrongCodeOrDifferentPasswords()
    {
        using (Play play = new Play())
        {
            PhoneLogin(play);
            play.Do("click LoginMgr/Enter/ForgetButton");
            play.Until(() => Play.Showing("LoginMgr/Bound"), "the bound screen");
            // With no number, the send is refused in the client and the screen stays.
            play.Do("click LoginMgr/Bound/SendButton");
            Assert.Equal("手机号不能为空", Message());
            // 没有账户绑定这个手机号: 发送失败, 照样进入验证界面
            Type(play, "LoginMgr/Bound/CellphoneInput", Phone);
            play.Do("click LoginMgr/Bound/SendButton");
            play.Until(() => Play.Showing("LoginMgr/Verify") && !Play.Showing("LoginMgr/Bound"), "the verify screen");
            Assert.Equal("验证码发送失败！", Message());
            // 重新获取验证码后离开, 再进来: 又能获取
            play.Do("click LoginMgr/Verify/GetNewButton");
            UIButton getNew = Play.Object("LoginMgr/Verify/GetNewButton").GetComponent<UIButton>();
            Assert.False(getNew.isEnabled);
            play.Do("back");
            play.Until(() => Play.Showing("LoginMgr/Enter") && !Play.Showing("LoginMgr/Verify"), "back at the phone login");
            play.Do("click LoginMgr/Enter/ForgetButton");
            play.Until(() => Play.Showing("LoginMgr/Bound"), "the bound screen");
            play.Do("click LoginMgr/Bound/SendButton");
            play.Until(() => Play.Showing("LoginMgr/Verify") && !Play.Showing("LoginMgr/Bound"), "the verify screen");
            Assert.True(getNew.isEnabled);

            // A five-digit code is refused in the client before the passwords are compared. With
            // six digits, the differing passwords are refused next.
            Type(play, "LoginMgr/Verify/CellphoneInput", "12345");
            Type(play, "LoginMgr/Verify/PasswordInput", "654321");
            Type(play, "LoginMgr/Verify/ArePasswordInput", "654322");
            play.Do("click LoginMgr/Verify/BoundButton");
            Assert.Equal("验证码错误请重新输入", Message());
            Type(play, "LoginMgr/Verify/CellphoneInput", "123456");
            play.Do("click LoginMgr/Verify/BoundButton");
            Assert.Equal("两次输入的密码不相符", Message());
            // Only once both client checks pass does the request go out. The server refuses it,
            // the screen returns to Enter, and the log holds the false answer for the code sent.
            Type(play, "LoginMgr/Verify/ArePasswordInput", "654321");
            play.Do("click LoginMgr/Verify/BoundButton");
            play.Until(() => Message() == "密码重设失败！", "the refused reset");
            play.Until(() => Play.Showing("LoginMgr/Enter") && !Play.Showing("LoginMgr/Verify"), "back at the phone login");
            Assert.Contains("sms=123456 -> {\"success\":false}", Log(play));
        }
    }

    [Fact]
    public void BackOpensTheQuitDialogNoClosesItAndYesQuits()
    {
        using (Play play = new Play())
        {
            // Half a second lets the scene select UserButton as the first focus.
            play.Wait(0.5f);
            Assert.Equal("UserButton", UICamera.selectedObject.name);
            // Back opens the opponent dialog. NO closes it, and focus returns to UserButton
            // without a quit request.
            play.Do("back");
            Assert.True(Play.Showing("LoginMgr/EnterSelect/opponent"));
            play.Do("click LoginMgr/EnterSelect/opponent/NO");
            Assert.False(Play.Showing("LoginMgr/EnterSelect/opponent"));
            play.Wait(0.5f);
            Assert.Equal("UserButton", UICamera.selectedObject.name);
            Assert.False(Host.QuitRequested);

            // The second back puts focus on YES, and YES sets the host's quit request.
            play.Do("back");
            play.Wait(0.5f);
            Assert.Equal("YES", UICamera.selectedObject.name);
            play.Do("click LoginMgr/EnterSelect/opponent/YES");
            Assert.True(Host.QuitRequested);
        }
    }

    /// <summary>
    /// Child names under Guide, in step order. steps[n - 1] is step n and matches the nth entry of
    /// Guide.json.
    /// </summary>
    static readonly string[] steps = { "1_Login", "2_Challenge", "3_SelectLevel", "4_Prop", "5_FindPlayer", "6_Timer", "7_TotalScore", "8_Subject", "9_EggFrame", "10_EggFrame2", "11_Win/OverAndWin", "12_Skill", "13_Store", "14_Acquiremoney", "15_Message", "16_Ranking", "17_Playground", "18_Exit" };

    [Fact]
    public void TheGuideShowsEachStepsTextWaitsForItsKeyAndEndsInTheMenu()
    {
        using (Play play = new Play())
        {
            play.Do("click LoginMgr/EnterSelect/UserButton");
            play.Until(() => Application.loadedLevelName == "Guide", "the guide");
            // Guide.json is an array whose entry n - 1 holds the text under the property named n.
            JsonElement texts = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Guide.json"))).RootElement;
            // Waits until the step's object, or its child given by shown, is visible and its
            // Guide_Label shows the JSON text.
            void at(int step, string shown = "")
            {
                string path = "Guide/" + steps[step - 1];
                string text = texts[step - 1].GetProperty(step.ToString()).GetString();
                play.Until(() => Play.Showing(path + shown) && Play.Text(path + "/Guide_Label") == text, "guide step " + step);
            }
            void press(int step, string key, string shown = "")
            {
                at(step, shown);
                play.Do("key " + key);
            }

            // UpArrow and LeftArrow at step 1 must leave the guide on step 1, which the following
            // at(1) checks.
            press(1, "UpArrow");
            press(1, "LeftArrow");
            play.Wait(1);
            for (int step = 1; step <= 7; step++)
            {
                press(step, "Return");
            }
            // Return at step 8 does not advance: three seconds later step 8 is still shown. Only
            // after UpArrow, with its Button shown, does Return move on.
            press(8, "Return");
            play.Wait(3);
            press(8, "UpArrow");
            press(8, "Return", "/Button");
            // Step 9 needs RightArrow then LeftArrow while Button is shown, and Return once
            // Button2 shows. Step 10 uses the same arrows in reverse order.
            press(9, "RightArrow", "/Button");
            play.Wait(1);
            press(9, "LeftArrow", "/Button");
            press(9, "Return", "/Button2");
            press(10, "LeftArrow", "/Button");
            play.Wait(1);
            press(10, "RightArrow", "/Button");
            press(10, "Return", "/Button2");
            press(11, "Return", "/Button");
            for (int step = 12; step <= 18; step++)
            {
                press(step, "Return");
            }
            // After step 18's Return, the guide ends in the Menu scene.
            play.Until(() => Application.loadedLevelName == "Menu", "the menu");
        }
    }
}
