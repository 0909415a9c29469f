/*
 * Plays the battle screen's prop and streak effects on NGUI widgets that Awake finds by path. The
 * egg and up-down prop effects start in two ways: from dispatcher events, which are registered
 * only while the component is enabled, or from AIProp, which rolls a chance based on the school
 * and fires one effect after a random delay. Each effect plays a sound and runs its own coroutine.
 * ResetUpDown undoes the rotations that UpDownFrame and LeftDown leave on the title buttons and
 * the head.
 */
using GameProtocol;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleProp : MonoBehaviour {
	private GameObject leftSustain;
	private GameObject rightSustain;
	
	private UILabel leftSustainNum;
	private UILabel rightSustainNum;
	
	private ButtonType titleOneButton;
	private ButtonType titleTwoButton;
	private ButtonType titleThreeButton;
	
	//鸡蛋道具动画
	private GameObject eggAnim;
	private UISprite eggBreak;
	
	//上下道具动画
	private GameObject rotAnim;
	
	public UISprite leftSkill;
	public UISprite rightSkill;
	
	/// <summary>
	/// Caches children by fixed hierarchy paths, so a moved or renamed child makes the chained call
	/// throw here. The egg and up-down visuals start hidden until a prop is used.
	/// </summary>
	void Awake ()
	{
		leftSustain = transform.Find("PlayerInfoOne/Sustain").gameObject;
		rightSustain = transform.Find("PlayerInfoTwo/Sustain").gameObject;
		
		leftSustainNum = leftSustain.transform.Find("Label").GetComponent<UILabel>();
		rightSustainNum = rightSustain.transform.Find("Label").GetComponent<UILabel>();
		
		titleOneButton = transform.Find("BG/TitleOne").GetComponent<ButtonType>();
		titleTwoButton = transform.Find("BG/TitleTwo").GetComponent<ButtonType>();
		titleThreeButton = transform.Find("BG/TitleThree").GetComponent<ButtonType>();
		
		eggAnim = transform.Find("BG/EggAnim/EggAnim").gameObject;
		eggAnim.SetActive(false);
		eggBreak = transform.Find("BG/EggAnim/EggBreak").GetComponent<UISprite>();
		eggBreak.enabled = false;
		rotAnim = transform.Find("BG/RotAnim").gameObject;
		rotAnim.SetActive(false);
	}
	
	/// <summary>
	/// Listeners are added on enable and removed on disable, so the prop handlers only receive
	/// events while this component is enabled.
	/// </summary>
	void OnEnable()
	{
		EventDispatcher.Instance().RegistEventListener("UseEggProp", UseEggProp);
		EventDispatcher.Instance().RegistEventListener("UseUPDOWNProp", UseUPDOWNProp);
	}
	
	void OnDisable()
	{
		EventDispatcher.Instance().UnregistEventListener("UseEggProp", UseEggProp);
		EventDispatcher.Instance().UnregistEventListener("UseUPDOWNProp", UseUPDOWNProp);
	}
	
	public void SustainAnim(int times, bool isBattle)
	{
		StartCoroutine(Anim(times, isBattle));
	}
	
	/// <summary>
	/// If isBattle is true the right panel is used, otherwise the left one. The count is written,
	/// both tweens play forward, and after one second they play back.
	/// </summary>
	IEnumerator Anim(int times, bool isBattle)
	{
		if (isBattle)
		{
			rightSustainNum.text = times.ToString();
			rightSustain.GetComponent<TweenPosition>().PlayForward();
			rightSustain.GetComponent<TweenScale>().PlayForward();
			yield return new WaitForSeconds(1.0f);
			rightSustain.GetComponent<TweenPosition>().PlayReverse();
			rightSustain.GetComponent<TweenScale>().PlayReverse();
			yield return 0;
		}
		else
		{
			leftSustainNum.text = times.ToString();
			leftSustain.GetComponent<TweenPosition>().PlayForward();
			leftSustain.GetComponent<TweenScale>().PlayForward();
			yield return new WaitForSeconds(1.0f);
			leftSustain.GetComponent<TweenPosition>().PlayReverse();
			leftSustain.GetComponent<TweenScale>().PlayReverse();
			yield return 0;
		}
	}
	
	public void UseEggProp(EventBase eb)
	{
		Debug.Log("UseEgg");
		GamingMusic._instance.PlayMusic(GamingMusic._instance.eggClip);
		StartCoroutine(EggFramePlay());
	}
	
	/// <summary>
	/// Shows the egg animation for its clip length, then steps eggBreak through broken0 to broken31
	/// at 0.1 s each, about 3.2 s, before hiding it.
	/// </summary>
	IEnumerator EggFramePlay()
	{
		eggAnim.SetActive(true);
		yield return new WaitForSeconds(eggAnim.animation.clip.length);
		eggAnim.SetActive(false);
		eggBreak.enabled = true;
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < 32; i++)
		{
			eggBreak.spriteName = "broken" + i;
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.1f);
		eggBreak.enabled = false;
	}
	
	public void UseUPDOWNProp(EventBase eb)
	{
		Debug.Log("UseUpDown");
		GamingMusic._instance.PlayMusic(GamingMusic._instance.windClip);
		StartCoroutine(UpDownFrame());
	}
	
	IEnumerator UpDownFrame()
	{
		rotAnim.SetActive(true);
		GameObject rot1 = rotAnim.transform.Find("Sprite1").gameObject;
		GameObject rot2 = rotAnim.transform.Find("Sprite2").gameObject;
		GameObject rot3 = rotAnim.transform.Find("Sprite3").gameObject;
		Vector3 pos1 = rot1.transform.localPosition;
		Vector3 pos2 = rot2.transform.localPosition;
		Vector3 pos3 = rot3.transform.localPosition;
		// Each sprite starts at a random size from 0 to 1. Inside the loop each sprite grows by
		// frame time, spins 5 degrees and drops 4 to 7 units per step.
		float scale = Random.Range(0, 1.0f);
		rot1.transform.localScale = new Vector3(scale, scale, scale);
		scale = Random.Range(0, 1.0f);
		rot2.transform.localScale = new Vector3(scale, scale, scale);
		scale = Random.Range(0, 1.0f);
		rot3.transform.localScale = new Vector3(scale, scale, scale);
		// i runs from 0 towards 1 by frame time, about one second, while angle lerps to 180. The
		// title buttons end nearly flipped about X and stay that way until ResetUpDown.
		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			float angle = Mathf.Lerp(0, 180, i);
			titleOneButton.gameObject.transform.rotation = Quaternion.Euler(-angle, 0, 0);
			titleTwoButton.gameObject.transform.rotation = Quaternion.Euler(-angle, 0, 0);
			titleThreeButton.gameObject.transform.rotation = Quaternion.Euler(-angle, 0, 0);
			rot1.transform.Rotate(new Vector3(0, 0, 1), 5);
			rot2.transform.Rotate(new Vector3(0, 0, 1), 5);
			rot3.transform.Rotate(new Vector3(0, 0, 1), 5);
			rot1.transform.localScale += new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime);
			rot2.transform.localScale += new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime);
			rot3.transform.localScale += new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime);
			rot1.transform.localPosition += new Vector3(0, -Random.Range(4f, 7f), 0);
			rot2.transform.localPosition += new Vector3(0, -Random.Range(4f, 7f), 0);
			rot3.transform.localPosition += new Vector3(0, -Random.Range(4f, 7f), 0);
			rot1.GetComponent<UISprite>().alpha += i * 2;
			rot2.GetComponent<UISprite>().alpha += i * 2;
			rot3.GetComponent<UISprite>().alpha += i * 2;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		// Alpha and position are restored so the next run starts from the same place; scale is set
		// afresh at the start of each run.
		rot1.GetComponent<UISprite>().alpha = 0;
		rot2.GetComponent<UISprite>().alpha = 0;
		rot3.GetComponent<UISprite>().alpha = 0;
		rot1.transform.localPosition = pos1;
		rot2.transform.localPosition = pos2;
		rot3.transform.localPosition = pos3;
		rotAnim.SetActive(false);
		yield return 0;
	}
	
	public void ResetUpDown()
	{
		titleOneButton.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		titleTwoButton.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		titleThreeButton.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		leftSkill.parent.transform.Find("Head").rotation = Quaternion.Euler(0, 0, 0);
	}
	
	public IEnumerator AIProp(int answerTime)
	{
		// prop is 0 to 99, so temp is a percent chance: Tsinghua gives 15 of 100 rolls. A school
		// not listed leaves temp at 0, so nothing ever fires.
		int prop = Random.Range(0, 100);
		int temp = 0;
		switch(GlobalConst.school)
		{
			case SchoolType.Fudan:
				temp = 10;break;
			case SchoolType.Taiwan:
				temp = 10;break;
			case SchoolType.Hongkong:
				temp = 10;break;
			case SchoolType.Tsinghua:
				temp = 15;break;
			case SchoolType.Beijing:
				temp = 15;break;
			case SchoolType.Yale:
				temp = 15;break;
			case SchoolType.MIT:
				temp = 20;break;
			case SchoolType.ParisFirst:
				temp = 20;break;
			case SchoolType.Cambridge:
				temp = 20;break;
			case SchoolType.Oxford:
				temp = 25;break;
			case SchoolType.Harvard:
				temp = 25;break;
		}
		if (prop < temp && BattleInfo.selectTitle == 0)
		{
			// The int upper bound is exclusive, so answerTime 20 waits 3 to 13 s. which is 0 or 1,
			// and 0 picks the egg.
			int time = Random.Range(3, answerTime - 6);
			int which = Random.Range(0, 2);
			yield return new WaitForSeconds (time);
			// Checked again after the wait, so no prop fires once a title has been selected.
			if (BattleInfo.selectTitle == 0) {
				EventBase eb = new EventBase ();
				if (which < 1) {
					UseEggProp (eb);
				} else {
					UseUPDOWNProp (eb);
				}
			}
		}
		yield return 0;
	}
	
	/// <summary>
	/// Spins leftSkill 20 degrees at each of 50 steps of 0.02 s while PingPong flickers its alpha,
	/// then leaves the head at 180 degrees.
	/// </summary>
	public IEnumerator LeftDown()
	{
		leftSkill.gameObject.SetActive(true);
		for (int i = 0; i < 50; i++)
		{
			leftSkill.alpha = Mathf.PingPong(Time.time * 2, 1);
			leftSkill.transform.Rotate(new Vector3(0, 0, -20));
			yield return new WaitForSeconds(0.02f);
		}
		leftSkill.parent.transform.Find("Head").GetComponent<UISprite>().transform.localEulerAngles = new Vector3(0, 0, 180);
		leftSkill.gameObject.SetActive(false);
		yield break;
	}
	
	/// <summary>
	/// The shrunken egg rises 30 units and travels 50 × 21.2 = 1060 units right while spinning. It
	/// then regains its size and height and plays broken0 to broken32 in place.
	/// </summary>
	public IEnumerator RightDown()
	{
		rightSkill.gameObject.SetActive(true);
		rightSkill.spriteName = "鸡蛋道具1";
		rightSkill.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		rightSkill.transform.localPosition += new Vector3(0, 30f, 0);
		for (int i = 0; i < 50; i++)
		{
			rightSkill.transform.localPosition += new Vector3(21.2f, 0, 0);
			rightSkill.transform.Rotate(new Vector3(0, 0, -20));
			yield return new WaitForSeconds(0.02f);
		}
		rightSkill.transform.localScale = new Vector3(1f, 1f, 1f);
		rightSkill.transform.localRotation = Quaternion.Euler(0, 0, 0);
		rightSkill.transform.localPosition -= new Vector3(0, 30f, 0);
		for (int i = 0; i < 33; i++)
		{
			rightSkill.spriteName = "broken" + i;
			yield return new WaitForSeconds(0.02f);
		}
		rightSkill.gameObject.SetActive(false);
		// The position is set outright rather than undone, so every run starts from (-80, 0, 0).
		rightSkill.transform.localPosition = new Vector3(-80, 0, 0);
		yield break;
	}
}
