/*
 * Runs the end-of-match result panel: it shows the win, loss or draw screen, fills the experience
 * and gold breakdown from a RecvResultDTO, and queues achievement popups built by cloning a
 * template object. Win, Over and Deuce each activate the panel and then call Info, which also
 * updates the shared GlobalConst account values and, when the remaining gold is below the room
 * score, sends this mode's quit-room request. Update drives a fireworks frame animation while
 * isWin is set, and Over starts a looping bird animation coroutine. Button clicks go through
 * OnClickEvent, which requests a rematch, leaves the room, goes to the shop or closes sub-panels,
 * each branching on GlobalConst.playerType. Event listeners are registered in OnEnable and removed
 * in OnDisable.
 */
using UnityEngine;
using System.Collections;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.fight;
using System.Collections.Generic;

public class OverAndWin : MonoBehaviour {
		
	private UISprite bgSprite; //背景
	private UILabel nameLabel;
	private UILabel titleLabel;
	private UILabel levelLabel;
	private UILabel expLabel;
	private UILabel baseExp;
	private UILabel propExp;
	private UILabel skillExp;
	private UILabel totalExp;
	private UILabel baseGold;
	private UILabel rightGold;
	private UILabel skillGold;
	private UILabel totalGold;

	private UISprite frame_left;
	private UISprite frame_right;
	
	/// <summary>
	/// Current fireworks frame index for WinAnim; it counts 0 to 20 and then resets to 0.
	/// </summary>
	private int i = 0;
	/// <summary>
	/// Seconds between fireworks frames; nextFire holds the Time.time after which the next frame
	/// may be shown.
	/// </summary>
	private float fireRate = 0.075f;
	private float nextFire = 0.0f;
	/// <summary>
	/// Set by Win and cleared by Over and Deuce; WinAnim only animates while it is true.
	/// </summary>
	private bool isWin = false;

	public GameObject opponent;
	public GameObject noMoney;
	public UnityEngine.AudioSource bgAudio;
	public UnityEngine.AudioClip bgClip;
	/// <summary>
	/// Template object that each achievement popup is cloned from; clones share its parent.
	/// </summary>
	public GameObject achievement; //成就物体

	/// <summary>
	/// Static queue of achievement popups; Info appends in a fixed order and shows only element 0,
	/// and CloseDown reads element 0 to decide where to go next.
	/// </summary>
	public static List<GameObject> achieveList = new List<GameObject>(); //成就队列
	/// <summary>
	/// Reset to false on every enable of this panel.
	/// </summary>
	public static bool isReqPKAgain = false;
	
	//判断是否按下了某按键（由于unity获取按键(OnClick)会执行两次，所以该变量为了判断上一次按下的键）
	private string keyDown = string.Empty;

	/// <summary>
	/// Caches the label and sprite references by child path, so every path here must exist under
	/// this object or GetComponent fails on a null transform.
	/// </summary>
	private void Awake(){

		//初始化组件
		bgSprite = transform.Find("BG/Sprite").GetComponent<UISprite>();
		nameLabel = transform.Find("HeadSprite/NameLabel").GetComponent<UILabel>();
		titleLabel = transform.Find("HeadSprite/TitleLabel").GetComponent<UILabel>();

		baseExp = transform.Find("HeadSprite/Exp/BaseExp/Label").GetComponent<UILabel>();
		propExp = transform.Find("HeadSprite/Exp/PropExp/Label").GetComponent<UILabel>();
		skillExp = transform.Find("HeadSprite/Exp/SkillExp/Label").GetComponent<UILabel>();
		totalExp = transform.Find("HeadSprite/Exp/TotalExp").GetComponent<UILabel>();
		
		baseGold = transform.Find("HeadSprite/Gold/BaseGold/Label").GetComponent<UILabel>();
		rightGold = transform.Find("HeadSprite/Gold/RightGold/Label").GetComponent<UILabel>();
		skillGold = transform.Find("HeadSprite/Gold/SkillGold/Label").GetComponent<UILabel>();
		totalGold = transform.Find("HeadSprite/Gold/TotalGold").GetComponent<UILabel>();

		//再来一次按钮可操控
		transform.Find("HeadSprite/AgainButton").GetComponent<UIButton>().enabled = true;
		
		//玩家边框
		frame_left = transform.Find("BG/WinFrame_Left").GetComponent<UISprite>();
		// Both win frames stay hidden until Win turns them on; WinAnim keeps them in step with
		// isWin afterwards.
		frame_left.enabled = false;
		frame_right = transform.Find("BG/WinFrame_Right").GetComponent<UISprite>();
		frame_right.enabled = false;
		failure_left = transform.Find("BG/Failure_Left").GetComponent<UISprite>();
		failure_right = transform.Find("BG/Failure_Right").GetComponent<UISprite>();
		// The failure sprites start hidden; FailureAnim shows them only while the bird is over the
		// matching side.
		failure_left.gameObject.SetActive(false);
		failure_right.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs each time the panel is activated, including the SetActive(true) at the start of Win,
	/// Over and Deuce, so the listeners and reset flags apply to every shown result.
	/// </summary>
	private void OnEnable(){
		//添加事件监听
		EventDispatcher.Instance().RegistEventListener("OpponentQuitRoom",OpponentQuitRoom);
		EventDispatcher.Instance().RegistEventListener("RefusePK",RefusePK);
		EventDispatcher.Instance().RegistEventListener("RePKAgain",RePKAgain);

		//不显示游戏背景
		transform.parent.Find("BG").gameObject.SetActive(false);
		// The again button is selected after a short delay; Info can stop this coroutine with
		// StopAllCoroutines when an achievement popup must take focus instead.
		StartCoroutine(DelaySelected());
		failure_bird.gameObject.SetActive(false);
		isReqPKAgain = false;
		keyDown = string.Empty;

		Menu._instance.InfoBarShow(true);

	}

	/// <summary>
	/// Removes exactly the three listeners added in OnEnable and hides every animated or sub-panel
	/// element, so the next showing starts from a hidden state.
	/// </summary>
	private void OnDisable(){
		//取消事件监听
		EventDispatcher.Instance().UnregistEventListener("OpponentQuitRoom",OpponentQuitRoom);
		EventDispatcher.Instance().UnregistEventListener("RefusePK",RefusePK);
		EventDispatcher.Instance().UnregistEventListener("RePKAgain",RePKAgain);
		failure_bird.gameObject.SetActive(false);
		
		//禁用胜利失败帧动画
		frame_left.enabled = false;
		frame_right.enabled = false;

		//禁用玩家输了失败帧动画
		failure_left.gameObject.SetActive(false);
		failure_right.gameObject.SetActive(false);

		//隐藏挑战面板和没钱面板
		opponent.gameObject.SetActive(false);
		noMoney.gameObject.SetActive(false);
	}

	
	/// <summary>
	/// Marks the room as left so a later press of the again button shows a message instead of
	/// sending a rematch request.
	/// </summary>
	private void OpponentQuitRoom(EventBase eb){
		Debug.Log("OpponentLeftRoom eb:" + eb.eventValue);
		Menu._instance.ShowMessage("对方已离开房间..."); 
		BattleInfo.isQuitRoom = true;
	}

	/// <summary>
	/// 对方拒绝继续挑战
	/// </summary>
	/// <param name="eb">Eb.</param>
	private void RefusePK(EventBase eb){
		// Hides the opponent panel and gives controller focus back to the again button.
		Menu._instance.ShowMessage("对方拒绝继续挑战！！！..."); 
		opponent.gameObject.SetActive(false);
		StartCoroutine(DelaySelected());
	}
	
	/// <summary>
	/// Waits 0.3 s, then clears keyDown so a button can be pressed again and puts controller focus
	/// on the again button.
	/// </summary>
	private IEnumerator DelaySelected(){
		Music.isFirstSelect = true;
		yield return new WaitForSeconds(0.3f);
		keyDown = string.Empty;
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = transform.Find("HeadSprite/AgainButton").gameObject;
		yield return 0;
	}

	/// <summary>
	/// Moves controller focus to the Continue button of the first queued achievement popup after
	/// 0.05 s.
	/// </summary>
	private IEnumerator Delay(){

		yield return new WaitForSeconds(0.05f);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = achieveList[0].transform.Find("Continue").gameObject;
	}

	/// <summary>
	/// Moves controller focus back to the Cancel button of the opponent panel after 0.01 s.
	/// </summary>
	private IEnumerator DelayCancel(){
		yield return new WaitForSeconds(0.01f);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = opponent.transform.Find("Cancel").gameObject;
	}

	/// <summary>
	/// Handles a close or back action by checking, in order, whether an achievement popup is
	/// focused, whether the opponent panel is open, and otherwise leaving the room.
	/// </summary>
	public void CloseDown(){

		if(UICamera.selectedObject.name == "Continue"){
			// Achievement5 is the bankrupt popup, so closing it goes straight to the shop; any
			// other popup keeps focus on its Continue button.
			if(achieveList[0].name == "Achievement5" ){
				SendMessageUpwards("WinAndOver",false);
				Menu._instance.ShowScene(Menu.UIType.Shopping,Menu.UIType.PlayerBattle);
			}else{
				StartCoroutine(Delay());
			}
		}else if(opponent.gameObject.activeSelf){
			StartCoroutine(DelayCancel());
		}else{
			// Leaving sends this mode's quit-room request and the unlock-info request, then starts
			// loading; a playerType not listed here sends nothing but still loads.
			SendMessageUpwards("WinAndOver",false);
			switch(GlobalConst.playerType){
				case PlayerType.Player:
					PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.GAMEOVER_QUITROOM_CREQ,null);
					PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
					break;
				case PlayerType.Boss:
					PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.GAMEOVER_QUITROOM_CREQ,null);
					PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
					break;
				case PlayerType.AI:
					PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.GAMEOVER_QUITROOM_CREQ,null);
					PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
					break;
			}

			Menu._instance.StartLoading();
			GlobalConst.isNeedShowNoProp = true;
			GlobalConst.isPKAgain = false;
			failure_bird.gameObject.SetActive(false);
		}
	}

	//玩家获胜
	public void Win(RecvResultDTO recv){
		// Activating the object runs OnEnable before the win-specific state below is set.
		gameObject.SetActive(true); 
		gameObject.GetComponent<TweenAlpha>().PlayForward();

		bgSprite.spriteName = "Success";
		isWin = true;

		//胜利框显示
		frame_left.enabled = true;
		frame_right.enabled = true;
		GamingMusic._instance.PlayMusic(GamingMusic._instance.winClip);

		//关主挑战
		if(GlobalConst.playerType == PlayerType.Boss){
			GlobalConst.defeatTimes++;
			//挑战关主成功
			if(GlobalConst.defeatTimes >= 2){
				// This popup is queued before Info adds its own, so it is the first shown after a
				// second boss win.
				GameObject ach = Instantiate(achievement,Vector3.zero,Quaternion.identity) as GameObject;
				ach.name = "Achievement4";
				ach.transform.parent = achievement.transform.parent;
				// Local scale is reset after parenting so the clone keeps the template's size
				// under the shared parent.
				ach.transform.localScale = new Vector3(1,1,1);
				achieveList.Add(ach);
				
				Achievement achiev = ach.GetComponent<Achievement>();
				achiev.achiev.text = "打败关主！";
				achiev.words.spriteName = "words of pass";
				achiev.metal.spriteName = "metal of pass";
				
				achiev.award1.gameObject.SetActive(true);
				achiev.award1.spriteName = "jewel";
				achiev.awardLabel1.gameObject.SetActive(true);
				achiev.awardLabel1.text = "+"+recv.awardDiamond4UnlockSchool;
			}
		}
		// Info runs last so its check on achieveList sees the boss popup added above.
		Info(recv);
	}

	//玩家输了
	public void Over(RecvResultDTO recv){
		// A loss in boss mode ends the run of wins needed for the boss achievement.
		if(GlobalConst.playerType == PlayerType.Boss){
			GlobalConst.defeatTimes = 0;
		}
		gameObject.SetActive(true);
		gameObject.GetComponent<TweenAlpha>().PlayForward();
		bgSprite.spriteName = "Loss";
		Info(recv);
		isWin = false;

		// FailureAnim starts after Info, so the StopAllCoroutines inside Info does not cancel it.
		failure_bird.gameObject.SetActive(true);
		StartCoroutine(FailureAnim());
		GamingMusic._instance.PlayMusic(GamingMusic._instance.failClip);
	}


	//平局
	public void Deuce(RecvResultDTO recv){
		if(GlobalConst.playerType == PlayerType.Boss){
			GlobalConst.defeatTimes = 0;
		}
		gameObject.SetActive(true);
		gameObject.GetComponent<TweenAlpha>().PlayForward();
		bgSprite.spriteName = "Save";
		Info(recv);
		isWin = false;
	}


	/// <summary>
	/// Copies the result into the labels and into GlobalConst, sends the quit-room request if the
	/// gold left is below the room score, queues achievement popups and shows the first one.
	/// </summary>
	private void Info(RecvResultDTO recv){
		nameLabel.text = GlobalConst.account.name;
		// An empty honour name from the server keeps the title the account already has.
		if(!string.IsNullOrEmpty(recv.honor_name)){
			GlobalConst.account.honor_name = recv.honor_name;
		}
		titleLabel.text = GlobalConst.account.honor_name;

		// Level, experience and gold totals are overwritten with the server values, not added to.
		GlobalConst.account.level = GlobalConst.nowLevel = recv.level;
		GlobalConst.exp = recv.nowExpVal;
		GlobalConst.expTotal =  recv.expUpTotal;

		GlobalConst.goldTotal = recv.totalLeftGold;

		//当胜负局结束后，并没有足够的钱继续游戏，退出战斗
		if(GlobalConst.goldTotal < GlobalConst.roomScore){
			switch(GlobalConst.playerType){
				case PlayerType.Player:
					PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.GAMEOVER_QUITROOM_CREQ,null);
					break;
				case PlayerType.Boss:
					PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.GAMEOVER_QUITROOM_CREQ,null);
					break;
				case PlayerType.AI:
					PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.GAMEOVER_QUITROOM_CREQ,null);
					break;
			}
		}
		

		// A gameResult of 1 shows every gold part with a plus sign; other values use the prefix
		// chosen below.
		if(recv.gameResult == 1){
			baseGold.text = "+"+recv.goldNumberBasic;
			rightGold.text = "+"+recv.goldNumber4PairAward;
			skillGold.text = "+"+recv.goldNumber4Skill;
			totalGold.text = "="+recv.goldNumberRound;

			baseExp.text = "+"+recv.roundExpBasic;
			propExp.text = "+"+recv.roundExp4Card;
			skillExp.text = "+"+recv.roundExp4Skill;
			totalExp.text = "="+recv.roundExpAll;

		}else{
			// A gameResult of 0 also uses plus, any other value uses minus; for example
			// goldNumberBasic 100 with gameResult 2 shows "-100". The gold total always gets "="
			// and the server value as sent.
			string goldPre = recv.gameResult == 0 ? "+" : "-";
			baseGold.text = goldPre+recv.goldNumberBasic;
			rightGold.text = goldPre+recv.goldNumber4PairAward;
			skillGold.text = goldPre+recv.goldNumber4Skill;
			totalGold.text = "="+recv.goldNumberRound;
			
			baseExp.text = "+"+recv.roundExpBasic;
			propExp.text = "+"+recv.roundExp4Card;
			skillExp.text = "+"+recv.roundExp4Skill;
			totalExp.text = "="+recv.roundExpAll;
		}

		//成就信息
		if(recv.isUpgrade){
			GameObject ach = Instantiate(achievement,Vector3.zero,Quaternion.identity) as GameObject;
			ach.name = "Achievement0";
			ach.transform.parent = achievement.transform.parent;
			ach.transform.localScale = new Vector3(1,1,1);
			achieveList.Add(ach);

			Achievement achiev = ach.GetComponent<Achievement>();
			achiev.achiev.text = "Lv "+recv.level;
			achiev.words.spriteName = "words of promotion";
			achiev.metal.spriteName = "metal of promotion";
			achiev.award1.gameObject.SetActive(true);
			achiev.award1.spriteName = "jewel";
			achiev.awardLabel1.gameObject.SetActive(true);
			achiev.awardLabel1.text = "+"+recv.awardDiamond4LvUp;	
			// Only the level-up diamonds are added to the local diamond total here; the gold
			// awards below only change labels.
			GlobalConst.diamondTotal += recv.awardDiamond4LvUp;
		}

		if(recv.mainAchievment_AwardGold != 0){
			GameObject ach = Instantiate(achievement,Vector3.zero,Quaternion.identity) as GameObject;
			ach.name = "Achievement1";
			ach.transform.parent = achievement.transform.parent;
			ach.transform.localScale = new Vector3(1,1,1);
			achieveList.Add(ach);

			Achievement achiev = ach.GetComponent<Achievement>();
			achiev.achiev.text = recv.honor_name;
			achiev.words.spriteName = "words of achievement";
			achiev.metal.spriteName = "metal of achievement";
			achiev.award1.gameObject.SetActive(true);
			achiev.award1.spriteName = "coin-4";
			achiev.awardLabel1.gameObject.SetActive(true);
			achiev.awardLabel1.text = "+"+recv.mainAchievment_AwardGold;	
		}
	
		if(recv.sglGoldAchievment_AwardGold != 0){
			GameObject ach = Instantiate(achievement,Vector3.zero,Quaternion.identity) as GameObject;
			ach.name = "Achievement2";
			ach.transform.parent = achievement.transform.parent;
			ach.transform.localScale = new Vector3(1,1,1);
			achieveList.Add(ach);
			
			Achievement achiev = ach.GetComponent<Achievement>();
			achiev.achiev.text = recv.sglGoldAchievment_name;
			achiev.words.spriteName = "words of achievement";
			achiev.metal.spriteName = "metal of achievement";
			achiev.award1.gameObject.SetActive(true);
			achiev.award1.spriteName = "coin-4";
			achiev.awardLabel1.gameObject.SetActive(true);
			achiev.awardLabel1.text = "+"+recv.sglGoldAchievment_AwardGold;	
		}
	
		if(recv.totalGoldAchievment_AwardGold != 0){
			GameObject ach = Instantiate(achievement,Vector3.zero,Quaternion.identity) as GameObject;
			ach.name = "Achievement3";
			ach.transform.parent = achievement.transform.parent;
			ach.transform.localScale = new Vector3(1,1,1);
			achieveList.Add(ach);
			
			Achievement achiev = ach.GetComponent<Achievement>();
			achiev.achiev.text = recv.totalGoldAchievment_name;
			achiev.words.spriteName = "words of achievement";
			achiev.metal.spriteName = "metal of achievement";
			achiev.award1.gameObject.SetActive(true);
			achiev.award1.spriteName = "coin-4";
			achiev.awardLabel1.gameObject.SetActive(true);
			achiev.awardLabel1.text = "+"+recv.totalGoldAchievment_AwardGold;	
		}

		//破产
		if(recv.totalLeftGold <=0){
			GameObject ach = Instantiate(achievement,Vector3.zero,Quaternion.identity) as GameObject;
			ach.name = "Achievement5";
			ach.transform.parent = achievement.transform.parent;
			ach.transform.localScale = new Vector3(1,1,1);
			achieveList.Add(ach);
			
			Achievement achiev = ach.GetComponent<Achievement>();
			achiev.achiev.text = "你已破产！";
			achiev.words.spriteName = "word of bankrupt";
			achiev.metal.spriteName = "metal of bankrupt";
		}

		// Stops coroutines such as the delayed again-button selection so focus is not moved away
		// from the popup, then shows only the first queued popup.
		if(achieveList.Count > 0){
			StopAllCoroutines();
			achieveList[0].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Called from Update every frame; it advances one fireworks frame at most every fireRate
	/// seconds and shows both frames only while isWin is true.
	/// </summary>
	private void WinAnim(){
		if(isWin){
			frame_left.enabled = true;
			frame_right.enabled = true;

			// Left frames run fireworks0 to fireworks20; the right side is offset so i 0..10 shows
			// fireworks11..21 and i 11..20 shows fireworks1..10, for example i = 5 gives 5 left
			// and 16 right.
			if(i < 21){
				if(Time.time > nextFire){
					nextFire = Time.time + fireRate;
					frame_left.spriteName = "fireworks"+i;
					if(i > 10){
						frame_right.spriteName = "fireworks"+(i-10);
					}else{
						frame_right.spriteName = "fireworks"+(i+11);
					}
				i++;
				}
			}else{
				// At 21 the index returns to 0 without drawing, so that frame keeps its sprite one
				// frame longer.
				i= 0;
			}

		}else{
			frame_left.enabled = false;
			frame_right.enabled = false;
		}
	}

	private void Update(){
		WinAnim();
	}

	/// <summary>
	/// Handles every button on the panel by name; keyDown stores the last handled name so a second
	/// call for the same button is ignored until keyDown is cleared.
	/// </summary>
	public void OnClickEvent(){
		//当已经点击过按钮时，再次获取事件，直接返回
		if(UIButton.current.name == keyDown){
			return;
		}
		switch(UIButton.current.name){
			case "AgainButton": 
				keyDown = UIButton.current.name;
				//钱不够下下次的级别
				if(GlobalConst.goldTotal < GlobalConst.roomScore){
					noMoney.gameObject.SetActive(true);
					UICamera.currentScheme = UICamera.ControlScheme.Controller;
					UICamera.selectedObject = noMoney.transform.Find("GoShopping").gameObject;
					keyDown = string.Empty;
					return;
				}

				if(BattleInfo.isQuitRoom == false){
					//玩家对战再次挑战
					switch(GlobalConst.playerType){
						case PlayerType.Player:
							PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.REQPK_AGAIN_CREQ,null);
							break;
						case PlayerType.Boss:
							// Two boss wins in a row end the boss run, so no rematch is sent.
							if(GlobalConst.defeatTimes >= 2){
								Menu._instance.ShowMessage("你已战胜关主！");
								keyDown = string.Empty;
								return;
							}
							PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.REQPK_AGAIN_CREQ,null);
							break;
						case PlayerType.AI:
							PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.REQPK_AGAIN_CREQ,null);
							break;
					}
					Debug.Log("发送再次挑战信息");
				}else{
					// The opponent has left, so no request is sent and keyDown is cleared for
					// another try.
					Menu._instance.ShowMessage("对方已逃跑！！！.....");
					keyDown = string.Empty;
				}
				break;
			// Swap sends the quit-room request first; in player and AI modes it then either opens
			// the no-money panel or shows the Prop scene.
			case "SwopButton": 
				keyDown = UIButton.current.name;
				GlobalConst.isPKAgain = false;
				switch(GlobalConst.playerType){
					case PlayerType.Player:
						PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.GAMEOVER_QUITROOM_CREQ,null);
						if(GlobalConst.goldTotal < GlobalConst.roomScore){
							noMoney.gameObject.SetActive(true);
							UICamera.currentScheme = UICamera.ControlScheme.Controller;
							UICamera.selectedObject = noMoney.transform.Find("GoShopping").gameObject;
							keyDown = string.Empty;
							return;
						}
						Menu._instance.ShowScene(Menu.UIType.Prop,Menu.UIType.PlayerBattle);
						break;
					// Boss mode sends the unlock-info request and shows no scene here.
					case PlayerType.Boss: 
						PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.GAMEOVER_QUITROOM_CREQ,null);
						PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
						break;
					case PlayerType.AI:
						PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.GAMEOVER_QUITROOM_CREQ,null);
						if(GlobalConst.goldTotal < GlobalConst.roomScore){
							noMoney.gameObject.SetActive(true);
							UICamera.currentScheme = UICamera.ControlScheme.Controller;
							UICamera.selectedObject = noMoney.transform.Find("GoShopping").gameObject;
							keyDown = string.Empty;
							return;
						}
						Menu._instance.ShowScene(Menu.UIType.Prop,Menu.UIType.PlayerBattle);
						break;
				}
				// Reached only when no early return happened; it calls WinAndOver with false on
				// this object and its ancestors.
				SendMessageUpwards("WinAndOver",false);
				break;
			// Returns to the menu: clears the rematch flag, leaves the room, restarts the looping
			// background music and starts loading.
			case "ReturnMenuButton": 
				keyDown = UIButton.current.name;
				GlobalConst.isPKAgain = false;
				GlobalConst.isNeedShowNoProp = true;
				SendMessageUpwards("WinAndOver",false);
				switch(GlobalConst.playerType){
					case PlayerType.Player:
						PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.GAMEOVER_QUITROOM_CREQ,null);
						PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
						break;
					case PlayerType.Boss: 
						PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.GAMEOVER_QUITROOM_CREQ,null);
						PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
						break;
					case PlayerType.AI:
						PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.GAMEOVER_QUITROOM_CREQ,null);
						PhotonConnect.GetInstance.MessageSend(1,0,UserProtocol.UNLOCK_INFO_CREQ,null);
						break;
				}
				bgAudio.loop = true;
				bgAudio.clip = bgClip;
				bgAudio.Play();
				Menu._instance.StartLoading();
				break;
			
			case "Cancel": 
				keyDown = UIButton.current.name;
				// Only player mode sends a cancel-rematch request; every mode hides the opponent
				// panel and refocuses the again button.
				if(GlobalConst.playerType == PlayerType.Player){
					PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.CanclePKAgain_CREQ,null);
				}
				opponent.gameObject.SetActive(false);
				StartCoroutine(DelaySelected());
				break;
			//跳转到商店界面
			case "GoShopping": 
				// Leaves the room in the current mode, restarts the background music and opens the
				// Shopping scene.
				keyDown = UIButton.current.name;
				GlobalConst.isPKAgain = false;
				GlobalConst.isNeedShowNoProp = true;
				noMoney.gameObject.SetActive(false);
				SendMessageUpwards("WinAndOver",false);
				switch(GlobalConst.playerType){
					case PlayerType.Player:
						PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.GAMEOVER_QUITROOM_CREQ,null);
						break;
					case PlayerType.Boss: 
						PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.GAMEOVER_QUITROOM_CREQ,null);
						break;
					case PlayerType.AI:
						PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.GAMEOVER_QUITROOM_CREQ,null);
						break;
				}
				bgAudio.loop = true;
				bgAudio.clip = bgClip;
				bgAudio.Play();
				Menu._instance.ShowScene(Menu.UIType.Shopping,Menu.UIType.PlayerBattle);
				break;
			// Closes the no-money panel and returns focus to the again button.
			case "Close": 
				keyDown = UIButton.current.name;
				noMoney.gameObject.SetActive(false);
				StartCoroutine(DelaySelected());
				break;
		}
		// Runs after any handled branch, but the early returns above skip it.
		Music._instance.OnClick();
	}

	/// <summary>
	/// Bird sprite moved across the screen by FailureAnim; it is assigned from outside, unlike the
	/// two failure sprites found in Awake.
	/// </summary>
	public UISprite failure_bird;
	private UISprite failure_left;
	private UISprite failure_right;
	/// <summary>
	/// Moves the bird 15 units right every 0.05 s and, while it is over the left or right range,
	/// drops the matching failure sprite 5 units and advances its Failure_ frame.
	/// </summary>
	private IEnumerator FailureAnim(){
		int pos = 0;
		// The counter is reset from 24 to 0, so the loop has no end and runs until the coroutine
		// is stopped or the object is disabled.
		for(int i = 0; i <= 24;i++){
			if(i == 24){ //作用是为了让鸟可以飘到左边
				i =0;
			}
			// About 360 / 15 = 24 steps fall in this range, so the left sprite advances to about
			// Failure_24 before the bird leaves it.
			if(failure_bird.transform.localPosition.x > -400 && failure_bird.transform.localPosition.x < -40){
				failure_left.gameObject.SetActive(true);
				failure_left.transform.localPosition -= new Vector3(0,5,0);
				failure_left.spriteName = "Failure_"+(++pos);
			}
			else if(failure_bird.transform.localPosition.x > 250 && failure_bird.transform.localPosition.x < 610){
				failure_right.gameObject.SetActive(true);
				failure_right.transform.localPosition -= new Vector3(0,5,0);
				failure_right.spriteName = "Failure_"+(++pos);
			}
			
			else if(failure_bird.transform.localPosition.x > 700){
				failure_bird.transform.localPosition = new Vector3(-700,170,0);
			}else{
				// Outside both ranges the failure sprites return to their start positions, are
				// hidden, and the frame counter restarts.
				pos = 0;
				failure_left.transform.localPosition = new Vector3(-300,20,0);
				failure_right.transform.localPosition = new Vector3(300,20,0);
				failure_left.transform.gameObject.SetActive(false);
				failure_right.transform.gameObject.SetActive(false);
			}
			// The wing frame cycles Bird1 to Bird8; i from 0 to 23 runs that cycle three times
			// before the counter resets.
			failure_bird.spriteName = "Bird"+((i % 8) + 1);
			failure_bird.transform.localPosition += new Vector3(15,0,0);
			yield return new WaitForSeconds(0.05f);
		}
		yield return 0;
	}

	//再来一次等待时间
	private IEnumerator CancelGame(){
		// The Cancel button carries three UIButton components, and all three are disabled during
		// the countdown so it cannot be pressed.
		GameObject obj = opponent.transform.Find("Cancel").gameObject;
		UILabel time = opponent.transform.Find("Cancel/Label").GetComponent<UILabel>();
		UIButton btn0 = obj.GetComponents<UIButton>()[0];
		UIButton btn1 = obj.GetComponents<UIButton>()[1];
		UIButton btn2 = obj.GetComponents<UIButton>()[2];
		
		btn0.enabled = false;
		btn1.enabled = false;
		btn2.enabled = false;
		
		// Counts down 30 seconds on the label, one second per step, then restores the plain text
		// and enables the buttons again.
		for(int i = 30;i > 0;i--){
			time.text = "取消挑战（"+i+"s）";
			yield return new WaitForSeconds(1.0f);
		}
		time.text = "取消挑战";
		btn0.enabled = true;
		btn1.enabled = true;
		btn2.enabled = true;
		yield return 0;
	}
	
	/// <summary>
	/// Opens the opponent panel only when the event value is true, focuses its Cancel button and
	/// starts the 30-second lock; eventValue must be a bool or the cast throws.
	/// </summary>
	public void RePKAgain(EventBase eb){
		if((bool)eb.eventValue){
			opponent.gameObject.SetActive(true);
			Music.isFirstSelect = true;
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			UICamera.selectedObject = opponent.transform.Find("Cancel").gameObject;
			StartCoroutine(CancelGame());
		}
	}

	//游戏退出后台
	private void OnApplicationPause(bool pauseStatus){
		// Only pausing acts; resuming returns at once.
		if(!pauseStatus){
			return;
		}
		switch(GlobalConst.playerType){
			case PlayerType.Player:
				PhotonConnect.GetInstance.MessageSend(4,(byte)GlobalConst.school,FightProtocol.GAMEOVER_QUITROOM_CREQ,null);
				break;
			case PlayerType.Boss:
				PhotonConnect.GetInstance.MessageSend(6,(byte)GlobalConst.school,FightLordProtocol.GAMEOVER_QUITROOM_CREQ,null);
				break;
			case PlayerType.AI:
				PhotonConnect.GetInstance.MessageSend(7,(byte)GlobalConst.school,FightRobotProtocol.GAMEOVER_QUITROOM_CREQ,null);
				break;
		}
		
		// Pausing leaves the room in the current mode and then quits the application.
		Application.Quit();
	}
}
