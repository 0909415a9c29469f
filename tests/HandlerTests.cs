/*
 * Feeds SocketModel replies straight to LoginHandler, UserHandler and MatchHandler without going
 * through the network. The tests then check the message text, global state, dispatched events and
 * screens that result. Play sets up the client scene, and the second test first reaches the main
 * menu as a guest so the menu screens exist.
 */
using System.Collections.Generic;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.charge;
using GameProtocol.OpCode;
using NetFrame.auto;
using UnityEngine;
using Xunit;

/// <summary>
/// 处理者: 每个回复给出它的提示, 事件或界面
/// </summary>
public class HandlerTests
{
    static void Login(int command, LOGIN_CODE_SRES status, string uid = "u1")
    {
        // Builds a fixed account reply. Only the command, status and uid change between calls.
        new LoginHandler().MessageReceive(new SocketModel(0, 0, command, new AccountInfoDTO { uid = uid, name = "甲", level = 2, login_status = status }));
    }

    [Fact]
    public void LoginHandlerShowsAMessageForEachStatus()
    {
        using (Play play = new Play())
        {
            string message() => Play.Text("LoginMgr/Message");
            Login(LoginProtocol.LOGIN_PHONE_SRES, LOGIN_CODE_SRES.PARAMETER_EMPTY);
            Assert.Equal("传入的参数为空", message());
            Login(LoginProtocol.LOGIN_PHONE_SRES, LOGIN_CODE_SRES.PWD_ERROR);
            Assert.Equal("密码有误", message());
            Login(LoginProtocol.LOGIN_PHONE_SRES, LOGIN_CODE_SRES.ACCOUNT_ONLINE_ING);
            Assert.Equal("账号已经登录在线", message());
            Login(LoginProtocol.LOGIN_PHONE_SRES, LOGIN_CODE_SRES.ACCOUNT_NOTEXIST);
            Assert.Equal("账户不存在！", message());
            // A raw status cast from -3 gets the generic server-error text.
            Login(LoginProtocol.LOGIN_GUEST_SRES, (LOGIN_CODE_SRES)(-3));
            Assert.Equal("服务器开小差中，请稍后再试！", message());
            // A guest-uid reply with an empty uid is stored as is, so GetOneUid returns an empty
            // string.
            Login(LoginProtocol.GUEST_REQUID_SRES, LOGIN_CODE_SRES.LOGIN_OK, uid: "");
            Assert.Equal(string.Empty, DbSqliteAccess.getInstance.GetOneUid());

            Login(LoginProtocol.LOGIN_PHONE_SRES, LOGIN_CODE_SRES.LOGIN_OK);
            Assert.Equal(("u1", 2), (GlobalConst.account.uid, GlobalConst.account.level));
            // A successful login stores the account and then loads the Guide scene.
            play.Until(() => Application.loadedLevelName == "Guide", "the first run's guide");
        }
    }

    [Fact]
    public void UserAndMatchRepliesGiveTheirEventsAndScreens()
    {
        using (Play play = new Play().NewGuestToMenu())
        {
            // Keeps the last value of each listened event, by event name.
            Dictionary<string, object> events = new Dictionary<string, object>();
            foreach (string name in new[] { "GetLevleGoldProp", "StartAction", "GotoScene", "ChargeDiamond", "Promotion_First_Charge_OK", "Promotion_MidCharge_OK" })
            {
                // In C# 5 and later each foreach iteration captures its own name, so each listener
                // writes under its own key.
                EventDispatcher.Instance().RegistEventListener(name, eb => events[name] = eb.eventValue);
            }
            // Type 1 goes to UserHandler and any other type to MatchHandler. Area is 0 in every
            // reply.
            void reply(byte type, int command, object message) => (type == 1 ? (IHandler)new UserHandler() : new MatchHandler()).MessageReceive(new SocketModel(type, 0, command, message));

            // Unlock info 3 opens the level screen and sets isCanButton.
            reply(1, UserProtocol.UNLOCK_INFO_SRES, 3);
            play.Until(() => Play.Showing("UI Root/Menu/SelectLevel") && !Play.Showing("UI Root/Menu/SelectOption"), "the level screen");
            Assert.Equal(3, GlobalConst.isCanButton);
            play.Do("select UI Root/Menu/SelectLevel/Scroll View/SelectButton1");
            GlobalConst.school = SchoolType.Fudan;

            OwnedPropsDTO props = new OwnedPropsDTO();
            reply(1, UserProtocol.GETPROPS_SRES, props);
            reply(1, UserProtocol.GET_DEFEAT_LORD_SRES, "lord");
            reply(2, MatchProtocol.MATCH_BOSS_SRES, null);
            reply(1, UserProtocol.CHARGE_SRES, 65);
            PromotionEntity first = new PromotionEntity(), mid = new PromotionEntity();
            reply(1, UserProtocol.First_Charge_SRES, first);
            reply(1, UserProtocol.Promotion_MidCharge_SRES, mid);
            // The payload objects reach the events unchanged, so the same instances come back.
            Assert.Same(props, events["GetLevleGoldProp"]);
            Assert.Equal("lord", events["StartAction"]);
            Assert.True(events.ContainsKey("GotoScene"));
            Assert.Equal(65, events["ChargeDiamond"]);
            Assert.Same(first, events["Promotion_First_Charge_OK"]);
            Assert.Same(mid, events["Promotion_MidCharge_OK"]);

            PlayerInfoDTO robot = new PlayerInfoDTO { name = "机器人", honor_name = "学生" };
            reply(2, MatchProtocol.MATCH_ROBOT_SRES, robot);
            // A robot match sets the AI type, keeps the given player info and shows the battle
            // screen. A player match with the same DTO switches the type to Player.
            Assert.Equal((PlayerType.AI, robot), (GlobalConst.playerType, GlobalConst.buttlePlayerinfo));
            play.Until(() => Play.Showing("UI Root/Menu/PlayerBattle"), "the battle screen");
            reply(2, MatchProtocol.MATCH_PLAYER_SRES, robot);
            Assert.Equal(PlayerType.Player, GlobalConst.playerType);
        }
    }
}
