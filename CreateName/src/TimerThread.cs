/*
 * Wraps three System.Timers.Timer instances: a one-second answer countdown, an eight-second
 * heartbeat and a one-second skill-card timeout. Each start method sets AutoReset and the
 * interval, starts the timer and then attaches its Elapsed handler. The handlers run on
 * thread-pool threads rather than Unity's main thread. The countdown lowers uiShowSecondTime,
 * which callers set. At zero it sends a default answer for a Player who has not chosen; while
 * isBackground is set, it ends the battle and logs out once the time away exceeds the round
 * length.
 */
using System.Timers;
using GameProtocol;
using GameProtocol.dto.fight;
using UnityEngine;

public class TimerThread 
{
	//off the screen
	public bool isBackground = false;
	
	//time
	public Timer time = new Timer();
	public float uiShowSecondTime;

    //heart beat
    Timer beatTime = new Timer();
     
    //after get questions quest choose option
	AnswerDTO answerDTO =new AnswerDTO();
	/// <summary>
	/// Last countdown value seen in the foreground. It stays fixed while isBackground is set, so
	/// the handler can measure how long the app has been away.
	/// </summary>
	float backTime;

    //SkillCard
    public Timer skillCardTime = new Timer();
    public int skillCardWaitTime = 15;

	public void Timer()
	{
		time.AutoReset = true;
		time.Interval = 1000;
		time.Start();
        time.Elapsed += new System.Timers.ElapsedEventHandler(time_Elapsed);
	}

    void time_Elapsed(object sender, ElapsedEventArgs e)
	{
        if (BattleInfo.timeIn == false ) return;

		//in the background
		if (isBackground)
        { 
            // backTime - uiShowSecondTime counts the seconds spent away, and the countdown keeps
            // going below zero here. For example, with AllTime 15 and backTime 10, the exit
            // messages go out when uiShowSecondTime reaches -5, i.e. 15 ticks away.
            if (backTime - uiShowSecondTime > GlobalConst.AllTime - 1)
			{
                PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.BATTLE_END, (byte)GlobalConst.school, (ushort)OpCode.CALLBACK_QUESTION, null);
                PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.PLAYER_LOG_OUT, 0, LoginProtocol.QUITGAME_CREQ, null); 
                time.Stop();
			}
			uiShowSecondTime -= 1;
		}
		else
		{
			backTime = uiShowSecondTime;
			// In the foreground the countdown stops at zero and turns off BattleInfo.timeIn, so
			// later ticks return at the first check.
			if (uiShowSecondTime > 0)
				uiShowSecondTime -= 1;
            else
            { 
                BattleInfo.timeIn = false;
                time.Stop();
            }
		}

        //time is out and not answer then send nomal answer
        if (uiShowSecondTime == 0 && GlobalConst.playerType == PlayerType.Player)
        {
            // Applies only when no option is chosen (selectTitle 0) and nothing has been sent yet.
            // The answer carries the current score and streak and is marked last when localBout
            // equals boutCount.
            if (BattleInfo.selectTitle == 0 && !BattleInfo.isSended) {
                BattleInfo.SendAnswer(PlayerType.Player, new AnswerDTO() { score = (int)BattleInfo.localScore, isLastProblem = GlobalConst.localBout == GlobalConst.boutCount ? true : false, playerContinueAnswerRightCnt = BattleInfo.sustain });
            }
        }
	}

    public void BeatThread()
    {
        beatTime.AutoReset = true;
        // Sends a heartbeat every 8 seconds while connected; the first tick that finds the
        // connection gone stops the timer.
        beatTime.Interval = 8000;
        beatTime.Start();
        beatTime.Elapsed += new System.Timers.ElapsedEventHandler(beatTime_Elapsed);
    }

    void beatTime_Elapsed(object sender, ElapsedEventArgs e)
    {
        if (PhotonConnect.GetInstance.isConnected)
        {
            PhotonConnect.GetInstance.sendHeartBeat();
        }
        else
        {
            beatTime.Stop();
        }
    }

    //SkillCardTime
    public void SkillCardTimeThread() {
        skillCardTime.AutoReset = true;
        skillCardTime.Interval = 1000;
        skillCardTime.Start();
        skillCardTime.Elapsed += new ElapsedEventHandler(skillCardTime_Elapsed);
    }

    void skillCardTime_Elapsed(object sender, ElapsedEventArgs e)
    {
        // From 15 the count goes down to -1, so the else branch runs on the 17th tick, about 17
        // seconds after start.
        if (skillCardWaitTime >= 0)
        {
            skillCardWaitTime--;
        }
        else
        {
            // The end message depends on the player type. Any other type sends nothing, yet the
            // timer still stops and the application quits.
            switch (GlobalConst.playerType)
            {
                case PlayerType.Player:
                    //skip this level
                    //send player exit room
                    PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.BATTLE_END, (byte)GlobalConst.school, (ushort)OpCode.CALLBACK_QUESTION, null);
                    break;
                case PlayerType.Boss:
                    PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.BOSS_BATTLE_END, (byte)GlobalConst.school, (ushort)OpCode.CALLBACK_QUESTION, null);
                    break;
                case PlayerType.AI:
                    PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.AI_BATTLE_END, (byte)GlobalConst.school, (ushort)OpCode.CALLBACK_QUESTION, null);
                    break;
            }
            skillCardTime.Stop();
            Application.Quit();
        }
    }
}
