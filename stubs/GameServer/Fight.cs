// 替身: 游戏服务器 (stand-in for the game server, which cannot be had here)
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.fight;
using GameProtocol.dto.Robot;
using GameProtocol.OpCode;
using NetFrame.auto;

namespace GameServer
{
    /// <summary>
    /// 房间里的一个玩家
    /// </summary>
    public class Seat
    {
        public Connection conn;
        public Account acc;
        public BEFORE_GAME_SELECTED_PROP_TYPE card = BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;    // 本局的经验卡
        public float scoreAddUp;
        public bool entered;
        public bool wantsProblem;
        public SubmitRateDTO submit;
    }

    /// <summary>
    /// 对战房间: 类型 4 玩家对战 (两个座位), 6 关主, 7 机器人 (一个座位)
    /// </summary>
    public class Room
    {
        public byte type;
        public int school;
        public List<Seat> seats = new List<Seat>();
        public List<Question> questions = new List<Question>();
        public int index;           // 当前的题目
        public bool playing;
        public LordDTO lord;        // 关主/机器人的正确率
        public int botStreak;       // 关主/机器人连续答对的题数
        public int botScore;        // 关主/机器人的最终得分 (客户端算出后发来)

        public Seat SeatOf(Connection c)
        {
            foreach (Seat s in seats)
            {
                if (s.conn == c)
                {
                    return s;
                }
            }
            return null;
        }

        public Seat Other(Seat seat)
        {
            foreach (Seat s in seats)
            {
                if (s != seat)
                {
                    return s;
                }
            }
            return null;
        }

        public void Send(int command, object message)
        {
            foreach (Seat s in seats)
            {
                s.conn.Send(type, school, command, message);
            }
        }
    }

    public partial class Server
    {
        // ---------------- 2 匹配 ----------------

        void OnMatch(Connection c, SocketModel m)
        {
            if (m.command != MatchProtocol.ENTER_CREQ || c.account == null)
            {
                return;
            }
            int school = Rules.School(m.area);
            BeforeMatchDTO dto = m.message as BeforeMatchDTO ?? new BeforeMatchDTO { expCardType = BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT };
            RemoveWaiter(c);
            LeaveRoom(c);
            Seat seat = new Seat { conn = c, acc = c.account, card = TakeCard(c.account, dto.expCardType), scoreAddUp = dto.scoreAddUpRate };
            if (c.bossSchool != 0)
            {
                c.bossSchool = 0;
                NewRoom(6, school, seat);
                Log("match " + seat.acc.uid + ": boss at school " + school);
                c.Send(2, school, MatchProtocol.MATCH_BOSS_SRES, Rules.BossInfo(school));
                return;
            }
            Seat other;
            if (waiting.TryGetValue(school, out other) && other.acc != seat.acc)
            {
                waiting.Remove(school);
                Room room = NewRoom(4, school, other);
                room.seats.Add(seat);
                c.room = room;
                Log("match " + other.acc.uid + " vs " + seat.acc.uid + " at school " + school);
                other.conn.Send(2, school, MatchProtocol.MATCH_PLAYER_SRES, seat.acc.PlayerInfo(seat.scoreAddUp));
                c.Send(2, school, MatchProtocol.MATCH_PLAYER_SRES, other.acc.PlayerInfo(other.scoreAddUp));
                return;
            }
            waiting[school] = seat;
            Task.Delay(matchWaitMillis).ContinueWith(t => MatchTimeout(seat, school));
        }

        /// <summary> 等了一会儿还没人来: 配一个机器人 </summary>
        void MatchTimeout(Seat seat, int school)
        {
            lock (sync)
            {
                Seat current;
                if (!running || !waiting.TryGetValue(school, out current) || current != seat)
                {
                    return;
                }
                waiting.Remove(school);
                NewRoom(7, school, seat);
                Account a = seat.acc;
                int level = Math.Max(1, a.level + random.Next(-1, 2));
                PlayerInfoDTO robot = new PlayerInfoDTO
                {
                    uid = "robot" + random.Next(1000, 10000), name = Rules.RobotNames[random.Next(Rules.RobotNames.Length)],
                    level = level, headid = random.Next(1, 21), honor_name = Rules.Title(level), scoreAddUp = 0
                };
                Log("match " + a.uid + ": robot " + robot.name + " at school " + school);
                seat.conn.Send(2, school, MatchProtocol.MATCH_ROBOT_SRES, robot);
            }
        }

        Room NewRoom(byte type, int school, Seat seat)
        {
            Room room = new Room { type = type, school = school };
            if (type != 4)
            {
                room.lord = Rules.Lord(school, type == 6);
            }
            room.seats.Add(seat);
            seat.conn.room = room;
            return room;
        }

        void RemoveWaiter(Connection c)
        {
            foreach (KeyValuePair<int, Seat> w in waiting)
            {
                if (w.Value.conn == c)
                {
                    waiting.Remove(w.Key);
                    return;
                }
            }
        }

        /// <summary> 用掉一张经验卡 (有的话) </summary>
        static BEFORE_GAME_SELECTED_PROP_TYPE TakeCard(Account a, BEFORE_GAME_SELECTED_PROP_TYPE card)
        {
            int i = (int)card;
            if (i >= 1 && i <= 4 && a.expCards[i - 1] > 0)
            {
                a.expCards[i - 1]--;
                return card;
            }
            return BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;
        }

        // ---------------- 4/6/7 对战 ----------------

        void OnFight(Connection c, SocketModel m)
        {
            Room room = c.room != null && c.room.type == m.type ? c.room : null;
            if (m.command == FightProtocol.NORMAL_GAMING_QUITROOM_CREQ)
            {
                // 对局中想退出: 告诉他会被扣掉多少金币
                int price = Rules.Price(room != null ? room.school : Rules.School(m.area));
                c.Send(m.type, m.area, FightProtocol.NORMAL_GAMING_QUITROOM_SRES, c.account == null ? price : Math.Min(price, c.account.gold));
                return;
            }
            Seat seat = room == null ? null : room.SeatOf(c);
            if (seat == null)
            {
                Log("connection " + c.id + ": not in a room of type " + m.type);
                return;
            }
            Seat other = room.Other(seat);
            switch (m.command)
            {
                case FightProtocol.ENTER_CREQ:
                    seat.entered = true;
                    if (room.type != 4 || (other != null && other.entered))
                    {
                        StartGame(room);
                    }
                    return;
                case FightProtocol.REQ_PROBLEM_CREQ:
                    NextProblem(room, seat);
                    return;
                case FightProtocol.FORWARD_OPPONENT_INFO_CREQ:
                    Answer(room, seat, other, m.message as AnswerDTO);
                    return;
                case FightProtocol.GAMEOVER_QUITROOM_CREQ:
                case FightProtocol.NORMAL_GAMING_QUITROOM_OK_CREQ:
                    LeaveRoom(c);
                    return;
                case FightProtocol.PK_AGAIN_SELECT_ExpCard_TYPE:
                    seat.card = m.message is BEFORE_GAME_SELECTED_PROP_TYPE ? TakeCard(seat.acc, (BEFORE_GAME_SELECTED_PROP_TYPE)m.message) : BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;
                    return;
                case FightProtocol.REQPK_AGAIN_CREQ:
                    if (room.type != 4)
                    {
                        c.Send(room.type, room.school, FightRobotProtocol.ACCEPT_PK_SRES, null);
                    }
                    else if (other == null)
                    {
                        c.Send(4, room.school, FightProtocol.GAMEOVER_QUITROOM_SRES, null);
                    }
                    else
                    {
                        c.Send(4, room.school, FightProtocol.ROOM_REQPK_AGAIN_STATE, true);
                        other.conn.Send(4, room.school, FightProtocol.REQPK_AGAIN_SRES, null);
                    }
                    return;
            }
            if (room.type == 4)
            {
                switch (m.command)
                {
                    case FightProtocol.SUBMIT_RATE_CREQ:
                        Submit(room, seat, m.message as SubmitRateDTO);
                        break;
                    case FightProtocol.CanclePKAgain_CREQ:
                        c.Send(4, room.school, FightProtocol.CanclePKAgain_SRES, null);
                        SendTo(room, other, FightProtocol.RecvCanclePKAgain_REQ);
                        break;
                    case FightProtocol.ACCEPT_PK_CREQ:
                        SendTo(room, other, FightProtocol.ACCEPT_PK_SRES);
                        break;
                    case FightProtocol.REFUSE_PK_CREQ:
                        SendTo(room, other, FightProtocol.REFUSE_PK_SRES);
                        break;
                    case FightProtocol.USE_EGG_CREQ:
                        seat.acc.eggs = seat.acc.eggs > 0 ? seat.acc.eggs - 1 : 0;
                        SendTo(room, other, FightProtocol.USE_EGG_SRES);
                        break;
                    case FightProtocol.USE_UPDOWN_CREQ:
                        seat.acc.updown = seat.acc.updown > 0 ? seat.acc.updown - 1 : 0;
                        SendTo(room, other, FightProtocol.USE_UPDOWN_SRES);
                        break;
                }
                return;
            }
            switch (m.command)
            {
                case FightRobotProtocol.SUBMIT_RATE_CREQ:
                    Submit(room, seat, m.message as SubmitRateDTO);
                    break;
                case FightRobotProtocol.SUBMIT_ANSWER_RIGHT_CREQ:
                    seat.acc.rightProblems++;
                    break;
                case FightRobotProtocol.USE_EGG_CREQ:
                    seat.acc.eggs = seat.acc.eggs > 0 ? seat.acc.eggs - 1 : 0;
                    break;
                case FightRobotProtocol.USE_UPDOWN_CREQ:
                    seat.acc.updown = seat.acc.updown > 0 ? seat.acc.updown - 1 : 0;
                    break;
            }
        }

        static void SendTo(Room room, Seat seat, int command)
        {
            if (seat != null)
            {
                seat.conn.Send(4, room.school, command, null);
            }
        }

        /// <summary> 开局: 抽本局的题 (对战双方同一套、同一顺序), 发第一题 </summary>
        void StartGame(Room room)
        {
            int bouts = Rules.Bouts(room.school);
            List<Question> pool = new List<Question>(bank);
            room.questions = new List<Question>();
            while (room.questions.Count < bouts)
            {
                if (pool.Count == 0)
                {
                    pool.AddRange(bank);
                }
                int i = random.Next(pool.Count);
                room.questions.Add(pool[i]);
                pool.RemoveAt(i);
            }
            room.index = 0;
            room.playing = true;
            room.botStreak = 0;
            room.botScore = 0;
            foreach (Seat s in room.seats)
            {
                s.entered = false;
                s.wantsProblem = false;
                s.submit = null;
                s.acc.totalProblems++;
            }
            Log("game start: type " + room.type + ", school " + room.school + ", " + bouts + " questions");
            room.Send(FightProtocol.START_BRO, room.questions[0].ToJson());
        }

        /// <summary> 下一题: 对战时两人都请求了才发 </summary>
        void NextProblem(Room room, Seat seat)
        {
            if (!room.playing || room.index + 1 >= room.questions.Count)
            {
                return;
            }
            seat.wantsProblem = true;
            foreach (Seat s in room.seats)
            {
                if (!s.wantsProblem)
                {
                    return;
                }
            }
            foreach (Seat s in room.seats)
            {
                s.wantsProblem = false;
                s.acc.totalProblems++;
            }
            room.index++;
            room.Send(FightProtocol.REQ_PROBLEM_BRO, room.questions[room.index].ToJson());
        }

        /// <summary>
        /// 对战: 把答案转给对手. 关主/机器人: 客户端在它的答题时间到时发来, 按正确率决定它答没答对;
        /// 标了 isLastProblem 的只带它的最终得分
        /// </summary>
        void Answer(Room room, Seat seat, Seat other, AnswerDTO dto)
        {
            if (dto == null || !room.playing)
            {
                return;
            }
            if (room.type == 4)
            {
                if (dto.isRight)
                {
                    seat.acc.rightProblems++;
                }
                if (other != null)
                {
                    other.conn.Send(4, room.school, FightProtocol.FORWARD_OPPONENT_INFO_SRES, dto);
                }
                return;
            }
            if (dto.isLastProblem)
            {
                room.botScore = dto.score;
                return;
            }
            bool key = room.index >= room.questions.Count - 1;
            bool right = random.NextDouble() < (key ? room.lord._CorrectRateKey : room.lord._CorrectRateNormal);
            room.botStreak = right ? room.botStreak + 1 : 0;
            seat.conn.Send(room.type, room.school, FightProtocol.FORWARD_OPPONENT_INFO_SRES,
                new AnswerDTO { isRight = right, robotContinueAnswerRightCnt = room.botStreak, score = dto.score });
        }

        /// <summary> 结算: 关主/机器人马上; 对战等两人都交了 </summary>
        void Submit(Room room, Seat seat, SubmitRateDTO dto)
        {
            if (!room.playing)
            {
                return;
            }
            seat.submit = dto ?? new SubmitRateDTO();
            foreach (Seat s in room.seats)
            {
                if (s.submit == null)
                {
                    return;
                }
            }
            room.playing = false;
            int command = room.type == 4 ? FightProtocol.SUBMIT_RATE_SRES : FightRobotProtocol.SUBMIT_RATE_SRES;
            foreach (Seat s in room.seats)
            {
                Seat o = room.Other(s);
                RecvResultDTO r = Settle(room, s, s.submit.score, o != null ? o.submit.score : room.botScore, 0);
                s.conn.Send(room.type, room.school, command, r);
            }
        }

        /// <summary> 离开房间: 对局中离开算逃跑 (扣金币, 对手直接获胜), 否则告诉对手他走了 </summary>
        void LeaveRoom(Connection c)
        {
            Room room = c.room;
            c.room = null;
            Seat seat = room == null ? null : room.SeatOf(c);
            if (seat == null)
            {
                return;
            }
            Seat other = room.Other(seat);
            room.seats.Remove(seat);
            if (room.playing)
            {
                room.playing = false;
                Settle(room, seat, 0, 0, -1);
                if (other != null)
                {
                    other.conn.Send(4, room.school, FightProtocol.OPPONENT_RUN_WIN_SRES, Settle(room, other, 0, 0, 1));
                }
            }
            else if (other != null)
            {
                other.conn.Send(4, room.school, FightProtocol.GAMEOVER_QUITROOM_SRES, null);
            }
        }

        /// <summary>
        /// 算一个玩家一局的结果并记到账户上. forced: 0 比分数, 1 判胜, -1 判负.
        /// 金币按房间的金币 (学校的价格) 算; 成就的奖励金币记进账户, 但不算在 totalLeftGold 里 (客户端领奖时自己加).
        /// </summary>
        RecvResultDTO Settle(Room room, Seat seat, int myScore, int otherScore, int forced)
        {
            Account a = seat.acc;
            int school = room.school;
            int price = Rules.Price(school);
            RecvResultDTO r = new RecvResultDTO();
            r.gameResult = forced != 0 ? forced : Math.Sign(myScore - otherScore);
            bool win = r.gameResult == 1;
            a.playTimes++;
            if (win)
            {
                a.victoryTimes++;
                int streak = seat.submit == null ? 0 : seat.submit.rightProblemCount;
                r.goldNumberBasic = price;
                r.goldNumber4Skill = (int)((long)price * Rules.SkillPct(5, a.skillLv[5]) / 100);
                r.goldNumber4PairAward = (int)((long)price * Math.Max(0, Math.Min(streak, 12) - 1) / 10);
                r.goldNumberRound = r.goldNumberBasic + r.goldNumber4Skill + r.goldNumber4PairAward;
                a.gold += r.goldNumberRound;
                a.ljGold += r.goldNumberRound;
            }
            else if (r.gameResult < 0)
            {
                r.goldNumberBasic = Math.Min(price, a.gold);
                r.goldNumberRound = -r.goldNumberBasic;
                a.gold -= r.goldNumberBasic;
            }

            // 经验: 基础 + 经验卡 + 技能 (胜: 观察力, 平负: 毅力)
            r.roundExpBasic = (win ? 20 : r.gameResult == 0 ? 12 : 8) * school;
            r.roundExp4Card = (int)(r.roundExpBasic * (Rules.CardRate(seat.card) - 1) + 0.5f);
            int skill = win ? 1 : 2;
            r.roundExp4Skill = r.roundExpBasic * Rules.SkillPct(skill, a.skillLv[skill]) / 100;
            r.roundExpAll = r.roundExpBasic + r.roundExp4Card + r.roundExp4Skill;
            seat.card = BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;
            string oldTitle = Rules.Title(a.level);
            a.exp += r.roundExpAll;
            while (a.level < Rules.MaxLevel && a.exp >= Rules.ExpNeed(a.level))
            {
                a.exp -= Rules.ExpNeed(a.level);
                a.level++;
                r.isUpgrade = true;
                r.awardDiamond4LvUp += 10;
            }
            r.level = a.level;
            r.nowExpVal = a.exp;
            r.expUpTotal = Rules.ExpNeed(a.level);
            r.honor_name = Rules.Title(a.level);
            if (r.honor_name != oldTitle)
            {
                r.mainAchievment_AwardGold = 100 * a.level;
            }

            // 关主: 在下一所学校连胜两次解锁它
            if (room.type == 6)
            {
                if (win)
                {
                    a.defeatLordTimes++;
                }
                if (win && school == a.unlocked + 1)
                {
                    a.bossWins++;
                    if (a.bossWins >= 2)
                    {
                        a.bossWins = 0;
                        a.unlocked++;
                        r.unlockSchoolFlg = true;
                        r.awardDiamond4UnlockSchool = 10 * school;
                    }
                }
                else
                {
                    a.bossWins = 0;
                }
            }

            // 金币成就: 跨过门槛时给奖励 (一局最多各一个, 取跨过的最高一档)
            while (win && a.sglAchieved < Rules.SglGold.Length && r.goldNumberRound >= Rules.SglGold[a.sglAchieved])
            {
                r.sglGoldAchievment_name = Rules.SglNames[a.sglAchieved];
                r.sglGoldAchievment_AwardGold = Rules.SglGold[a.sglAchieved] / 10;
                a.sglAchieved++;
            }
            while (a.totalAchieved < Rules.TotalGold.Length && a.ljGold >= Rules.TotalGold[a.totalAchieved])
            {
                r.totalGoldAchievment_name = Rules.TotalNames[a.totalAchieved];
                r.totalGoldAchievment_AwardGold = Rules.TotalGold[a.totalAchieved] / 10;
                a.totalAchieved++;
            }

            r.totalLeftGold = a.gold;
            a.gold += r.mainAchievment_AwardGold + r.sglGoldAchievment_AwardGold + r.totalGoldAchievment_AwardGold;
            a.diamond += r.awardDiamond4LvUp + r.awardDiamond4UnlockSchool;
            r.totalDiamondNumber = a.diamond;
            Log("result " + a.uid + " (type " + room.type + ", school " + school + "): " + myScore + " vs " + otherScore
                + " -> " + r.gameResult + ", gold " + r.goldNumberRound + " (left " + a.gold + "), exp +" + r.roundExpAll
                + ", level " + a.level + (r.unlockSchoolFlg ? ", unlocked school " + school : ""));
            return r;
        }
    }
}
