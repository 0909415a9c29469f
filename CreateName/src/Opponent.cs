/*
 * Handles a YES/NO prompt for an incoming PK. Half a second after enable, YES gets controller
 * focus. YES sends the accept message and runs a 3-2-1 countdown into the prop and battle screens.
 * NO sends the refusal and tells its ancestors to close the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Opponent : MonoBehaviour {
	private UISprite bg;
	private string keyDown=string.Empty;

	void OnEnable(){
		StartCoroutine (DelaySelected ());
		keyDown=string.Empty;
	}
	IEnumerator DelaySelected(){
		Music.isFirstSelect=true;
		yield return new WaitForSeconds(.5f);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = transform.Find("YES").gameObject;
		yield return 0;
	}
	public void OnClickEvent(){
		// keyDown holds the name of the last pressed button, so pressing the same button again is
		// ignored until OnEnable clears it.
		if(UIButton.current.name==keyDown)return;
		Music._instance.OnClick();
		switch(UIButton.current.name){
		case "YES":  
			PhotonConnect.GetInstance.MessageSend((int)DataProtocalType.RESTROOM_INFO_ALL,(byte)GlobalConst.school,(int)SocketCommandType.YOU_ACCEPT_PK,null);
			Debug.Log("发送接收pk消息");
			StartCoroutine(DelayAccept());
			keyDown=UIButton.current.name;
			break;
		case "NO":
			keyDown=UIButton.current.name;
			SendMessageUpwards("Opponent",false);
			SendMessageUpwards("WinAndOver",true);
			PhotonConnect.GetInstance.MessageSend((int)DataProtocalType.RESTROOM_INFO_ALL,(byte)GlobalConst.school,(int)SocketCommandType.YOU_REFUSE_PK,null);
			break;
		}
	}
	IEnumerator DelayAccept(){
		Menu._instance.ShowMessage("3");
		yield return new WaitForSeconds(0.3f);
		Menu._instance.ShowMessage("2");
		yield return new WaitForSeconds(0.5f);
		Menu._instance.ShowMessage("1");
		yield return new WaitForSeconds(1f);

		// SendMessageUpwards calls a method named Opponent on this object and its ancestors, here
		// with false.
		SendMessageUpwards ("Opponent", false);
		Menu._instance.ShowScene (Menu.UIType.Prop,Menu.UIType.PlayerBattle);
		GlobalConst.isPKAgain=true;
		yield return 0;
	}
}
