/*
 * Sells fixed prop bundles for diamonds. Each ItemN button writes preset propNr, propType and
 * diamondNr values and opens a confirmation dialog, and YES posts info as a "Charge" request with
 * action 1. Request updates the diamond label and GlobalConst.diamondTotal from the reply.
 * Opponent moves controller focus between the dialog and the last chosen item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ShoppingProp : MonoBehaviour {
	public UILabel diamondNum;        // 钻石数量
	public GameObject opponent;
	private GameObject lastSelect;
	
	private Dictionary<string, string> info = new Dictionary<string, string>(); // 请求数据
	private string keyDown = string.Empty; // 客户端小键盘防止重复提交
	
	void Awake(){
		info.Add("action", "1");
		info.Add("uid",    GlobalConst.account.uid);
		info.Add("propNr", "0");
		info.Add("propType", "0");
		info.Add("diamondNr", "0");
	}
	
	void CloseDown(){
		// With the dialog open this only closes it; otherwise it returns to the SelectOption
		// scene.
		if(keyDown == "YES"){ return; }
		Music._instance.OnBack();
		if(opponent.activeSelf){
			StartCoroutine(Opponent(false));
		}else {
			Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.Shopping);
		}
	}
	
	public void OnClickEvent(){
		if(UIButton.current.name == keyDown){ return; }
		switch(UIButton.current.name){
			// Item1, for example, offers 5 of prop type 1 for 3 diamonds, sent as strings.
			case "Item1":
			   info["propNr"]      = "5";
			   info["propType"]    = "1";
			   info["diamondNr"]   = "3";
			   lastSelect          = UIButton.current.gameObject;
			   StartCoroutine(Opponent(true));
			   break;
			case "Item2":
			   info["propNr"]      = "5";
			   info["propType"]    = "2";
			   info["diamondNr"]   = "10";
				lastSelect          = UIButton.current.gameObject;
			   StartCoroutine(Opponent(true));
			   break;
			case "Item3":
			   info["propNr"]      = "10";
			   info["propType"]    = "3";
			   info["diamondNr"]   = "7";
		       lastSelect          = UIButton.current.gameObject;
			   StartCoroutine(Opponent(true));
			   break;
			case "Item4":
			   info["propNr"]      = "10";
			   info["propType"]    = "4";
			   info["diamondNr"]   = "20";
			   lastSelect          = UIButton.current.gameObject;
			   StartCoroutine(Opponent(true));
			   break;
			case "Item5":
			   info["propNr"]      = "10";
			   info["propType"]    = "5";
			   info["diamondNr"]   = "50";
				lastSelect          = UIButton.current.gameObject;
			   StartCoroutine(Opponent(true));
			   break;
			case "Item6":
			   info["propNr"]      = "10";
			   info["propType"]    = "6";
			   info["diamondNr"]   = "100";
	        	lastSelect          = UIButton.current.gameObject;
			   StartCoroutine(Opponent(true));
			   break;
			case "YES":
			   // Posts whichever item values were written last, since info keeps them between
			   // clicks.
			   StartCoroutine(HttpConnect.GetInstance.POST(gameObject,"Charge", info));
			   StartCoroutine(Opponent(false));
			   break;
			case "NO":
				StartCoroutine(Opponent(false));
				break;
		}
		Music._instance.OnClick();
		// Set for every click, items and NO included, so repeating the same button at once does
		// nothing until a reply clears it.
		keyDown = UIButton.current.name;
	}
	
	/// <summary>
	/// On hide, focus returns to the last item, or Item1 if none, and the YES and NO handlers are
	/// detached.
	/// </summary>
	IEnumerator Opponent(bool isShow){
		opponent.gameObject.SetActive(isShow);
		yield return new WaitForSeconds(0.1f);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		if(isShow){
			UICamera.selectedObject = opponent.transform.Find("YES").gameObject;
			EventDelegate.Add(opponent.transform.Find("YES").GetComponent<UIButton>().onClick, OnClickEvent);	
			EventDelegate.Add(opponent.transform.Find("NO").GetComponent<UIButton>().onClick, OnClickEvent);
		}else{
			if(lastSelect == null){
				lastSelect = transform.Find("Item1").gameObject;	
			}
			UICamera.selectedObject = lastSelect;
			EventDelegate.Remove(opponent.transform.Find("YES").GetComponent<UIButton>().onClick, OnClickEvent);
			EventDelegate.Remove(opponent.transform.Find("NO").GetComponent<UIButton>().onClick, OnClickEvent);
		}
		yield return 0;
	}
	
	/// <summary>
	/// Only a reply containing success updates the label and total from leftZS; success is cast to
	/// bool, so it must be a JSON boolean.
	/// </summary>
	void Request(string result){
		Debug.Log (result);
		if(result == string.Empty || result == null){ return; }
		JsonData json = JsonMapper.ToObject(result);
		if (json == null) {
			return;	
		}
		if(((IDictionary)json).Contains("success")){
			 if((bool)json["success"]){
				Menu._instance.ShowMessage("购买成功！");
			 }else{
			 	Menu._instance.ShowMessage("购买失败！");
			 }
			 diamondNum.text 	 = json["leftZS"].ToString();
			 GlobalConst.diamondTotal  = int.Parse(json["leftZS"].ToString());
		}
		keyDown = string.Empty;
	}
}
