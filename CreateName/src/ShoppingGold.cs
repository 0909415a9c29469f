/*
 * Lets the player choose how many diamonds to convert to gold with Plus and Minus, confirm in a
 * pop-up dialog, and send the exchange to the server. ShowRate sets the amount to
 * GlobalConst.diamondTotal once the rate is known. Update steps the amount from keys or the
 * horizontal axis and opens the dialog on Enter. Opponent shows or hides the dialog and moves
 * controller focus. OnClickEvent posts info as a "Charge" request, and Request applies the JSON
 * reply to the labels and global totals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ShoppingGold : MonoBehaviour {
	public UILabel		diamondNum;      // 当前钻石数量
	public UILabel      goldNum;         // 当前金币数量
	public UILabel		exDiamondNum;    // 兑换钻石数量
	public UILabel		exGoldNum;       // 兑换金币数量
	public UILabel		goldRate;        // 兑换比例
	private long		diamond;
	/// <summary>
	/// Gold per diamond, static so every instance shares it; while it is 0 the gold label reads 0
	/// and ShowRate keeps polling.
	/// </summary>
	public  static int	rate = 0;        // 比例
	public  GameObject	opponent;
	/// <summary>
	/// Focus returns here when the dialog closes; Opponent falls back to the child named Plus when
	/// it is null.
	/// </summary>
	private GameObject  lastSelect;
	private bool		isPlus;
	private bool		isMinus;
	/// <summary>
	/// Seconds the current Plus or Minus has been held, shared by both directions; changeTime
	/// counts time since the last repeat step.
	/// </summary>
	private float		duration;
	private float		changeTime;
	
	private Dictionary<string, string> info = new Dictionary<string, string>(); // 请求数据
	/// <summary>
	/// Holds "YES" from the Charge post until Request clears it, which blocks CloseDown and further
	/// YES clicks.
	/// </summary>
	private string keyDown = string.Empty; // 客户端小键盘防止重复提交
	
	void Awake(){
		info.Add("action", "0");
		info.Add("uid",    GlobalConst.account.uid);
		info.Add("diamondNr", "0");
	}
	
	void OnEnable(){
		// Polls every 0.05 s from the start because rate may still be 0 when the panel opens.
		InvokeRepeating("ShowRate", 0.0f, 0.05f);
	}
	
	/// <summary>
	/// Shows the full diamond total and its gold value, e.g. 12 diamonds at rate 100 shows 1200;
	/// until rate is positive, each tick overwrites any stepped amount.
	/// </summary>
	void ShowRate(){
		diamond 	= GlobalConst.diamondTotal;
		exDiamondNum.text = diamond.ToString();
		exGoldNum.text = (diamond * rate).ToString();
		if(rate > 0){
			CancelInvoke("ShowRate");
		}
	}
	
	void CloseDown(){
		if(keyDown == "YES"){ return; }
		Music._instance.OnBack();
		if(opponent.activeSelf){
			StartCoroutine(Opponent(false));
		}else {
			Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.Shopping);
		}
	}
	
	void Update(){
		// A LeftArrow press steps once, but a stick held past -0.25 steps once per frame; the
		// amount stops at 0.
		if(UICamera.selectedObject != null && UICamera.selectedObject.name == "Minus"){
			if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetAxis("Horizontal")  < -0.25f){
				isMinus = true;
				if(diamond > 0){
					diamond--;
				}
				info["diamondNr"]   = diamond.ToString();
				exDiamondNum.text   = diamond.ToString();
				exGoldNum.text = (diamond * rate).ToString();
				lastSelect = UICamera.selectedObject;
			}else if(Input.GetKeyUp(KeyCode.LeftArrow) || (Input.GetAxis("Horizontal") > -0.01f && Input.GetAxis("Horizontal") < 0.01f)){
				isMinus = false;
				duration = 0;
				changeTime = 0;
			}
		}
		
		if(UICamera.selectedObject != null && UICamera.selectedObject.name == "Plus"){
			if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetAxis("Horizontal") > 0.25f){
				isPlus = true;
				// The upper bound is the number shown in diamondNum, so that label must hold an
				// integer for int.Parse.
				if(diamond < int.Parse(diamondNum.text)){
					diamond ++;
				}
				info["diamondNr"]   = diamond.ToString();
				exDiamondNum.text   = diamond.ToString();
				exGoldNum.text = (diamond * rate).ToString();
				lastSelect = UICamera.selectedObject;
			}else if(Input.GetKeyUp(KeyCode.RightArrow) || (Input.GetAxis("Horizontal") > -0.01f && Input.GetAxis("Horizontal") < 0.01f)){
				isPlus = false;
				duration = 0;
				changeTime = 0;
			}
		}
		
		// The dialog opens only for a non-zero amount while Plus or Minus has focus.
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Joystick1Button0)){
			if(UICamera.selectedObject != null && (UICamera.selectedObject.name == "Plus"|| UICamera.selectedObject.name == "Minus")){
				if(diamond > 0){
					StartCoroutine(Opponent(true));
				}
			}
		}
		
		// Held input adds nothing for 0.3 s, then one diamond each time changeTime passes 0.1 s,
		// then one per frame after 3 s; holding 1 s adds roughly 6 or 7.
		if(isPlus && UICamera.selectedObject != null && UICamera.selectedObject.name == "Plus"){
			duration += Time.deltaTime;
			if(duration >= 0.3f && duration <= 3.0f){
				changeTime += Time.deltaTime;
				if(changeTime > 0.1f){
					if(diamond < int.Parse(diamondNum.text)){
						diamond ++;
					}
					info["diamondNr"]   = diamond.ToString();
					exDiamondNum.text   = diamond.ToString();
					exGoldNum.text = (diamond * rate).ToString();
					changeTime = 0.0f;
				}
			}else if(duration > 3.0f){
				if(diamond < int.Parse(diamondNum.text)){
					diamond ++;
				}
				info["diamondNr"]   = diamond.ToString();
				exDiamondNum.text   = diamond.ToString();
				exGoldNum.text = (diamond * rate).ToString();
				changeTime = 0.0f;
			}
		}
		if(isMinus && UICamera.selectedObject != null && UICamera.selectedObject.name == "Minus"){
			duration += Time.deltaTime;
			if(duration >= 0.3f && duration <= 3.0f){
				changeTime += Time.deltaTime;
				if(changeTime > 0.1f){
					if(diamond > 0){
					diamond --;
					}
					info["diamondNr"]   = diamond.ToString();
					exDiamondNum.text   = diamond.ToString();
					exGoldNum.text = (diamond * rate).ToString();
					changeTime = 0.0f;
				}
			}else if(duration > 3.0f){
				if(diamond > 0){
					diamond --;
				}
				info["diamondNr"]   = diamond.ToString();
				exDiamondNum.text   = diamond.ToString();
				exGoldNum.text = (diamond * rate).ToString();
				changeTime = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// YES writes the amount, posts, closes the dialog and sets keyDown; NO only closes the dialog.
	/// </summary>
	public void OnClickEvent(){
		if(UIButton.current.name == keyDown){ return; }
		switch(UIButton.current.name){
			case "YES":
			   info["diamondNr"]  = diamond.ToString();
			   StartCoroutine(HttpConnect.GetInstance.POST(gameObject,"Charge", info));
			   StartCoroutine(Opponent(false));
			   keyDown = UIButton.current.name;
			   break;
			case "NO":
				StartCoroutine(Opponent(false));
				break;
		}
		Music._instance.OnClick();
	}
	
	/// <summary>
	/// Waits 0.1 s after toggling before moving focus. YES and NO handlers are attached on show and
	/// detached on hide, so they act only while the dialog is open.
	/// </summary>
	IEnumerator Opponent(bool isShow){
		opponent.gameObject.SetActive(isShow);
		yield return new WaitForSeconds(0.1f);
		if(lastSelect == null){
			lastSelect = transform.Find("Plus").gameObject;	
		}
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = isShow ? opponent.transform.Find("YES").gameObject : lastSelect;
		
		if(isShow){
			EventDelegate.Add(opponent.transform.Find("YES").GetComponent<UIButton>().onClick, OnClickEvent);	
			EventDelegate.Add(opponent.transform.Find("NO").GetComponent<UIButton>().onClick, OnClickEvent);
		}else{
			exDiamondNum.text   = diamond.ToString();
			exGoldNum.text = (diamond * rate).ToString();
			EventDelegate.Remove(opponent.transform.Find("YES").GetComponent<UIButton>().onClick, OnClickEvent);
			EventDelegate.Remove(opponent.transform.Find("NO").GetComponent<UIButton>().onClick, OnClickEvent);
		}
		yield return 0;
	}
	
	/// <summary>
	/// An empty reply only clears keyDown. With a success key, the message depends on the text
	/// "true", and leftZS and leftGold replace the labels, totals and current amount.
	/// </summary>
	void Request(string result){
		Debug.Log (result);
		if(result == string.Empty || result == null){ keyDown = string.Empty; return; }
		JsonData json = JsonMapper.ToObject(result);
		if (json == null) {
			return;	
		}
		if(((IDictionary)json).Contains("success")){
			 if(json["success"].ToString() == "true"){
			 	Menu._instance.ShowMessage("购买成功！");
			 }else{
			 	Menu._instance.ShowMessage("购买失败！");
			 }
			 diamondNum.text = json["leftZS"].ToString();
			 goldNum.text    = json["leftGold"].ToString();
			 diamond = GlobalConst.diamondTotal    = int.Parse(json["leftZS"].ToString());
			 GlobalConst.goldTotal = int.Parse(json["leftGold"].ToString());
			 exDiamondNum.text   = diamond.ToString();
			 exGoldNum.text = (diamond * rate).ToString();
		}
		keyDown = string.Empty;
	}
}
