/*
 * End-to-end tests that drive the client with host commands (clicks, selections, the back key,
 * axis input) from the main menu to battle results, with a Peer acting as the second client in
 * player duels. The helpers build on each other: Click and See issue commands and wait for
 * screens, ToCards and ToDuel walk to the card screen or into a matched duel, and NextQuestion and
 * GamesAnswer keep each round in step with what the Peer receives. PlayRounds and WinEveryRound
 * loop these over whole matches. Assertions read UI labels, sprites, GlobalConst state and, in
 * some tests, the server log text.
 */
extern alias server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GameProtocol;
using GameProtocol.dto.fight;
using static GameProtocol.FightProtocol;
using UnityEngine;
using Xunit;

/// <summary>
/// 对战的各项工作: 从主菜单起, 经宿主的命令, 对着替身服务器走到玩家看到的结果
/// </summary>
public class BattleJobTests
{
    /// <summary>
    /// Path prefixes into the scene hierarchy. Each ends with '/' so a child name can be appended
    /// directly, while Menu + "SelectLevel" without a slash names the screen object itself.
    /// </summary>
    const string Menu = "UI Root/Menu/", Level = Menu + "SelectLevel/", Prop = Menu + "Prop/", Battle = Menu + "PlayerBattle/", BG = Battle + "BG/", Over = Battle + "OverAndWin/";
    /// <summary>
    /// Answer button names in on-screen order. Choose and the answer-set check search them by label
    /// text.
    /// </summary>
    static readonly string[] Titles = { "TitleOne", "TitleTwo", "TitleThree" };
    /// <summary>
    /// Questions are loaded once from the server assembly. Known and the duel test look them up by
    /// exact title, so First throws if a shown title is not in the bank.
    /// </summary>
    static readonly List<server::GameServer.Question> bank = server::GameServer.Question.Load();

    /// <summary>
    /// Each path becomes one "click" command, and all of them go in a single Do call, so the clicks
    /// run in the given order.
    /// </summary>
    static void Click(Play play, params string[] paths) => play.Do(paths.Select(p => "click " + p).ToArray());

    /// <summary>
    /// Waits until path shows and, when not is given, until that other screen is gone, so the wait
    /// ends when a transition finishes rather than when it starts.
    /// </summary>
    static void See(Play play, string path, string not = null) => play.Until(() => Play.Showing(path) && (not == null || !Play.Showing(not)), path);

    static string Sprite(string path) => Play.Object(path).GetComponent<UISprite>().spriteName;

    /// <summary>
    /// Returns null while the popup is hidden, so tests can tell "no message" apart from an empty
    /// label.
    /// </summary>
    static string Message() => Play.Showing("UI Root/Message") ? Play.Text("UI Root/Message/Label") : null;

    static string Opponent() => Play.Text(Battle + "PlayerInfoTwo/Name");

    /// <summary>
    /// who is "PlayerInfoOne" for the game's own player or "PlayerInfoTwo" for the opponent.
    /// </summary>
    static string Score(string who) => Play.Text(Battle + who + "/ProgressBar/ProgressLabel");

    /// <summary>挑战 -> 选关 (先选中, 再按下); cards: 等到经验卡界面</summary>
    static void ToCards(Play play, int school, bool cards = true)
    {
        // The Challenge click is skipped when the level screen is already up, as after Leave or
        // after closing the card screen. The half-second wait lets the new screen settle before a
        // button is selected.
        if (!Play.Showing(Menu + "SelectLevel"))
        {
            Click(play, Menu + "SelectOption/Challenge");
            See(play, Menu + "SelectLevel", Menu + "SelectOption");
            play.Wait(0.5f);
        }
        // Selecting the button before clicking it gives it focus first. school is the 1-based
        // button index, e.g. 3 gives SelectButton3.
        play.Do("select " + Level + "Scroll View/SelectButton" + school, "click " + Level + "Scroll View/SelectButton" + school);
        if (cards)
        {
            // Callers pass cards: false when the click should lead elsewhere, such as a
            // locked-level message, the no-gold dialog or the boss intro.
            See(play, Menu + "Prop", Menu + "SelectLevel");
        }
    }

    /// <summary>等这一题的三个答案出现</summary>
    static void UntilAnswers(Play play)
    {
        // A round is ready when the answer timer runs, the answers are visible and focus sits on
        // the middle answer. The two extra frames let that focus settle before input is sent.
        play.Until(() => BattleInfo.timeIn && Play.Showing(BG + "TitleOne") && UICamera.selectedObject == Play.Object(BG + "TitleTwo"), "the answers");
        play.Frames(2);
    }

    /// <summary>按下显示着 text 的答案, 或 (right 为 false) 另一个</summary>
    static void Choose(Play play, string text, bool right = true) => Click(play, BG + Titles.First(t => (Play.Text(BG + t + "/Label") == text) == right));

    /// <summary>题库里这道题的正确答案 (玩家知道答案)</summary>
    static string Known()
    {
        // right is a 1-based index into item1..item3, e.g. right = 2 returns item2.
        server::GameServer.Question q = bank.First(b => b.title == Play.Text(BG + "ComeOnTitle/Label"));
        return new[] { q.item1, q.item2, q.item3 }[q.right - 1];
    }

    /// <summary>
    /// Gives the achievement's title and its reward label for slot n.
    /// </summary>
    static (string, string) Achievement(int n) => (Play.Text(Over + "Achievement" + n + "/achiev"), Play.Text(Over + "Achievement" + n + "/AwardLabel1"));

    /// <summary>
    /// The first element is the win/loss sprite name, followed by the text of each requested label
    /// under HeadSprite, in the order given.
    /// </summary>
    static string[] Result(params string[] labels) => new[] { Sprite(Over + "BG/Sprite") }.Concat(labels.Select(l => Play.Text(Over + "HeadSprite/" + l))).ToArray();

    /// <summary>
    /// Label order behind the Result arrays the tests compare: base gold, total gold, base exp,
    /// prop exp, total exp.
    /// </summary>
    static readonly string[] GoldAndExp = { "Gold/BaseGold/Label", "Gold/TotalGold", "Exp/BaseExp/Label", "Exp/PropExp/Label", "Exp/TotalExp" };

    /// <summary>另一个客户端经 HTTP 训练技能 0..count-1 (每个 200 金币), 花掉玩家的金币</summary>
    static void SpendGold(int count)
    {
        // Sends two posts per skill: i / 2 is the skill index and 1 + i % 2 alternates reqType 1
        // and 2. For example, count 5 sends ten posts covering skills 0..4.
        for (int i = 0; i < 2 * count; i++)
        {
            Play.Post("Skill", "action", (i / 2).ToString(), "reqType", (1 + i % 2).ToString(), "uid", GlobalConst.account.uid);
        }
    }

    /// <summary>玩家对战: 对手先在学校 1 等着, 游戏选同一所学校, 以 card 开始</summary>
    static Peer ToDuel(Play play, string name = "对手", string card = null)
    {
        Peer peer = new Peer(play, name);
        // The peer queues before the game asks for a match, so the game's request finds it
        // waiting.
        peer.Match();
        ToCards(play, 1);
        // A null card is filtered out, so without a card only Start is clicked.
        Click(play, new[] { card, "Start" }.Where(c => c != null).Select(c => Prop + c).ToArray());
        peer.Await(play, MatchProtocol.MATCH_PLAYER_SRES, 2);
        See(play, Battle);
        // The peer enters only after the game shows the battle screen.
        peer.Fight(ENTER_CREQ);
        return peer;
    }

    /// <summary>等对手与游戏都收到下一题, 答案出现; 给出题干与正确答案</summary>
    static (string title, string answer, int right) NextQuestion(Play play, Peer peer, bool first)
    {
        // A match's first question comes with the start broadcast and later ones with the
        // next-problem broadcast. Peer.Question turns that message into the title, answer and
        // right index.
        var q = Peer.Question(peer.Await(play, first ? START_BRO : REQ_PROBLEM_BRO));
        UntilAnswers(play);
        // Confirms the game shows the same question the peer was sent.
        Assert.Equal(q.title, Play.Text(BG + "ComeOnTitle/Label"));
        return q;
    }

    /// <summary>
    /// Waits up to seconds for the game's answer to reach the peer. The default 15 matches a
    /// round's answer time, and callers that wait out a timeout pass more.
    /// </summary>
    static AnswerDTO GamesAnswer(Play play, Peer peer, double seconds = 15) => (AnswerDTO)peer.Await(play, FORWARD_OPPONENT_INFO_SRES, 4, seconds).message;

    /// <summary>按 pattern 答题 (R 对, W 错), 对手每题答错; 给出游戏最后发出的总分</summary>
    static int PlayRounds(Play play, Peer peer, string pattern, bool eggs = false, bool started = false)
    {
        int score = 0;
        for (int i = 0; i < pattern.Length; i++)
        {
            // started skips the start broadcast when the caller has already taken the first
            // question itself.
            var q = NextQuestion(play, peer, i == 0 && !started);
            if (eggs)
            {
                // With eggs set, the egg prop is clicked before every answer.
                Click(play, BG + "RightSkill");
            }
            // 'R' clicks the correct answer; any other character clicks a wrong one.
            Choose(play, q.answer, pattern[i] == 'R');
            // score keeps the game's running total as last sent, so after the loop it holds the
            // total after the final round.
            score = GamesAnswer(play, peer).score;
            // q.right % 3 + 1 always picks another answer (1→2, 2→3, 3→1), so the peer answers
            // wrong with score 0.
            peer.Answer(false, q.right % 3 + 1, 0);
        }
        return score;
    }

    /// <summary>对手是关主或机器人: 答对每一题 (它在抽到的时刻答题), 等到结果</summary>
    static void WinEveryRound(Play play)
    {
        // The loop assumes five rounds per match.
        for (int round = 1; round <= 5; round++)
        {
            UntilAnswers(play);
            Choose(play, Known());
            // The round ends when timeIn drops. The 16-second limit covers a full 15-second
            // countdown.
            play.Until(() => !BattleInfo.timeIn, "the end of round " + round, 16);
        }
        See(play, Over + "HeadSprite");
    }

    [Fact]
    public void LevelSelect()
    {
        using Play play = new Play().NewGuestToMenu();
        // School 3 is locked for a new guest, so clicking it shows its info and a message instead
        // of the card screen.
        ToCards(play, 3, cards: false);
        // With isCanButton at 1, level 1 shows no lock overlay while level 2 still does.
        Assert.Equal((1, false, true), (GlobalConst.isCanButton, Play.Showing(Level + "Scroll View/SelectButton1/IsCannot"), Play.Showing(Level + "Scroll View/SelectButton2/IsCannot")));
        Assert.Equal(new[] { "香港大学", "关主：助理讲师", "400", "7回合", "15秒" }, new[] { "school", "boss", "money", "bout", "time" }.Select(l => Play.Text(Level + "School_Info/" + l + "_Label")));
        Assert.Equal("请先解锁前面的关卡！", Message());

        ToCards(play, 1);
        Assert.Equal((25, 975, 5, 15f), (GlobalConst.roomScore, (int)GlobalConst.PropItem.goldNr, GlobalConst.boutCount, GlobalConst.AllTime));
        Click(play, Prop + "Close");
        See(play, Menu + "SelectLevel", Menu + "Prop");

        // Spending 5 × 200 gold leaves too little for the stake, so the level click now opens the
        // no-gold dialog. The wait gives the HTTP posts time to land.
        SpendGold(5);
        play.Wait(0.5f);
        ToCards(play, 1, cards: false);
        See(play, Level + "noSkillCard");
        Assert.Equal("您的金币不足，请去商店兑换", Play.Text(Level + "noSkillCard/bg/Label"));
        Click(play, Level + "noSkillCard/GoShopping");
        See(play, Menu + "Shopping", Menu + "SelectLevel");
        // Going to the shop from here skips the card screen.
        Assert.False(Play.Showing(Menu + "Prop"));
    }

    /// <summary>在对战中按返回, 确认退出 (扣金币), 回到选关界面</summary>
    static void Leave(Play play)
    {
        // Leave is only used once a round's answers are up, so the back key meets the live battle.
        UntilAnswers(play);
        play.Do("back");
        See(play, Battle + "QuitRoom");
        Click(play, Battle + "QuitRoom/YES");
        // Confirming returns to the level screen. The wait lets that transition end before the
        // next ToCards.
        See(play, Menu + "SelectLevel", Battle);
        play.Wait(0.5f);
    }

    [Fact]
    public void ExpCards()
    {
        using Play play = new Play(300).NewGuestToMenu();
        // The highlight sprite over the chosen card. Its enabled flag and x position show which
        // card is selected.
        UISprite selected = Play.Object(Prop + "SelectItem").GetComponent<UISprite>();
        ToCards(play, 1);
        Assert.Equal("15", Play.Text(Prop + "Timer"));
        // A new guest holds two of each card.
        Assert.All(new[] { "Item1_2", "Item1_5", "Item2", "Item3" }, item => Assert.Equal("2", Play.Text(Prop + item + "/Number")));
        Click(play, Prop + "Item2", Prop + "Item3");
        // After Item2 then Item3, the highlight sits on Item3 at x = 362.
        Assert.Equal((true, 362f), (selected.enabled, selected.transform.localPosition.x));
        Click(play, Prop + "Item3");
        // Clicking the selected card again deselects it, and the next click selects it again for
        // the countdown.
        Assert.False(selected.enabled);
        Click(play, Prop + "Item3");
        // 15 秒倒计时到了: 用选中的经验卡发出匹配请求, 显示寻找对手
        See(play, Menu + "FindPlayer", Menu + "Prop");
        Assert.Equal("0", Play.Text(Prop + "Timer"));
        // The match request in the server log must carry expCardType 4.
        Assert.Matches(" > 2,1,0 .*\"expCardType\":4}", play.ServerText());
        See(play, Battle);
        // Each match that is left still uses up the card: the count shows 1 after the first and 0
        // after the second.
        Leave(play);

        ToCards(play, 1);
        Assert.Equal("1", Play.Text(Prop + "Item3/Number"));
        Click(play, Prop + "Item3", Prop + "Start");
        See(play, Menu + "FindPlayer");
        See(play, Battle);
        Leave(play);

        ToCards(play, 1);
        Assert.Equal("0", Play.Text(Prop + "Item3/Number"));
        Click(play, Prop + "Item3");
        // With no cards left, a click only shows the message and the highlight stays off.
        Assert.Equal(("经验卡数量不足！", false), (Message(), selected.enabled));
    }

    [Fact]
    public void DuelWithAPlayer()
    {
        using Play play = new Play(60000).NewGuestToMenu();
        using Peer peer = ToDuel(play);
        // PlayerInfoTwo shows the peer's name and PlayerInfoOne the game's own account.
        Assert.Equal(("对手", GlobalConst.account.name), (Opponent(), Play.Text(Battle + "PlayerInfoOne/Name")));
        // The running score is kept as a float so fractions carry between rounds. sent.score is
        // its truncation.
        float score = 0;
        // 答对得 100 * (1 + 剩余秒数 / 15), 最后一题加倍; 答错与超时不得分
        void answer(string text, bool right, bool last = false)
        {
            // Seconds left are read before the click. The countdown may tick before the game
            // scores, so both t and t - 1 are tried below.
            int t = int.Parse(Play.Text(BG + "TimeLabel"));
            Choose(play, text, right);
            AnswerDTO sent = GamesAnswer(play, peer);
            Assert.Equal(right, sent.isRight);
            // Example: t = 12 gives 100 × (1 + 12/15) = 180, or 360 on the last question. First
            // throws if neither candidate gives the game's total.
            score += right ? new float[] { t, t - 1 }.Select(s => 100 * (1 + s / 15f) * (last ? 2 : 1)).First(p => (int)(score + p) == sent.score) : 0;
            Assert.Equal((int)score, sent.score);
        }

        var q = NextQuestion(play, peer, true);
        server::GameServer.Question asked = bank.First(b => b.title == q.title);
        // The answers may show in any order, so both sides are sorted before comparing.
        Assert.Equal(new[] { asked.item1, asked.item2, asked.item3 }.OrderBy(a => a), Titles.Select(t => Play.Text(BG + t + "/Label")).OrderBy(a => a));
        // The label is read a moment after the question appears, so anything from 13 to 15 is
        // accepted.
        Assert.InRange(int.Parse(Play.Text(BG + "TimeLabel")), 13, 15);
        // 道具: 鸡蛋数量减一, 到达对手; 对手的压半到达游戏
        Click(play, BG + "RightSkill");
        Assert.Equal("4", Play.Text(BG + "RightSkill/Number"));
        peer.Await(play, USE_EGG_SRES);
        // The peer's own prop reaches the game and plays the rotate animation.
        peer.Fight(USE_UPDOWN_CREQ);
        See(play, BG + "RotAnim");
        answer(q.answer, true);
        // The peer answers right with a running total of 190, which the game then shows on the
        // opponent's bar.
        peer.Answer(true, q.right, 190, 1);
        play.Until(() => Score("PlayerInfoTwo") == "190", "the opponent's bar");

        q = NextQuestion(play, peer, false);
        Click(play, BG + "LeftSkill");
        Assert.Equal("4", Play.Text(BG + "LeftSkill/Number"));
        peer.Await(play, USE_UPDOWN_SRES);
        peer.Fight(USE_EGG_CREQ);
        // The peer's egg has landed once the EggBreak sprite is enabled.
        play.Until(() => Play.Object(BG + "EggAnim/EggBreak").GetComponent<UISprite>().enabled, "the opponent's egg");
        answer(q.answer, false);
        peer.Answer(false, q.right % 3 + 1, 190, 0);

        q = NextQuestion(play, peer, false);
        // 引擎发来回到前台的 OnApplicationPause(false): 计时仍按前台走, 超时不退出房间
        play.Until(() => Play.Text(BG + "TimeLabel") == "14", "the countdown's first second");
        Host.Pause(false);
        peer.Answer(true, q.right, 370, 1);
        play.Until(() => Score("PlayerInfoTwo") == "370", "the opponent's bar");
        // 不答: 时间到 (实时 15 秒) 时替玩家发出不得分的答案
        AnswerDTO timeout = GamesAnswer(play, peer, 20);
        // A timeout counts as wrong and leaves the game's score unchanged.
        Assert.Equal((false, (int)score), (timeout.isRight, timeout.score));
        play.Until(() => Play.Text(BG + "TimeLabel") == "0", "the countdown at 0");
        // 不走帧, 实时过一秒: 计时器在 0 上再走一次
        System.Threading.Thread.Sleep(1200);
        // 时间到了再推摇杆: 已不在答题时间里, 鸡蛋不扔出
        play.Do("axis Horizontal 1");
        Assert.Equal("4", Play.Text(BG + "RightSkill/Number"));

        // Rounds 4 and 5. Round 5 is the last question, so its points are doubled.
        for (int round = 4; round <= 5; round++)
        {
            q = NextQuestion(play, peer, false);
            answer(q.answer, true, round == 5);
            peer.Answer(false, q.right % 3 + 1, 370, 0);
        }
        Assert.Equal(((int)score).ToString(), Score("PlayerInfoOne"));
        Assert.DoesNotContain(" > 4,1,26", play.ServerText());
        // The game submits on its own. The test waits for that log line before the peer submits
        // 370.
        play.Until(() => play.ServerText().Contains(" > 4,1,4 {"), "the game's submit");
        peer.Fight(SUBMIT_RATE_CREQ, new SubmitRateDTO { score = 370 });
        // The peer's 370 is below the game's total, so the peer receives -1 while the game shows
        // Success.
        Assert.Equal(-1, ((RecvResultDTO)peer.Await(play, SUBMIT_RATE_SRES).message).gameResult);
        See(play, Over + "HeadSprite");
        Assert.Equal(new[] { "Success", "+25", "=27", "+20", "+0", "=20" }, Result(GoldAndExp));
        Assert.Equal(1027, GlobalConst.goldTotal);
    }

    [Fact]
    public void DuelWithARobot()
    {
        using Play play = new Play(300).NewGuestToMenu();
        // No peer is queued, so the game is paired with a robot.
        ToCards(play, 1);
        Click(play, Prop + "Start");
        See(play, Battle);
        Assert.Equal(PlayerType.AI, GlobalConst.playerType);
        Assert.Contains(Opponent(), server::GameServer.Rules.RobotNames);
        // Counts the server log lines that carry the robot's answer prefix. A new line means the
        // robot has answered.
        int robot() => play.ServerText().Split('\n').Count(l => l.Contains(" > 7,1,18 "));
        float robotScore = 0;
        for (int round = 1; round <= 5; round++)
        {
            UntilAnswers(play);
            // The clock starts when the answers show, so it measures how long the robot took.
            Stopwatch clock = Stopwatch.StartNew();
            int before = robot();
            Choose(play, Known());
            if (round == 2)
            {
                // 答完后选中道具 (已答题, 蛋不扔出): 焦点同步也要改它的第二个 UIButton
                Click(play, BG + "RightSkill");
            }
            // 机器人在抽到的秒数 (1..13) 答题; 答对得 100 * (1 + 剩余秒数 / 15), 最后一题加倍
            play.Until(() => robot() > before, "the robot's answer", 16);
            double seconds = clock.Elapsed.TotalSeconds;
            // The robot answers at a drawn second from 1 to 13, so its answer must come in under
            // 14.
            Assert.True(seconds < 14);
            play.Until(() => !BattleInfo.timeIn, "the end of the round");
            float shown = float.Parse(Score("PlayerInfoTwo"));
            // A wrong robot answer adds nothing, so only rounds with a gain are timed.
            if (shown > robotScore)
            {
                // Inverts the score formula to get the robot's answer time. The gain p is divided
                // by the base (200 in round 5, otherwise 100), 15 × (p / base − 1) gives the
                // seconds left, and 15 minus that is the time elapsed. Example: p = 160 leaves 9
                // seconds, so 6 seconds elapsed, which must fall within −0.5 to +1.5 seconds of
                // the stopwatch.
                Assert.InRange(15 - 15 * ((shown - robotScore) / (round == 5 ? 200 : 100) - 1), seconds - 0.5, seconds + 1.5);
            }
            robotScore = shown;
        }
        See(play, Over + "HeadSprite");
        Assert.Equal(new[] { "Success", "+25", "=35", "+20", "+0", "=20" }, Result(GoldAndExp));
        // 机器人的最终得分由游戏算出发给服务器, 结算按它比较
        Assert.Matches(@"\(type 7, school 1\): \d+ vs " + robotScore + " -> 1,", play.ServerText());
    }

    [Fact]
    public void RobotPropsComeByTheSchoolsChanceWhileThePlayerThinks()
    {
        using Play play = new Play();
        // A bare BattleProp on a new object is enough for AIProp to run.
        BattleProp prop = new GameObject("PlayerBattle").AddComponent<BattleProp>();
        // Runs AIProp 2000 times and counts the runs whose first step yields WaitForSeconds, which
        // is what marks a prop being drawn. Runs that end at once or yield something else are not
        // counted.
        int drawn(SchoolType school, int answered)
        {
            GlobalConst.school = school;
            BattleInfo.selectTitle = answered;
            return Enumerable.Range(0, 2000).Count(_ => { IEnumerator e = prop.AIProp(15); return e.MoveNext() && e.Current is WaitForSeconds; });
        }
        // The ranges center on 200, 300 and 500 out of 2000 (about 10%, 15% and 25%), with room
        // for random spread.
        Assert.InRange(drawn(SchoolType.Fudan, 0), 140, 260);
        Assert.InRange(drawn(SchoolType.Tsinghua, 0), 230, 370);
        Assert.InRange(drawn(SchoolType.Harvard, 0), 420, 580);
        Assert.Equal(0, drawn(SchoolType.Harvard, 2));
        // Resets the shared static so other tests see 0.
        BattleInfo.selectTitle = 0;
    }

    /// <summary>
    /// The intro counts as shown once its anchor is visible and its slide-in has reached y ≥ 0.
    /// </summary>
    static void UntilIntro(Play play) => play.Until(() => Play.Showing(Level + "BossAction/Anchor") && Play.Object(Level + "BossAction").transform.localPosition.y >= 0, "the boss intro");

    [Fact]
    public void Boss()
    {
        using Play play = new Play().NewGuestToMenu();
        // Selecting school 2 plays the boss intro instead of opening the card screen.
        ToCards(play, 2, cards: false);
        UntilIntro(play);
        Assert.Equal((PlayerType.Boss, "先来一次实力测验", "0/2"), (GlobalConst.playerType, Play.Text(Level + "BossAction/Anchor/Label"), Play.Text(Level + "BossAction/Anchor/times")));
        Click(play, Level + "BossAction/Anchor/Confirm");
        See(play, Battle, Menu + "SelectLevel");
        // Boss battles hide the left prop.
        Assert.Equal(("实习教师", "2", false), (Opponent(), Play.Text(Battle + "PlayerInfoTwo/LevelLabel"), Play.Showing(BG + "LeftSkill")));
        WinEveryRound(play);
        // 第一次赢: 单局金币成就 (100 + 连对奖励 40)
        Assert.Equal(new[] { "Success", "=140" }, Result("Gold/TotalGold"));
        See(play, Over + "Achievement2");
        Assert.Equal(("小有收获", "+10"), Achievement(2));

        // Playing again goes straight into a new battle, without the card screen.
        Click(play, Over + "HeadSprite/AgainButton");
        See(play, BG, Over + "HeadSprite");
        WinEveryRound(play);
        // 连胜两次: 打败关主的成就, 学校解锁
        See(play, Over + "Achievement4");
        Assert.Equal(("打败关主！", "+20"), Achievement(4));
        play.Wait(0.5f);
        Click(play, Over + "HeadSprite/AgainButton");
        // Once the boss is beaten, another try is refused with a message.
        Assert.Equal("你已战胜关主！", Message());
        Click(play, Over + "HeadSprite/ReturnMenuButton");
        See(play, Menu + "SelectLevel", Battle);
        play.Wait(0.5f);
        // The win unlocks level 2: isCanButton becomes 2 and its lock overlay is hidden.
        Assert.Equal(2, GlobalConst.isCanButton);
        Assert.False(Play.Showing(Level + "Scroll View/SelectButton2/IsCannot"));
    }

    [Fact]
    public void ResultsAndAchievements()
    {
        using Play play = new Play(60000).NewGuestToMenu();
        using Peer peer = ToDuel(play, card: "Item3");
        // One egg is thrown each round, so all five are used up.
        PlayRounds(play, peer, "RWRWR", eggs: true);
        Assert.Equal("0", Play.Text(BG + "RightSkill/Number"));
        // An empty SubmitRateDTO submits a score of 0 for the peer.
        peer.Fight(SUBMIT_RATE_CREQ, new SubmitRateDTO());
        See(play, Over + "HeadSprite");
        // The exp labels show 20 base plus 40 prop exp from Item3, for a total of 60.
        Assert.Equal(new[] { "Success", "+25", "=25", "+20", "+40", "=60" }, Result(GoldAndExp));

        // 再来一次: 对方拒绝; 再请求, 等倒计时完了取消
        for (int ask = 0; ask < 2; ask++)
        {
            play.Wait(0.5f);
            Click(play, Over + "HeadSprite/AgainButton");
            peer.Await(play, REQPK_AGAIN_SRES);
            See(play, Over + "opponent");
            Assert.Equal("取消挑战（30s）", Play.Text(Over + "opponent/Cancel/Label"));
            if (ask == 0)
            {
                peer.Fight(REFUSE_PK_CREQ);
                play.Until(() => !Play.Showing(Over + "opponent"), "the refusal");
                Assert.Equal("对方拒绝继续挑战！！！...", Message());
            }
        }
        // Once the wait runs out, the label loses its countdown.
        play.Until(() => Play.Text(Over + "opponent/Cancel/Label") == "取消挑战", "the end of the wait");
        Click(play, Over + "opponent/Cancel");
        // Cancelling is sent on to the peer.
        peer.Await(play, RecvCanclePKAgain_REQ);
        play.Until(() => Message() == "取消挑战成功！！！...", "the cancel");
        Assert.False(Play.Showing(Over + "opponent"));

        // 对方请求再来一次: 先拒绝, 再接受; 接受后到经验卡界面 (不能返回), 开新的一局
        peer.Fight(REQPK_AGAIN_CREQ);
        // The peer's request opens the accept/decline dialog and hides the results.
        See(play, Battle + "Opponent", Over + "HeadSprite");
        Click(play, Battle + "Opponent/NO");
        peer.Await(play, REFUSE_PK_SRES);
        See(play, Over + "HeadSprite", Battle + "Opponent");
        peer.Fight(REQPK_AGAIN_CREQ);
        See(play, Battle + "Opponent");
        Click(play, Battle + "Opponent/YES");
        peer.Await(play, ACCEPT_PK_SRES);
        See(play, Menu + "Prop", Battle);
        play.Wait(0.5f);
        play.Do("back");
        // On a rematch's card screen the back key is refused and the screen stays.
        Assert.Equal(("再次挑战不允许返回!", true), (Message(), Play.Showing(Menu + "Prop")));
        Click(play, Prop + "Item3", Prop + "Start");
        See(play, BG);
        peer.Fight(ENTER_CREQ);
        var first = NextQuestion(play, peer, true);
        // The eggs ran out in the first match, so the prop click only shows a message.
        Click(play, BG + "RightSkill");
        Assert.Equal("道具数量不足，请购买", Message());
        Choose(play, first.answer);
        GamesAnswer(play, peer);
        peer.Answer(false, first.right % 3 + 1, 0);
        // The peer submits the game's own final total, so the match ends level.
        peer.Fight(SUBMIT_RATE_CREQ, new SubmitRateDTO { score = PlayRounds(play, peer, "RRRR", started: true) });
        See(play, Over + "HeadSprite");
        // A level result shows Save with no gold change, and exp 12 plus 24 from the card.
        Assert.Equal(new[] { "Save", "+0", "=0", "+12", "+24", "=36" }, Result(GoldAndExp));

        // 换对手: 另一个玩家等着, 游戏离开房间, 选卡, 配上新的对手
        using (Peer second = new Peer(play, "对手二"))
        {
            // The second peer queues before the game leaves, so the next match pairs with it.
            second.Match();
            play.Wait(0.5f);
            Click(play, Over + "HeadSprite/SwopButton");
            // Leaving the result screen sends the first peer the quit notice.
            peer.Await(play, GAMEOVER_QUITROOM_SRES);
            See(play, Menu + "Prop");
            Click(play, Prop + "Item2", Prop + "Start");
            second.Await(play, MatchProtocol.MATCH_PLAYER_SRES, 2);
            See(play, BG);
            Assert.Equal("对手二", Opponent());
            second.Fight(ENTER_CREQ);
            // 另一个客户端经 HTTP 花掉金币, 只剩这一局的 25
            SpendGold(5);
            PlayRounds(play, second, "RRRRR");
            // 5000 is above anything five right answers can score (at most 200 a round, 400 on the
            // last), so the game loses.
            second.Fight(SUBMIT_RATE_CREQ, new SubmitRateDTO { score = 5000 });
            See(play, Over + "HeadSprite");
        }
        // The loss takes the 25 stake, shown as -25.
        Assert.Equal(new[] { "Loss", "-25", "=-25", "+8", "+8", "=16" }, Result(GoldAndExp));
        // 成就一个接一个: 升级, 然后破产; 没钱了不能再来一次
        See(play, Over + "Achievement0");
        Assert.Equal(("Lv 2", "+10"), Achievement(0));
        // Achievements show one at a time, so the bankruptcy screen waits until level-up is
        // dismissed.
        Assert.False(Play.Showing(Over + "Achievement5"));
        play.Wait(0.5f);
        // The reference is kept so the test can check the panel goes inactive after Continue.
        GameObject levelUp = Play.Object(Over + "Achievement0");
        int diamonds = GlobalConst.diamondTotal;
        // 继续按了两次: 奖励只记一次
        Click(play, Over + "Achievement0/Continue", Over + "Achievement0/Continue");
        play.Until(() => Play.Showing(Over + "Achievement5") && !levelUp.activeInHierarchy, "the bankruptcy");
        // Continue is clicked twice, but the 10 diamonds are added once.
        Assert.Equal(diamonds + 10, GlobalConst.diamondTotal);
        Assert.Equal("你已破产！", Achievement(5).Item1);
        Click(play, Over + "HeadSprite/AgainButton");
        See(play, Over + "noMoney");
        Click(play, Over + "noMoney/Close", Over + "Achievement5/Continue");
        See(play, Menu + "Shopping", Battle);
    }

    [Fact]
    public void LeavingABattle()
    {
        using Play play = new Play(60000).NewGuestToMenu();
        // 对手在对局中退出: 游戏获胜, 看到提示; 不能再来一次; 回到选关界面
        using (Peer peer = ToDuel(play))
        {
            NextQuestion(play, peer, true);
            // The peer quits mid-game.
            peer.Fight(NORMAL_GAMING_QUITROOM_OK_CREQ);
            See(play, Over + "HeadSprite");
            // The game wins by forfeit and gets the 25 stake.
            Assert.Equal(("对方已退出游戏！！！...", "Success", "=25"), (Message(), Sprite(Over + "BG/Sprite"), Play.Text(Over + "HeadSprite/Gold/TotalGold")));
            play.Wait(0.5f);
            Click(play, Over + "HeadSprite/AgainButton");
            Assert.Equal("对方已逃跑！！！.....", Message());
            Click(play, Over + "HeadSprite/ReturnMenuButton");
            See(play, Menu + "SelectLevel", Battle);
            // Gold stands at 1025 after this win. The quit below brings it back to 1000.
            Assert.Equal(1025, GlobalConst.goldTotal);
        }
        // 自己退出: 先不退, 回到对局; 再退出, 扣掉金币, 对手获胜
        using Peer second = ToDuel(play, "对手二");
        var q = NextQuestion(play, second, true);
        play.Do("back");
        See(play, Battle + "QuitRoom");
        Assert.Equal(("现在退出你将被扣除\n25金币\n请确认是否退出", false), (Play.Text(Battle + "QuitRoom/bg/Label"), Play.Showing(BG)));
        Click(play, Battle + "QuitRoom/NO");
        // Declining the quit returns to the question with focus back on the middle answer.
        See(play, BG + "TitleTwo", Battle + "QuitRoom");
        Assert.Equal(Play.Object(BG + "TitleTwo"), UICamera.selectedObject);
        Choose(play, q.answer);
        // The game can still answer after the quit dialog is closed.
        Assert.True(GamesAnswer(play, second).isRight);

        play.Do("back");
        See(play, Battle + "QuitRoom");
        Click(play, Battle + "QuitRoom/YES");
        See(play, Menu + "SelectLevel", Battle);
        // Quitting costs the 25 stake.
        Assert.Equal(1000, GlobalConst.goldTotal);
        RecvResultDTO won = (RecvResultDTO)second.Await(play, OPPONENT_RUN_WIN_SRES).message;
        // The peer receives a win with 25 as its base gold.
        Assert.Equal((1, 25), (won.gameResult, won.goldNumberBasic));
        Assert.Contains("(type 4, school 1): 0 vs 0 -> -1, gold -25 (left 1000)", play.ServerText());
    }

    [Fact]
    public void TheBackKeyOnTheBattleScreens()
    {
        using Play play = new Play(60000).NewGuestToMenu();
        // 选关: 先收起关主出场, 再回主菜单
        ToCards(play, 2, cards: false);
        UntilIntro(play);
        play.Do("back");
        // Back moves the boss intro to y = -900 and stays on the level screen. A second back then
        // returns to the main menu.
        Assert.Equal((-900f, true), (Play.Object(Level + "BossAction").transform.localPosition.y, Play.Showing(Menu + "SelectLevel")));
        play.Wait(0.5f);
        play.Do("back");
        See(play, Menu + "SelectOption", Menu + "SelectLevel");
        // 经验卡: 回选关
        ToCards(play, 1);
        play.Wait(0.5f);
        play.Do("back");
        See(play, Menu + "SelectLevel", Menu + "Prop");
        using Peer peer = ToDuel(play);
        // 退出确认: 回到对局
        NextQuestion(play, peer, true);
        play.Do("back");
        See(play, Battle + "QuitRoom");
        // The 0.6-second wait lets the quit dialog finish opening before back closes it.
        play.Wait(0.6f);
        play.Do("back");
        See(play, BG + "TitleTwo", Battle + "QuitRoom");
        // 结果: 离开房间, 回选关
        peer.Fight(NORMAL_GAMING_QUITROOM_OK_CREQ);
        See(play, Over + "HeadSprite");
        play.Wait(0.5f);
        play.Do("back");
        See(play, Menu + "SelectLevel", Battle);
        Assert.Contains(" > 4,1,20", play.ServerText());
    }
}
