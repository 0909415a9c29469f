/*
 * Plays the rotation tween on select only while the button is enabled and BattleInfo.timeIn is
 * true, and rewinds it otherwise.
 */
using UnityEngine;

public class BtnRotation : MonoBehaviour {
	private TweenRotation tweenRotation;
	private UIButton finger;
	void Awake(){
		tweenRotation=GetComponent<TweenRotation>();
		tweenRotation.enabled=false;
		finger=GetComponent<UIButton>();
	}
	void OnEnable(){
		tweenRotation.ResetToBeginning();
	}
	void OnDisable(){
		tweenRotation.ResetToBeginning();
	}
	public void OnSelected()
	{
		if(finger.enabled==true&&BattleInfo.timeIn==true)
		{
			tweenRotation.PlayForward();
		}
	}
	public void DisSelected()
	{
		tweenRotation.ResetToBeginning();
	}
}
