/*
 * Runs one quiz battle screen. It sends an enter request for the current player type, then handles
 * each question that arrives through the "Subject" event: it shuffles the three answers onto
 * buttons and reveals them after an intro animation. A TimerThread on its own thread counts down
 * the answer time. Update copies that value every frame to draw the countdown and, in Boss or AI
 * mode, sends the opponent's answer at a preset moment. A local choice runs Multiple, which scores
 * and sends the result. ReceiveScore and ShowAnswer show the opponent's choice and then ask for
 * the next question or, after the last one, submit the final rate. Round state such as
 * selectTitle, timeIn, isLastTitle and both scores is public static, so it can be reached from
 * outside this instance.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Threading;
using System.Collections.Generic;
using System;

using GameProtocol;
using GameProtocol.dto.fight;

/// <summary>
/// Expects BattleProp and BattelIndex on the same GameObject and a child hierarchy under "BG",
/// "PlayerInfoOne", "PlayerInfoTwo", "OverAndWin", "Opponent" and "QuitRoom", all looked up by path
/// in Awake.
/// </summary>
public class BattleInfo : MonoBehaviour
{
	/// <summary>
	/// True only from the end of ShowTitle's reveal until ShowAnswer or Update ends the round; it
	/// gates clicks, stick input, the countdown label and the Boss/AI answer timer.
	/// </summary>
	public static bool timeIn = false;

	private UILabel byTitle;					
	private UILabel typeTitle;					
	private UILabel subjectTitle;				
	private UILabel timeLabel;					

	private ButtonType titleOneButton;			
	private ButtonType titleTwoButton;			
	private ButtonType titleThreeButton;		
	
	private ButtonType rightSkill;				
	private ButtonType leftSkill;
	
	private UILabel leftNumber;					
	private UILabel rightNumber;
	
	private UILabel titleOneLabel;				
	private UILabel titleTwoLabel;				
	private UILabel titleThreeLabel;
	
	/// <summary>
	/// Keyboard/controller navigation for the three answer buttons, in slot order; it is turned off
	/// once an answer is picked or time reaches zero, and back on in ShowTitle.
	/// </summary>
	private UIKeyNavigation[] titleKeyNav = new UIKeyNavigation[3];

	/// <summary>
	/// Two UIButton components per answer button: slot n uses index 2n-2 for the first and 2n-1 for
	/// the second. The second one's defaultColor and hover are recolored green or red to mark
	/// answers and reset to white in Subject.
	/// </summary>
	private UIButton[] titleBtn = new UIButton[6];
	
	private string title_type = "";
	
	/// <summary>
	/// 本方的BOSS信息
	/// </summary>
	private BattleHeadInfo oneselfPlayer;
	
	/// <summary>
	/// 对方的BOSS信息
	/// </summary>
	private BattleHeadInfo battlePlayer;
	
	/// <summary>
	/// nowTimerUiShowSecond is refreshed from timerThread.uiShowSecondTime each Update; answerTime
	/// is the full time per question taken from GlobalConst.AllTime, so answerTime minus the
	/// current value is the elapsed time.
	/// </summary>
	private float nowTimerUiShowSecond;
	private float answerTime;

	/// <summary>
	/// Per-bout answer delays, in seconds, for the Boss/AI opponent, filled in OnEnable; in Player
	/// mode it stays empty and is never indexed.
	/// </summary>
	private int[] aiTime = new int[0];
	
	/// <summary>
	/// Running totals built by ComputeScore: localScore for this side, battleScore for a Boss/AI
	/// opponent; both are zeroed in Initialize.
	/// </summary>
	public static float localScore = 0;			
	public static float battleScore = 0;	

	private AnswerDTO answerDTO = new AnswerDTO(); 
	
	/// <summary>
	/// isLastTitle turns on when localBout reaches boutCount; it doubles every score and makes
	/// SendReqProblem submit the final result instead of asking for a question. sustain is the
	/// current streak of right answers, sustainMax its peak (sent as rightProblemCount) and
	/// susWrong the current run of wrong answers.
	/// </summary>
	public static bool isLastTitle = false;
	public static int sustain = 0;
	private int sustainMax = 0;
	private int susWrong = 0;
	
	/// <summary>
	/// 0 while nothing is chosen this round, otherwise 1 to 3 for the picked button; many guards
	/// test it against 0.
	/// </summary>
	public static int selectTitle = 0;
	public static bool isSended = false;
	
	/// <summary>
	/// The original item number (1 to 3, matching "item1".."item3" in the question JSON) behind the
	/// chosen button; 0 until a choice is made.
	/// </summary>
	private int ansID = 0;
	
	/// <summary>
	/// Pairs the text shown on a button with its original item number, so a shuffled button can
	/// still be compared against rightId.
	/// </summary>
	class AnswerInfo
	{
		public string ans;
		public int ansID;
	}
	
	/// <summary>
	/// Indexed by button slot (0 top, 1 middle, 2 bottom); the entries are created in Initialize
	/// and filled by RandomAnswer.
	/// </summary>
	private AnswerInfo[] answerInfo = new AnswerInfo[3];
	
	/// <summary>
	/// Set once the Boss/AI answer has been sent for the current round, so Update sends it only
	/// once; cleared in Subject and when the timer goes negative.
	/// </summary>
	private bool iskeydown = false;
	private bool isStart = false;
	private bool isPause = false;
	
	/// <summary>
	/// Item number of the correct answer, parsed from the "right" field of each question.
	/// </summary>
	private int rightId;
	
	/// <summary>
	/// Started on a separate thread in Awake. Subject sets its uiShowSecondTime and calls
	/// time.Start; ShowAnswer calls time.Stop; Update only reads it.
	/// </summary>
	private TimerThread timerThread;

	private TweenAlpha BG;
	private OverAndWin winAndOver;
	private TweenAlpha opponent;
	private TweenAlpha quitRoom;
	
	public GameObject leftWrong;
	public GameObject leftRight;
	public GameObject rightWrong;
	public GameObject rightRight;
	
	public UISprite leftHeadState;
	public UISprite rightHeadState;
	
	public static bool isQuitRoom = false;

	public UISprite bleed;

	private Thread newThrd;
	
	public AudioSource bgAudio;
	
	public AudioClip bgClip;
	
	public AudioClip bgClip1;
	
	public AudioClip bgClip2;
	
	/// <summary>
	/// Last whole second for which the tick sound played during the final seconds; put back to 4
	/// whenever 4 or more seconds remain.
	/// </summary>
	private int lastTime = 4;
	
	public UISprite leftAgility;
	public UISprite rightAgility;
	
	private BattleProp battleProp;
	private BattelIndex battleIndex;
	
	/// <summary>
	/// Runs once per component. Each transform.Find path must exist, or GetComponent on the null
	/// result throws. The answer buttons and labels are hidden here until ShowTitle reveals them.
	/// </summary>
	void Awake()
	{
		battleProp = gameObject.GetComponent<BattleProp>();
		battleIndex = gameObject.GetComponent<BattelIndex>();
		
		byTitle = transform.Find("BG/ByTieteLabel").GetComponent<UILabel>();
		typeTitle = transform.Find("BG/TypeTitle").GetComponent<UILabel>();
		timeLabel = transform.Find("BG/TimeLabel").GetComponent<UILabel>();
		subjectTitle = transform.Find("BG/ComeOnTitle/Label").GetComponent<UILabel>();
		
		titleOneButton = transform.Find("BG/TitleOne").GetComponent<ButtonType>();
		titleTwoButton = transform.Find("BG/TitleTwo").GetComponent<ButtonType>();
		titleThreeButton = transform.Find("BG/TitleThree").GetComponent<ButtonType>();
		
		rightSkill = transform.Find("BG/RightSkill").GetComponent<ButtonType>();
		leftSkill = transform.Find("BG/LeftSkill").GetComponent<ButtonType>();
		
		leftNumber = transform.Find("BG/LeftSkill/Number").GetComponent<UILabel>();
		rightNumber = transform.Find("BG/RightSkill/Number").GetComponent<UILabel>();
		
		titleOneLabel = transform.Find("BG/TitleOne/Label").GetComponent<UILabel>();
		titleTwoLabel = transform.Find("BG/TitleTwo/Label").GetComponent<UILabel>();
		titleThreeLabel = transform.Find("BG/TitleThree/Label").GetComponent<UILabel>();
				
		oneselfPlayer = transform.Find("PlayerInfoOne").GetComponent<BattleHeadInfo>();
		battlePlayer = transform.Find("PlayerInfoTwo").GetComponent<BattleHeadInfo>();
					
		BG = transform.Find("BG").GetComponent<TweenAlpha>();
		
		winAndOver = transform.Find("OverAndWin").GetComponent<OverAndWin>();
		opponent = transform.Find("Opponent").GetComponent<TweenAlpha>();
		quitRoom = transform.Find("QuitRoom").GetComponent<TweenAlpha>();
		
		leftWrong.SetActive(false);
		leftRight.SetActive(false);
		rightWrong.SetActive(false);
		rightRight.SetActive(false);
		
		leftHeadState.enabled = false;
		rightHeadState.enabled = false;
				
		// Cached once so later code can toggle navigation and both button components on each slot
		// without new lookups.
		this.titleKeyNav[0] = this.titleOneButton.transform.GetComponent<UIKeyNavigation>();
		this.titleKeyNav[1] = this.titleTwoButton.transform.GetComponent<UIKeyNavigation>();
		this.titleKeyNav[2] = this.titleThreeButton.transform.GetComponent<UIKeyNavigation>();
		
		// Each answer button must carry at least two UIButton components; index 1 is the one whose
		// colors mark right and wrong answers.
		this.titleBtn[0] = this.titleOneButton.transform.GetComponents<UIButton>()[0];
		this.titleBtn[1] = this.titleOneButton.transform.GetComponents<UIButton>()[1];
		this.titleBtn[2] = this.titleTwoButton.transform.GetComponents<UIButton>()[0];
		this.titleBtn[3] = this.titleTwoButton.transform.GetComponents<UIButton>()[1];
		this.titleBtn[4] = this.titleThreeButton.transform.GetComponents<UIButton>()[0];
		this.titleBtn[5] = this.titleThreeButton.transform.GetComponents<UIButton>()[1];
			
		typeTitle.gameObject.SetActive(false);
		subjectTitle.gameObject.SetActive(false);
		timeLabel.gameObject.SetActive(false);
		titleOneButton.gameObject.SetActive(false);
		titleTwoButton.gameObject.SetActive(false);
		titleThreeButton.gameObject.SetActive(false);
		
		// The timer thread is created and started only here, not in OnEnable, so one thread serves
		// every rematch that reuses this component.
		timerThread = new TimerThread();
		newThrd = new Thread(new ThreadStart(timerThread.Timer));
		newThrd.Start();  
	}
	
	/// <summary>
	/// Registers the network event handlers before Initialize sends the enter request, then picks
	/// the background clip by player type. Boss and AI modes also precompute the opponent's
	/// per-bout answer delays.
	/// </summary>
	void OnEnable()
	{
		EventDispatcher.Instance().RegistEventListener("Over", Over);
		EventDispatcher.Instance().RegistEventListener("ReceiveScore", ReceiveScore);
		EventDispatcher.Instance().RegistEventListener("Subject", Subject);
		
		EventDispatcher.Instance().RegistEventListener("ReqPKOpponent", ReqPKOpponent);
		EventDispatcher.Instance().RegistEventListener("AcceptPK", AcceptPK);
		EventDispatcher.Instance().RegistEventListener("OpponentGameingQuit", OpponentGameingQuit);
		EventDispatcher.Instance().RegistEventListener("CancelPK", CancelPK);
		
		switch(GlobalConst.playerType)
		{
			case PlayerType.Player:
				bgAudio.clip = bgClip1;
				break;
			case PlayerType.Boss:
				// Given the bout count and total answer time; Update treats each entry as the
				// elapsed seconds after which the opponent answers that bout.
				aiTime = Boss.NormalDistribution(GlobalConst.boutCount, (int)GlobalConst.AllTime);
				bgAudio.clip = bgClip2;
				break;
			case PlayerType.AI:
				aiTime = Boss.NormalDistribution(GlobalConst.boutCount, (int)GlobalConst.AllTime);
				 bgAudio.clip = bgClip1;
				break;	
		}
		
		// Looping music starts on every enable, so each battle or rematch restarts it from the
		// beginning.
		bgAudio.loop = true;
		bgAudio.Play();
		
		//选择完题目为false
		isStart = false;
		isSubmit = false;
		isQuitRoom = false;
		
		Initialize();
	}
	
	/// <summary>
	/// Resets all per-battle state and sends the enter request. The first MessageSend argument (4,
	/// 6 or 7) always goes with FightProtocol, FightLordProtocol or FightRobotProtocol, in the same
	/// way throughout the file. DelayAccept also calls this for a Boss rematch without a re-enable.
	/// </summary>
	public void Initialize()
	{		
		Menu._instance.ShowMessage("对方正在准备中...", true);
		
		Menu._instance.InfoBarShow(false);
		
		BG.gameObject.SetActive(true);
		
		GlobalConst.localBout = 0;
		isLastTitle = false;
		isSended = false;
		isSubmit = false;
		isUseSkill = false;
		
		localScore = 0;
		battleScore = 0;
		
		sustain = 0;
		sustainMax = 0;
		
		answerTime = GlobalConst.AllTime;
		
		switch(GlobalConst.playerType)
		{
			case PlayerType.Player:
				PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.ENTER_CREQ,null);
				break;
			case PlayerType.Boss:
				PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.ENTER_CREQ,null);
				break;
			case PlayerType.AI:
				PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.ENTER_CREQ,null);
				break;	
		}
		
		// These entries must exist before the first Subject event, because RandomAnswer writes
		// into them without creating them.
		answerInfo[0] = new AnswerInfo();
		answerInfo[1] = new AnswerInfo();
		answerInfo[2] = new AnswerInfo();
		
		// Shows how many of each prop item are in stock; LeftDown and RightDown count these down.
		leftNumber.text = GlobalConst.PropItem.updown + "";
		rightNumber.text = GlobalConst.PropItem.eggCount + "";
		
		// Prop buttons are hidden in Boss mode; LeftDown and RightDown also refuse Boss mode, so
		// controller input cannot use them either.
		leftSkill.gameObject.SetActive(GlobalConst.playerType == PlayerType.Boss ? false : true);
		rightSkill.gameObject.SetActive(GlobalConst.playerType == PlayerType.Boss ? false : true);

		oneselfPlayer.SetInfo();
		// Bars start at 0; the second argument is false for this side's panel and true for the
		// opponent's, matching every later SetVertical call.
		oneselfPlayer.SetVertical(0, false);
		
		battlePlayer.SetInfo();
		battlePlayer.SetVertical(0, true);
		
		battleIndex.InitIndex();
	}
	
	/// <summary>
	/// Removes exactly the handlers added in OnEnable, so a disabled screen no longer reacts to
	/// these events, and hides the waiting message.
	/// </summary>
	void OnDisable()
	{
		EventDispatcher.Instance().UnregistEventListener("Over", Over);
		EventDispatcher.Instance().UnregistEventListener("ReceiveScore", ReceiveScore);
		EventDispatcher.Instance().UnregistEventListener("Subject", Subject);
		
		EventDispatcher.Instance().UnregistEventListener("ReqPKOpponent", ReqPKOpponent);
		EventDispatcher.Instance().UnregistEventListener("AcceptPK", AcceptPK);
		EventDispatcher.Instance().UnregistEventListener("OpponentGameingQuit", OpponentGameingQuit);
		EventDispatcher.Instance().UnregistEventListener("CancelPK", CancelPK);
		
		Menu._instance.ShowMessage("对方正在准备中...", false);
	}
		
	/// <summary>
	/// 选择题目
	/// </summary>
	public void OnClickEvent()
	{
		// Ignores all clicks, skill buttons included, once time is out, after a choice, before a
		// question has started, or before the answers are revealed.
		if(nowTimerUiShowSecond <= 0 || selectTitle != 0 || !isStart
			|| timeIn == false)
		{
			return;
		}
		
		switch(UIButton.current.name)
		{
			case "TitleOne":
				
				// selectTitle is set before the coroutine starts, so a second click in the same
				// frame is already blocked by the guard above.
				selectTitle = 1;
				StartCoroutine(Multiple(UIButton.current.gameObject, selectTitle));
				
				// Turns off navigation and both UIButtons on all three slots so no second answer
				// can be picked; ShowTitle turns them back on for the next question.
				for(int i = 0; i < 3; i++)
				{
					titleKeyNav[i].enabled = false;
					titleBtn[i].enabled = false;
					titleBtn[i + 3].enabled = false;
				}
				
				break;
			case "TitleTwo":
				
				selectTitle = 2;
				StartCoroutine(Multiple(UIButton.current.gameObject, selectTitle));
				
				for(int i = 0; i < 3; i++)
				{
					titleKeyNav[i].enabled = false;
					titleBtn[i].enabled = false;
					titleBtn[i + 3].enabled = false;
				}
				
				break;
			case "TitleThree":
				
				selectTitle = 3;
				StartCoroutine(Multiple(UIButton.current.gameObject, selectTitle));
				for(int i = 0; i < 3; i++)
				{
					titleKeyNav[i].enabled = false;
					titleBtn[i].enabled = false;
					titleBtn[i + 3].enabled = false;
				}
				
				break;
			case "LeftSkill":
				LeftDown();
				break;
			case "RightSkill":
				RightDown();
				break;
			default:
				return;
		}
		
		// Reached only for the five known button names; the default case returns before the sound.
		GamingMusic._instance.PlayMusic(GamingMusic._instance.hitClip);
	}
	
	
	/// <summary>
	/// Sends the quit request for the current mode only while the battle panel is active. Otherwise
	/// it returns early, and Music.OnBack is skipped as well.
	/// </summary>
	protected virtual void CloseDown()
	{
		if(BG.gameObject.activeSelf)
		{
			switch(GlobalConst.playerType)
			{
				case PlayerType.Player:
					PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.NORMAL_GAMING_QUITROOM_CREQ,null);
					break;
				case PlayerType.Boss:
					PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.NORMAL_GAMING_QUITROOM_CREQ,null);
					break;
				case PlayerType.AI:
					PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.NORMAL_GAMING_QUITROOM_CREQ,null);
					break;
			}
		}
		else
		{
			return;
		}

		Music._instance.OnBack();
	}
	
	// Update is called once per frame
	void Update () 
	{    
		///手柄方向按键响应
		if (!this.isStart)
		{
			return;
		}
		
			// The horizontal axis is read every frame. Repeated calls while the stick is held do
			// nothing after the first use, because LeftDown/RightDown set isUseSkill and then
			// return early for the rest of the question.
			if(Input.GetAxis("Horizontal") > 0.25f)
			{
				if(nowTimerUiShowSecond > 0 && selectTitle == 0 && timeIn == true)
				{
					this.RightDown();
				}
			}
			else if(Input.GetAxis("Horizontal") < -0.25f)
			{
				if(nowTimerUiShowSecond > 0 && selectTitle == 0 && timeIn == true)
				{
					this.LeftDown();
				}
			}
		
		// The countdown is polled from the timer thread rather than counted here.
		this.nowTimerUiShowSecond = this.timerThread.uiShowSecondTime;
		
		//跳秒显示更新
		if(this.nowTimerUiShowSecond >= 0)
		{
			// The label shows the whole seconds left, e.g. 7.8 shows "7".
			if(timeIn == true)
				{		
					timeLabel.text = ((int)nowTimerUiShowSecond).ToString();
					// In the last seconds a tick plays once per new whole second. Starting with
					// lastTime 4: 3.7 sets it to 3 and plays, 3.2 plays nothing, 2.9 sets it to 2
					// and plays. PingPong sweeps a from 0 to 1 and back each second, so the label
					// scales between 1 and 1.5 and swings between -10 and 10 degrees.
					if (this.nowTimerUiShowSecond < 4)
					{
						if(nowTimerUiShowSecond < lastTime)
						{
							lastTime = (int)nowTimerUiShowSecond;
							GamingMusic._instance.PlayMusic(GamingMusic._instance.runtimeClip);
						}
						float a = Mathf.PingPong(Time.time, 1);
						timeLabel.transform.localScale 
							= new Vector3(1 + a/2 , 1 + a/2 , 1);
						timeLabel.transform.localRotation 
							= Quaternion.Euler(0,0,Mathf.Lerp(-10,10,a));
						
						if(this.nowTimerUiShowSecond == 3)
							this.bleed.gameObject.SetActive(true);
						
						// The red overlay pulses only while no answer is chosen; a wrong answer in
						// Multiple sets it to full alpha instead.
						if(selectTitle == 0)
						{
							this.bleed.alpha = a;
						}
							
					}
					else
					{
						lastTime = 4;
					}
					
					// In Boss/AI mode the opponent answers once elapsed time reaches this bout's
					// delay. For example, with answerTime 10 and a delay of 4, it fires when 6
					// seconds remain. Since Subject makes the first question bout 1, the index is
					// bout minus one, capped at the last entry. The DTO carries battleScore only;
					// ReceiveScore then works out the displayed choice.
					if(GlobalConst.playerType == PlayerType.Boss
						|| GlobalConst.playerType == PlayerType.AI)
					{
						if(iskeydown == false)
						{
							int timeAi = aiTime[GlobalConst.localBout>=aiTime.Length ? aiTime.Length-1 : (GlobalConst.localBout - 1)];
							
							if(answerTime - nowTimerUiShowSecond >= timeAi)	
							{
								iskeydown = true;
								
									AnswerDTO answer = new AnswerDTO();
									answer.score = (int)battleScore;
									
									Debug.Log("SendAnswer");
									if(GlobalConst.playerType == PlayerType.Boss)
									{
										SendAnswer(PlayerType.Boss, answer);
									}
									else
									{	
										SendAnswer(PlayerType.AI, answer);
									}
							}
						}
					}
				}
				
				// At exactly zero, controller navigation and the overlay are turned off;
				// ShowAnswer also disables the correct slot's first button if the time ran out.
				if(nowTimerUiShowSecond == 0)
				{
					this.titleKeyNav[0].enabled = false;
					this.titleKeyNav[1].enabled = false;
					this.titleKeyNav[2].enabled = false;
					
					this.bleed.gameObject.SetActive(false);
				}
			}
			else
			{
					// Once the timer value goes below zero, the round stops updating. isStart
					// false makes Update return at its first check until the next Subject.
					iskeydown = false;
					isStart = false;
					timeIn = false;
			}
	}
	
	/// <summary>
	/// Runs the local player's answer. It stops the prop coroutine that ShowTitle started by name,
	/// moves the markers to the chosen slot (y = 85, 0 or -85), records that slot's item number and
	/// compares it with rightId.
	/// </summary>
	private IEnumerator Multiple(GameObject obj, int select)
	{
		//停止AIProp的协程
		battleProp.StopCoroutine("AIProp");
		Vector3 pos = new Vector3();
		
		switch(select)
		{
			case 1:
				pos = new Vector3(-24, 85, 0);
				ansID = answerInfo[0].ansID;
				break;
			case 2:
				pos = new Vector3(-24, 0, 0);
				ansID = answerInfo[1].ansID;
				break;
			case 3:
				pos = new Vector3(-24, -85, 0);
				ansID = answerInfo[2].ansID;
				break;
		}
		
		leftRight.transform.localPosition = leftWrong.transform.localPosition = pos;
		
		// Right answer: the streak grows and its peak is kept; two or more in a row plays the
		// combo sound and animation. The score bar rises in two steps, each a ComputeScore call
		// that adds to localScore: first the base part, then after 1.5 s the bonus, each using the
		// time value at the moment of the call.
		if(rightId == ansID)
		{
			leftHeadState.spriteName = "tick";
			
			yield return new WaitForSeconds(0.5f);
				
			leftRight.SetActive(true);	
			leftWrong.SetActive(false);
			obj.GetComponent<UISprite>().color = new Color(0, 1, 0);
			
			susWrong = 0;
			sustain ++;
			if(sustain >= sustainMax)
			{
				sustainMax = sustain;
			}
			
			if(sustain >= 2)
			{
				GamingMusic._instance.PlayMusic(true);
				battleProp.SustainAnim(sustain, false);
			}
			else
			{
				GamingMusic._instance.PlayMusic(GamingMusic._instance.rightClip);
			}
			
			oneselfPlayer.SetVertical(ComputeScore(PlayerType.Player,nowTimerUiShowSecond,true),false);
			
			yield return new WaitForSeconds(1.5f);
			leftAgility.spriteName = "agility_h";
			oneselfPlayer.SetVertical(ComputeScore(PlayerType.Player,nowTimerUiShowSecond,false),false);
			yield return new WaitForSeconds(0.5f);
			leftAgility.spriteName = "agility";
			
			// Player mode sends the running score, the item and the streak to the opponent; Boss
			// and AI modes send only a right-answer flag.
			switch(GlobalConst.playerType)
			{
				case PlayerType.Player:
					//发送分数
					SendAnswer(PlayerType.Player,
						new AnswerDTO{score = (int)localScore,isRight = true,itemId = rightId,
							isLastProblem = GlobalConst.localBout == GlobalConst.boutCount?true:false,
							playerContinueAnswerRightCnt = sustain});
					break;
				case PlayerType.Boss:
					//发送正确答案。(答对)
					PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.SUBMIT_ANSWER_RIGHT_CREQ,true);
					break;
				case PlayerType.AI:
					//发送正确答案。(答对)
					PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.SUBMIT_ANSWER_RIGHT_CREQ,true);
					break;
			}
		}
		else
		{
			// Wrong answer: the streak resets and the screen flashes red. The camera shakes for
			// about 0.5 s: each step undoes the previous random offset (radius up to 6) before
			// adding a new one. Subject also resets the camera to zero.
			StartCoroutine(oneselfPlayer.ProgressTwinkle());
			
			leftHeadState.spriteName = "mistake";
			
			yield return new WaitForSeconds(0.5f);
			
			leftRight.SetActive(false);	
			leftWrong.SetActive(true);
			obj.GetComponent<UISprite>().color = new Color(1, 0, 0);

			
			sustain = 0;
			
			bleed.gameObject.SetActive(true);
			bleed.alpha = 1;
			
			Vector3 deltaPos = Vector3.zero;
			for(float f = 0;f < 0.5f;f+=Time.deltaTime)
			{
				UICamera.mainCamera.transform.localPosition -= deltaPos;
				deltaPos = UnityEngine.Random.insideUnitSphere*6;
				UICamera.mainCamera.transform.localPosition += deltaPos;
				yield return new WaitForSeconds(Time.deltaTime);
			}
			
			bleed.gameObject.SetActive(false);
			
			//发送错误答案。(答错)
			if(GlobalConst.playerType == PlayerType.Player)
			{
				SendAnswer(PlayerType.Player,
					new AnswerDTO{score = (int)localScore,itemId = ansID,
						isLastProblem = GlobalConst.localBout == GlobalConst.boutCount?true:false,
						playerContinueAnswerRightCnt = sustain});
			}
			
			// Counts wrong answers in a row; two or more plays the alternate sound. A right answer
			// resets it to 0.
			susWrong ++;
			
			if(susWrong >= 2)
			{
				GamingMusic._instance.PlayMusic(false);
			}
			else
			{
				GamingMusic._instance.PlayMusic(GamingMusic._instance.wrongClip);
			}
		}
	}
	
	/// <summary>
	/// 根据答题时间和连击数计算得分
	/// </summary>
	private float ComputeScore(PlayerType type,float time,bool isBase)
	{
		// The base part is 100 * (1 + remaining/answerTime), so it runs from 100 at timeout to 200
		// for an instant answer; with answerTime 10 and 6 s left it is 160. The bonus part is the
		// same value times scoreRate, but it is 0 for Boss. On the last question both are doubled.
		// The result is added to localScore (Player) or battleScore (Boss/AI), and the running
		// total is returned as the bar value; any other type adds nothing and returns 0.
		float score = 0;
		
		if(isBase)
		{
			score = 100 * (1 + time/answerTime);
		}
		
		else if(type != PlayerType.Boss)
		{
			score = 100 * (1 + time/answerTime) * GlobalConst.scoreRate;
		}
		
		score *= (isLastTitle ? 2 : 1);
		switch(type)
		{
			case PlayerType.Player:
				localScore += score;
				return localScore;
			case PlayerType.Boss:
				battleScore += score;
				return battleScore;
			case PlayerType.AI:
				battleScore += score;
				return battleScore;
			default:
				return 0;
		}
	}
	
	/// <summary>
	/// 发送答案和分数的网络协议
	/// </summary>
	public static void SendAnswer(PlayerType type,AnswerDTO dto)
	{
		// Static, so the Boss/AI path in Update and the final submit can call it. It marks the
		// round as sent, then picks the channel and protocol by type, defaulting to the Player
		// pair.
		isSended = true;
			
		byte sendDevice = 4;
		int sendType = FightProtocol.FORWARD_OPPONENT_INFO_CREQ;
			
		switch(type)
		{
			case PlayerType.Player:
				sendDevice = 4;
				sendType = FightProtocol.FORWARD_OPPONENT_INFO_CREQ;
				break;
			case PlayerType.Boss:
				sendDevice = 6;
				sendType = FightLordProtocol.FORWARD_OPPONENT_INFO_CREQ;
				break;
			case PlayerType.AI:
				sendDevice = 7;
				sendType = FightRobotProtocol.FORWARD_OPPONENT_INFO_CREQ;
				break;	
		}
		
		//发送分数
		PhotonConnect.GetInstance.MessageSend(sendDevice,(byte)GlobalConst.school,sendType,dto);
	}


	/// <summary>
	/// 接受AnswerDTO
	/// </summary>
	private void ReceiveScore(EventBase eb)
	{
		// Handles the opponent's result. In Player mode the DTO already names the opponent's item.
		// In Boss/AI mode the item is derived: a right answer uses rightId, a wrong one the next
		// item, wrapping 3 to 1 (rightId 1 gives 2, rightId 3 gives 1). The item is then matched
		// to a button slot to place the opponent's markers. If no slot matches, the markers go to
		// the origin and battleAnsID stays 0, so no button is recolored.
		AnswerDTO dto = eb.eventValue as AnswerDTO;
		
		switch(GlobalConst.playerType)
		{
			case PlayerType.Player:
				StartCoroutine(BattleScore(PlayerType.Player,dto));
				
				if(dto.playerContinueAnswerRightCnt >= 2)
				{
					battleProp.SustainAnim(dto.playerContinueAnswerRightCnt, true);
				}
				
				break;
			case PlayerType.Boss:
				StartCoroutine(BattleScore(PlayerType.Boss,dto));
				
				if(dto.robotContinueAnswerRightCnt >= 2)
				{
					battleProp.SustainAnim(dto.robotContinueAnswerRightCnt, true);
				}
					
				dto.itemId = dto.isRight ? rightId : ((rightId < 3)?(rightId+1):1);
				break;
			case PlayerType.AI:
				
				StartCoroutine(BattleScore(PlayerType.AI,dto));
				
				if(dto.robotContinueAnswerRightCnt >= 2)
				{
					battleProp.SustainAnim(dto.robotContinueAnswerRightCnt,true);
				}
				
				dto.itemId = dto.isRight ? rightId : ((rightId < 3)?(rightId+1):1);
				break;	
		}
		
		Debug.Log("OtherPlayer:" + dto.itemId + " "+ dto.score);

		
		Vector3 pos = new Vector3();
		int battleAnsID = 0;
		if(dto.itemId == answerInfo[0].ansID)
		{
			pos = new Vector3(10, 85, 0);
			battleAnsID = 1;
		}
		else if(dto.itemId == answerInfo[1].ansID)
		{
			pos = new Vector3(10, 0, 0);
			battleAnsID = 2;
		}
		else if(dto.itemId == answerInfo[2].ansID)
		{
			pos = new Vector3(10, -85, 0);
			battleAnsID = 3;
		}

		rightRight.transform.localPosition = rightWrong.transform.localPosition = pos;
		rightHeadState.spriteName = dto.isRight ? "tick" : "mistake";
		
		StartCoroutine(ShowAnswer(dto,battleAnsID));
	}
	
	/// <summary>
	/// Player mode: the opponent's bar first shows the score divided by (1 + scoreAddUp), then
	/// after 1.5 s the full score; a score of 300 with scoreAddUp 0.5 shows 200, then 300. Boss/AI
	/// mode: the score is worked out locally from the time left at the opponent's delay (answerTime
	/// minus timeAi), in the same base-then-bonus steps. A wrong answer leaves battleScore
	/// unchanged.
	/// </summary>
	private IEnumerator BattleScore(PlayerType type,AnswerDTO dto)
	{
		if(type == PlayerType.Player)
		{
			battlePlayer.SetVertical(dto.score / (1 + GlobalConst.buttlePlayerinfo.scoreAddUp), true);
			
			yield return new WaitForSeconds(1.5f);
			
			rightAgility.spriteName = "agility_h";
			battlePlayer.SetVertical(dto.score, true);
			yield return new WaitForSeconds(0.5f);
			rightAgility.spriteName = "agility";

		}
		else
		{
			int timeAi = aiTime[GlobalConst.localBout>=aiTime.Length ? 
				aiTime.Length-1 : (GlobalConst.localBout - 1)];
			battlePlayer.SetVertical(dto.isRight ? 
				ComputeScore(type, (answerTime - timeAi), true) : battleScore, true);
			
			yield return new WaitForSeconds(1.5f);
			rightAgility.spriteName = "agility_h";
			battlePlayer.SetVertical(dto.isRight ? 
				ComputeScore(type, (answerTime - timeAi), false) : battleScore, true);		
		
			yield return new WaitForSeconds(0.5f);
			
			rightAgility.spriteName = "agility";
		}
		
		yield return 0;
	}
	
	/// <summary>
	/// Polls every 0.1 s until the local player has chosen or time has run out, then waits 0.5 s.
	/// It stops the timer if it is still running, so the opponent's answer is never revealed before
	/// the local choice.
	/// </summary>
	private IEnumerator ShowAnswer(AnswerDTO dto, int battleAnsID)
	{
		while(selectTitle == 0 && nowTimerUiShowSecond > 0)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		if(nowTimerUiShowSecond > 0)
		{
			timerThread.time.Stop();
		}
		
		if(dto.itemId != 0)
		{
			if(dto.isRight)
			{
				rightRight.SetActive(true);
				// A right opponent answer on a slot other than ours turns that slot green; on our
				// own slot only the marker shows.
				if(dto.itemId != ansID)
				{
					switch(battleAnsID)
					{
					
						case 1:
							titleOneButton.GetComponents<UIButton>()[1].defaultColor = new Color(0, 1, 0);
							titleOneButton.GetComponents<UIButton>()[1].hover =  new Color(0, 1, 0);
							break;
						case 2:
							titleTwoButton.GetComponents<UIButton>()[1].defaultColor =  new Color(0, 1, 0);
							titleTwoButton.GetComponents<UIButton>()[1].hover =  new Color(0, 1, 0);
							break;
						case 3:
							titleThreeButton.GetComponents<UIButton>()[1].defaultColor =  new Color(0, 1, 0);
							titleThreeButton.GetComponents<UIButton>()[1].hover =  new Color(0, 1, 0);
							break;
					}
				}
			}
			else
			{
				rightWrong.SetActive(true);
				switch(battleAnsID)
				{
					case 1:
						titleOneButton.GetComponents<UIButton>()[1].defaultColor = new Color(1, 0, 0);
						titleOneButton.GetComponents<UIButton>()[1].hover = new Color(1, 0, 0);
						titleOneButton.GetComponent<UISprite>().color = new Color(1 , 0 , 0);
						break;
					case 2:
						titleTwoButton.GetComponents<UIButton>()[1].defaultColor = new Color(1, 0, 0);
						titleTwoButton.GetComponents<UIButton>()[1].hover = new Color(1, 0, 0);
						titleTwoButton.GetComponent<UISprite>().color = new Color(1 , 0 , 0);
						break;
					case 3:
						titleThreeButton.GetComponents<UIButton>()[1].defaultColor = new Color(1, 0, 0);
						titleThreeButton.GetComponents<UIButton>()[1].hover = new Color(1, 0, 0);
						titleThreeButton.GetComponent<UISprite>().color = new Color(1 , 0 , 0);
						break;
				}
			}
		}
		

		////////焦点同步/////
		if(BG.gameObject.activeSelf)
		{
			if(UICamera.selectedObject == null)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject = titleTwoButton.gameObject;
			}
			
			if(rightId == answerInfo[0].ansID)
			{
				if(UICamera.selectedObject != titleOneButton.gameObject
					|| selectTitle == 0)
				{
					GameObject oldbtn = UICamera.selectedObject;
					if(oldbtn != null)
					{
						oldbtn.GetComponents<UIButton>()[1].defaultColor = oldbtn.GetComponent<UISprite>().color;
						oldbtn.GetComponents<UIButton>()[1].hover = oldbtn.GetComponent<UISprite>().color;
					}
					titleOneButton.gameObject.GetComponents<UIButton>()[1].hover = new Color(0, 1, 0);
					titleOneButton.gameObject.GetComponents<UIButton>()[1].defaultColor = new Color(0, 1, 0);
					
					yield return new WaitForSeconds(0.1f);
					
					UICamera.currentScheme = UICamera.ControlScheme.Controller;
					UICamera.selectedObject = titleOneButton.gameObject;
				}
				
				if(nowTimerUiShowSecond <= 0)
				{
					titleBtn[0].enabled = false;
				}
			}
			else if(rightId == answerInfo[1].ansID)
			{
				if(UICamera.selectedObject != titleTwoButton.gameObject
					|| selectTitle == 0)
				{
					GameObject oldbtn = UICamera.selectedObject;
					if(oldbtn != null)
					{
						oldbtn.GetComponents<UIButton>()[1].defaultColor = oldbtn.GetComponent<UISprite>().color;
						oldbtn.GetComponents<UIButton>()[1].hover = oldbtn.GetComponent<UISprite>().color;
					}
					titleTwoButton.gameObject.GetComponents<UIButton>()[1].hover = new Color(0, 1, 0);
					titleTwoButton.gameObject.GetComponents<UIButton>()[1].defaultColor = new Color(0, 1, 0);
			
					yield return new WaitForSeconds(0.1f);	
					
					UICamera.currentScheme = UICamera.ControlScheme.Controller;
					UICamera.selectedObject = titleTwoButton.gameObject;
				}
				
				if(nowTimerUiShowSecond <= 0)
				{
					titleBtn[2].enabled = false;
				}
			}
			else if(rightId == answerInfo[2].ansID)
			{
				if(UICamera.selectedObject != titleThreeButton.gameObject
					|| selectTitle == 0)
				{
					GameObject oldbtn = UICamera.selectedObject;
					if(oldbtn != null)
					{
						oldbtn.GetComponents<UIButton>()[1].defaultColor = oldbtn.GetComponent<UISprite>().color;
						oldbtn.GetComponents<UIButton>()[1].hover = oldbtn.GetComponent<UISprite>().color;
					}
					titleThreeButton.gameObject.GetComponents<UIButton>()[1].hover = new Color(0, 1, 0);
					titleThreeButton.gameObject.GetComponents<UIButton>()[1].defaultColor = new Color(0, 1, 0);
					
					yield return new WaitForSeconds(0.1f);
					
					UICamera.currentScheme = UICamera.ControlScheme.Controller;
					UICamera.selectedObject = titleThreeButton.gameObject;
				}
				
				if(nowTimerUiShowSecond <= 0)
				{
					titleBtn[4].enabled = false;
				}
			}
		}

		
		// After 2 s of showing the result, the round closes and the next question or the final
		// result is requested.
		yield return new WaitForSeconds(2);
		
		timeIn = false;
		
		//防止上一秒结果遮蔽当前标题
		SendReqProblem(GlobalConst.playerType);
		
		// If no answer was chosen this round, the streak is broken.
		if(selectTitle == 0)
		{
			sustain = 0;
		}

	}
	
	/// <summary>
	/// isSubmit makes the final submission happen only once per battle. isUseSkill allows one prop
	/// per question: Subject clears it and Over sets it to block props after the game ends.
	/// </summary>
	private bool isSubmit = false;
	
	private bool isUseSkill = false;
	
	/// <summary>
	/// Before the last question, asks for the next one on the mode's channel. After it, sends a
	/// SubmitRateDTO with localScore and sustainMax; Boss/AI modes first send a closing AnswerDTO
	/// marked as the last problem, carrying battleScore.
	/// </summary>
	public void SendReqProblem(PlayerType type)
	{
		//发送
		if(!isLastTitle)
		{
			byte submitType = 4;
			int singleProtocol = FightProtocol.FORWARD_OPPONENT_INFO_CREQ;
			
			switch(type)
			{
			case PlayerType.Player:
				submitType = 4;
				singleProtocol = FightProtocol.REQ_PROBLEM_CREQ;
				break;
			case PlayerType.Boss:
				submitType = 6;
				singleProtocol = FightLordProtocol.REQ_PROBLEM_CREQ;
				break;
			case PlayerType.AI:
				submitType = 7;
				singleProtocol = FightRobotProtocol.REQ_PROBLEM_CREQ;
				break;	
			}
			
			Debug.Log("请求发题");
			PhotonConnect.GetInstance.MessageSend(submitType,(byte)GlobalConst.school,singleProtocol,null);
		}
		else
		{
			if(!isSubmit)
			{
				
				Debug.Log("发送结束游戏");
				isSubmit = true;

				SubmitRateDTO dto = new SubmitRateDTO
				{
					score = (int)localScore,
					rightProblemCount = sustainMax
				};
				
				AnswerDTO dto2 = new AnswerDTO()
				{
					isLastProblem = true, score = (int)battleScore,
				};
				
				switch(type)
				{
					case PlayerType.Player:
						PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,
							FightProtocol.SUBMIT_RATE_CREQ,dto);
						break;
					case PlayerType.Boss:
						SendAnswer(PlayerType.Boss,dto2);
						PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,
							FightLordProtocol.SUBMIT_RATE_CREQ,dto);
						break;
					case PlayerType.AI:
						SendAnswer(PlayerType.AI,dto2);
						PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,
							FightRobotProtocol.SUBMIT_RATE_CREQ,dto);
						break;	
				}
			}
		}
	}
	
	/// <summary>
	/// Starts a new question. It clears the per-round flags, markers, camera shake, label pulse,
	/// overlay and button colors, then advances the bout count. It parses the question JSON (title,
	/// item1..item3, type, person, right); a missing key or a non-integer "right" throws here. The
	/// answers stay hidden while ShowTitle runs, and the timer is reset to the full answerTime and
	/// started.
	/// </summary>
	private void Subject(EventBase eb)
	{
		Menu._instance.ShowMessage("对方正在准备中...", false);
		
		nowTimerUiShowSecond = answerTime;
		selectTitle = 0;
		//解除题目选择遮蔽
		ansID = 0;
		isSended = false;
		iskeydown = false;
		isUseSkill = false;

		leftRight.SetActive(false);
		leftWrong.SetActive(false);
		rightWrong.SetActive(false);
		rightRight.SetActive(false);

		//解除晕眩
		UICamera.mainCamera.transform.localPosition = Vector3.zero;
		//清除手柄控制进入方法语音菜单
		if(BG.gameObject.activeSelf)
		{
			UICamera.selectedObject = null;
		}
		
		//恢复（清楚跳动后得恢复状态值）
		timeLabel.transform.localRotation = Quaternion.Euler(Vector3.zero);
		timeLabel.transform.localScale = new Vector3(1,1,1);
		
		leftHeadState.enabled = false;
		rightHeadState.enabled = false;
		bleed.gameObject.SetActive(false);
		bleed.alpha = 1;
		
		battleProp.ResetUpDown();
		
		//答案选项归位
		titleOneButton.GetComponent<UISprite>().color = new Color(1, 1, 1);
		titleBtn[1].defaultColor = new Color(1, 1, 1);
		titleBtn[1].hover = new Color(1, 1, 1);
		
		titleTwoButton.GetComponent<UISprite>().color = new Color(1, 1, 1);
		titleBtn[3].defaultColor = new Color(1, 1, 1);
		titleBtn[3].hover = new Color(1, 1, 1);
		
		titleThreeButton.GetComponent<UISprite>().color = new Color(1, 1, 1);
		titleBtn[5].defaultColor = new Color(1, 1, 1);
		titleBtn[5].hover = new Color(1, 1, 1);


		
		// With boutCount 5, the fifth question arrives with localBout 5 and is marked last, which
		// doubles its scores.
		GlobalConst.localBout ++;
		if(GlobalConst.localBout == GlobalConst.boutCount)
		{
			isLastTitle = true;
		}
		
		Debug.Log(eb.eventValue);
		JsonData jd = JsonMapper.ToObject((string)eb.eventValue);
		subjectTitle.text = jd["title"].ToString().Trim();
				
		RandomAnswer(new string[]{jd["item1"].ToString().Trim(),jd["item2"].ToString().Trim(),jd["item3"].ToString().Trim()});
		
		title_type = jd["type"].ToString().Trim();
		typeTitle.text = title_type;
		
		byTitle.text = "本题由" + jd["person"].ToString().Trim() + "提供";
		
		rightId = int.Parse(jd["right"].ToString());

		isStart = true;
		typeTitle.gameObject.SetActive(false);
		subjectTitle.gameObject.SetActive(false);
		timeLabel.gameObject.SetActive(false);
		titleOneButton.gameObject.SetActive(false);
		titleTwoButton.gameObject.SetActive(false);
		titleThreeButton.gameObject.SetActive(false);

		StartCoroutine(ShowTitle());
		
		this.timerThread.uiShowSecondTime = nowTimerUiShowSecond;
		this.timerThread.time.Start();
	}
	
	
	private void Over(EventBase eb)
	{
		// Stops the round loop and blocks props, hides every marker and question element, then
		// opens the win (1), loss (-1) or draw (0) view; any other value opens none.
		isStart = false;
		isUseSkill = true;
		
		Menu._instance.ShowMessage("对方正在准备中...", false);
		
		RecvResultDTO recv = eb.eventValue as RecvResultDTO;
		
		Debug.Log("Game Result:" + recv.gameResult);


		leftWrong.SetActive(false);
		leftRight.SetActive(false);
		rightWrong.SetActive(false);
		rightRight.SetActive(false);
		
		leftHeadState.enabled = false;
		rightHeadState.enabled = false;
	
		leftHeadState.enabled = false;
		rightHeadState.enabled = false;

		bleed.gameObject.SetActive(false);
		
		typeTitle.gameObject.SetActive(false);
		subjectTitle.gameObject.SetActive(false);
		timeLabel.gameObject.SetActive(false);
		titleOneButton.gameObject.SetActive(false);
		titleTwoButton.gameObject.SetActive(false);
		titleThreeButton.gameObject.SetActive(false);

		if(recv.gameResult == 1)
		{
			winAndOver.Win(recv);
		}
		else if( recv.gameResult == -1)
		{
			winAndOver.Over(recv);
		}
		else if(recv.gameResult == 0)
		{
			winAndOver.Deuce(recv);
		}
		
	}

	/// <summary>
	/// 道具添加时间攻击boss和AI
	/// </summary>
	public void LeftDown()
	{
		// Uses the updown prop: it is refused after a prop was already used this question and in
		// Boss mode. With none in stock it shows a message and leaves isUseSkill false, so another
		// try is possible. Otherwise the local count drops by one before the request goes out;
		// every non-Player mode reaching here uses the robot channel.
		if(isUseSkill || GlobalConst.playerType == PlayerType.Boss)
		{
			return;
		}
		
		Music._instance.OnClick();

		if(GlobalConst.PropItem.updown <= 0)
		{
			Menu._instance.ShowMessage("道具数量不足，请购买");
			return;
		}
		
		leftNumber.text = (--GlobalConst.PropItem.updown).ToString();
		
		if(GlobalConst.playerType == PlayerType.Player)
		{
			PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,
				FightProtocol.USE_UPDOWN_CREQ,null);
		}
		else
		{
			PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,
				FightRobotProtocol.USE_UPDOWN_CREQ,null);
		}
		
		isUseSkill = true;
		
		StartCoroutine(battleProp.LeftDown());
	}
	
	public void RightDown()
	{
		// Same rules as LeftDown, for the egg prop and its count.
		if(isUseSkill || GlobalConst.playerType == PlayerType.Boss)
		{
			return;
		}
		
		Music._instance.OnClick();

		if(GlobalConst.PropItem.eggCount <= 0)
		{
			Menu._instance.ShowMessage("道具数量不足，请购买");
			return;
		}
		
		rightNumber.text = (--GlobalConst.PropItem.eggCount).ToString();
		
		if(GlobalConst.playerType == PlayerType.Player)
		{
			PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,
				FightProtocol.USE_EGG_CREQ,null);
		}
		else
		{
			PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,
				FightRobotProtocol.USE_EGG_CREQ,null);
		}
		
		isUseSkill=true;
		
		StartCoroutine(battleProp.RightDown());
	}
	
	/// <summary>
	/// Reveal order: the awaited index animation, then the type, then 0.5 s later the question,
	/// then 2.5 s later the timer and answers, then 0.1 s later input is enabled and the middle
	/// answer is focused. Only after that does timeIn allow answers. AIProp is started by name so
	/// that Multiple can stop it with StopCoroutine("AIProp").
	/// </summary>
	public IEnumerator ShowTitle()
	{
		yield return StartCoroutine(battleIndex.StartAnim(isLastTitle));		
		
		typeTitle.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		subjectTitle.gameObject.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		
		timeLabel.gameObject.SetActive(true);
		titleOneButton.gameObject.SetActive(true);
		titleTwoButton.gameObject.SetActive(true);
		titleThreeButton.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		
		for(int i = 0;i < 3;i ++)
		{
			titleKeyNav[i].enabled = true;
			titleBtn[i].enabled = true;
			titleBtn[i + 3].enabled = true;
		}
		
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		if(BG.gameObject.activeSelf)
		{
			UICamera.selectedObject = transform.Find("BG/TitleTwo").gameObject;
		}

		
		leftHeadState.spriteName = "question";
		leftHeadState.enabled = true;
		rightHeadState.spriteName = "question";
		rightHeadState.enabled = true;
		
		timeIn = true;
		
		if(GlobalConst.playerType == PlayerType.AI)
		{
			battleProp.StartCoroutine("AIProp", (int)answerTime);
		}

		yield return 0;
	}
	
	/// <summary>
	/// PK的消息事件
	/// </summary>
	/// <param name="eb"></param>
	public void ReqPKOpponent(EventBase eb)
	{
		// A rematch request from the opponent shows the challenge layer over the result layer;
		// CancelPK below does the reverse.
		Debug.Log("pk消息");
		Opponent(true);
		WinAndOver(false);
	}
	
	public void CancelPK(EventBase eb)
	{
		Debug.Log("对方取消再次挑战");
		Opponent(false);
		WinAndOver(true);
	}
	
	
	public void AcceptPK(EventBase eb)
	{
		Debug.Log("接收pk");
		StartCoroutine(DelayAccept());
	}
	
	private IEnumerator DelayAccept()
	{
		// Shows the accept message and a 3-2-1 countdown of about 2.3 s. A Boss rematch then
		// resets this screen in place through Initialize; other modes go to the prop screen first.
		Menu._instance.ShowMessage("对方已接受挑战！");
		yield return new WaitForSeconds(0.3f);
		Menu._instance.ShowMessage("3");
		yield return new WaitForSeconds(0.5f);
		Menu._instance.ShowMessage("2");
		yield return new WaitForSeconds(0.5f);
		Menu._instance.ShowMessage("1");
		yield return new WaitForSeconds(1);
		Opponent(false);
		WinAndOver(false);
		
		GlobalConst.isPKAgain = true;
		
		if(GlobalConst.playerType == PlayerType.Boss)
		{
			Initialize();
		}
		else
		{
			Menu._instance.ShowScene(Menu.UIType.Prop,Menu.UIType.PlayerBattle);
		}

		yield return 0;
	}
	
	public void OpponentGameingQuit(EventBase eb)
	{
		// The event value must be a boxed int, or the cast throws; it is handed to QuitRoom before
		// its layer is shown.
		QuitRoom.mScore = (int)eb.eventValue;
		Menu._instance.ShowLayer(quitRoom,true);
	}
	
	public void Opponent(bool show)
	{
		Menu._instance.ShowLayer(opponent,show);
	}
	
	public void WinAndOver(bool show)
	{
		Menu._instance.ShowLayer(winAndOver.GetComponent<TweenAlpha>(),show);
	}
	
	/// <summary>
	/// Puts item i (item1..item3) into a random free slot with ansID i + 1. Slots already used are
	/// kept as digits in rand, and any repeated draw is thrown away. For example, the draws 2, 2,
	/// 0, 1 put item1 bottom, item2 top and item3 in the middle.
	/// </summary>
	private void RandomAnswer(string[] item)
	{
		string rand = "";
		int i = 0;
		System.Random random = new System.Random();
		
		while(i < 3)
		{
			int nums = random.Next(0,3);
			
			if(rand.IndexOf(nums.ToString()) < 0)
				{
					rand += nums.ToString();
					
					answerInfo[nums].ans = item[i];
					answerInfo[nums].ansID = i+1;
					
					i++;
				}
			
		}
		
		titleOneLabel.text = answerInfo[0].ans;
		titleTwoLabel.text = answerInfo[1].ans;
		titleThreeLabel.text = answerInfo[2].ans;
	}

	/// <summary>
	/// Passes the app's background state to the timer thread through isBackground and keeps a local
	/// copy in isPause.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
    {
		if(!pauseStatus)
		{
			isPause = false;
			timerThread.isBackground = false;
			Debug.Log("---OnApplicationPause2");
		}
		else
		{
			Debug.Log("---OnApplicationPause");
			isPause = true;
			timerThread.isBackground = true;
		}
    }
}
