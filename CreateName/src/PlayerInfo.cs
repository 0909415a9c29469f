/*
 * Drives the player profile panel: each enable posts GetUserInfo with action 0, and Request fills
 * the labels from the JSON reply and stores four bonus rates in GlobalConst as fractions.
 * OnClickEvent opens the SelectHead child, marks one head cell at a time and, on Back, posts
 * action 1 with the marked cell's sprite name. Request treats a reply with a success key as the
 * answer to that head change. keyDown holds the last handled button name, so a repeat click on the
 * same button is dropped until DelaySelected or Request clears it. ScrollValue moves the head
 * list's slider in three steps as controller focus moves through twenty heads.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class PlayerInfo : MonoBehaviour {

	private UIButton headButton;
	private UIButton boundButton;
	private UIButton closeBuutton;
    private UILabel levelLabel;
    private UILabel expLabel;
    private UILabel totalExpLabel;
	private UILabel warLabel;
	private UILabel victoryLabel;
    private UILabel lordLabel;
	private UILabel goldLabel;
    private UILabel rightProbLabel;
    private UILabel rightRateLabel;
	private UILabel goldUpLabel;
	private UILabel scoreUpLabel;
	private UILabel winExpUpLabel;
	private UILabel loseExpUpLabel;
    private UILabel goldUpLevel;
    private UILabel scoreUpLevel;
    private UILabel winExpUpLevel;
    private UILabel loseExpUpLevel;
	private UILabel namelabel;
	private UISprite headSprite;
    private TweenAlpha infoBG;
    public UISlider uiSlider;
    private GameObject lastSelected;
    public TweenAlpha bound;
    public TweenAlpha verify;
    private UILabel name;
    private UILabel uid;

    /// <summary>
    /// Name of the last button OnClickEvent handled; a click with the same name is dropped. It is
    /// cleared on enable, after DelaySelected's wait, and at the end of Request.
    /// </summary>
    private string keyDown = string.Empty;

	/// <summary>
	/// Caches every widget by path under InfoBG; if a child is renamed or missing, Find returns
	/// null and the GetComponent call throws here.
	/// </summary>
	void Awake()
	{
		levelLabel = transform.Find("InfoBG/LevelLabel").GetComponent<UILabel>();
        expLabel = transform.Find("InfoBG/ExpLabel").GetComponent<UILabel>();
        totalExpLabel = transform.Find("InfoBG/ExpLabel2").GetComponent<UILabel>();
		warLabel = transform.Find("InfoBG/WarLabel").GetComponent<UILabel>();
		victoryLabel = transform.Find("InfoBG/VictoryLabel").GetComponent<UILabel>();
        lordLabel = transform.Find("InfoBG/LordLabel").GetComponent<UILabel>();
		goldLabel = transform.Find("InfoBG/GoldLabel").GetComponent<UILabel>();
        rightProbLabel = transform.Find("InfoBG/RightProblemLabel").GetComponent<UILabel>();
        rightRateLabel = transform.Find("InfoBG/RightRateLabel").GetComponent<UILabel>();
		goldUpLabel = transform.Find("InfoBG/GoldUpLabel").GetComponent<UILabel>();
		scoreUpLabel = transform.Find("InfoBG/ScoreUpLabel").GetComponent<UILabel>();
		winExpUpLabel = transform.Find("InfoBG/WinExpUpLabel").GetComponent<UILabel>();
		loseExpUpLabel = transform.Find("InfoBG/LoseExpUpLabel").GetComponent<UILabel>();
		namelabel = transform.Find("InfoBG/NameLabel").GetComponent<UILabel>();
        goldUpLevel = transform.Find("InfoBG/GoldUpLevel").GetComponent<UILabel>();
        scoreUpLevel = transform.Find("InfoBG/ScoreUpLevel").GetComponent<UILabel>();
        winExpUpLevel = transform.Find("InfoBG/WinExpUpLevel").GetComponent<UILabel>();
        loseExpUpLevel = transform.Find("InfoBG/LoseExpUpLevel").GetComponent<UILabel>();
		headButton = transform.Find("InfoBG/HeadButton").GetComponent<UIButton>();
		boundButton = transform.Find("InfoBG/BoundButton").GetComponent<UIButton>();
		closeBuutton = transform.Find("InfoBG/CloseButton").GetComponent<UIButton>();
		headSprite = transform.Find("InfoBG/HeadSprite").GetComponent<UISprite>();
        // Taken from this object itself, not from a child of InfoBG.
        infoBG = GetComponent<TweenAlpha>();
        name = transform.Find("InfoBG/name").GetComponent<UILabel>();
        uid = transform.Find("InfoBG/uid").GetComponent<UILabel>();
	}
	void OnEnable()
	{
        // Focus is set after a delay, not at once; action 0 asks for the profile, whose keys
        // Request reads in its else branch.
        StartCoroutine(DelaySelected());
        // The cached head is shown right away, before any reply arrives.
        headSprite.spriteName = GlobalConst.playerHead;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("action", "0");
        para.Add("uid", GlobalConst.account.uid);
        StartCoroutine(HttpConnect.GetInstance.POST(this.gameObject, "GetUserInfo", para));
        uid.text = "UID:" + GlobalConst.account.uid;
        name.text = GlobalConst.playerName;
        keyDown = string.Empty;
        Menu._instance.InfoBarShow(false);
	}
    /// <summary>
    /// Waits 0.3 s, then switches NGUI to controller navigation and focuses the close button, so
    /// gamepad or key input starts on Close; clearing keyDown lets the next click through.
    /// </summary>
    IEnumerator DelaySelected()
    {
        Music.isFirstSelect = true;
        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = closeBuutton.gameObject;
        keyDown = string.Empty;
        yield return 0;
    }

	/// <summary>
	/// Back works in layers: an open head picker is closed first, an active bound or verify panel
	/// only gets focus restored, and only with neither open does the panel return to SelectOption.
	/// </summary>
	public void CloseDown()
	{
		Music._instance.OnBack();
        if (transform.Find("SelectHead").gameObject.activeSelf)
        {
            transform.Find("SelectHead").gameObject.SetActive(false);
            StartCoroutine(DelaySelected());
        }
        else if(bound.gameObject.activeSelf || verify.gameObject.activeSelf)
        {
            StartCoroutine(DelaySelected());
        }
        else
        {
            Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.PlayerInfo);
        }
		
	}

	//更新用户信息
    void SetPlayerInfo(PlayerInfoPropMsg prop)
	{
		namelabel.text = prop.name;
		levelLabel.text = prop.level.ToString()+"lv";
        expLabel.text = GlobalData.Merge(prop.exp, prop.needExp);
        warLabel.text = GlobalData.Merge(prop.rightQuestions, prop.totalQuestions);
        victoryLabel.text = prop.victories.ToString() +"%";
        lordLabel.text = prop.lord.ToString();
        goldLabel.text = GlobalData.DisposeGold(prop.gold);
        goldUpLabel.text = prop.goldUp.ToString()+"%";
        scoreUpLabel.text = prop.scoreUp.ToString()+"%";
        winExpUpLabel.text = prop.expUp.ToString()+"%";
		headSprite.spriteName = prop.headname;
	}
	//按键
	public void OnClickEvent()
	{
        // A second click on the last handled button is ignored, e.g. pressing Back again before
        // the 0.3 s wait or the reply clears keyDown sends no second head-change post.
        if(UIButton.current.name == keyDown)
        {
            return;
        }
		switch (UIButton.current.name) {
		case "CloseButton":
            Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.PlayerInfo);
			break;
		case "HeadButton":
            // Focus goes to the first head so controller navigation starts at the top of the list,
            // where ScrollValue sets the slider to 0.
            transform.Find("SelectHead").gameObject.SetActive(true);
            UICamera.selectedObject = transform.Find("SelectHead/Scroll View/Head1").gameObject;
			break;
		case "BoundButton":
            Menu._instance.ShowScene(Menu.UIType.Bound, Menu.UIType.SelectOption);
            bound.gameObject.GetComponent<Bound>().boundAndGet = true;
			break;
        // Closes the picker; a head change (action 1, headid = sprite name of the marked cell) is
        // posted only if a cell was marked, otherwise focus is just restored.
        case "Back":
            transform.Find("SelectHead").gameObject.SetActive(false);
            if (lastSelected != null)
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("action", "1");
                para.Add("uid", GlobalConst.account.uid);
                para.Add("headid", lastSelected.GetComponent<UISprite>().spriteName);
                StartCoroutine(HttpConnect.GetInstance.POST(this.gameObject, "GetUserInfo", para));
            }
            StartCoroutine(DelaySelected());
            break;
		// Any other button is treated as a head cell: its Select sprite turns on and the
		// previously marked cell's turns off, so through this path at most one head shows the
		// mark; clicking the same head again keeps it marked.
		default:
            UIButton.current.transform.Find("Select").GetComponent<UISprite>().enabled = true;
            if (lastSelected != null && lastSelected != UIButton.current.gameObject)
            {
                lastSelected.transform.Find("Select").GetComponent<UISprite>().enabled = false;
            }
            lastSelected = UIButton.current.gameObject;
			break;
		}
        Music._instance.OnClick();
        keyDown = UIButton.current.name;
	}

    //设置头像
    public void SetHead(string name)
    {
        headSprite.spriteName = name;
        GlobalConst.playerHead = name;
        GlobalConst.account.headid = int.Parse(name);
    }

    /// <summary>
    /// Parses the reply text as JSON and handles two shapes: an object with a success key is the
    /// head-change result, any other object is the profile. Empty text or a non-object reply
    /// returns early, before StopLoading and before keyDown is cleared.
    /// </summary>
    private void Request(string result)
    {
        Debug.Log(result);
        if (result == string.Empty || result == null)
        {
            return;
        }
        JsonData jd = JsonMapper.ToObject(result);
        if (jd as IDictionary == null)
        {
            return;//如果数据类型为null，或者不是Dictionary存储的，无法取出值
        }
        if (((IDictionary)jd).Contains("success"))
        {
            // Only the exact text true counts as success; any other value shows the failure
            // message.
            if (jd["success"].ToString() == "true")
            {
                Menu._instance.ShowMessage("头像更改成功！");
                // Head cells are named with a four-character prefix before the number, e.g. Head12
                // gives 12, which SetHead stores as the head id.
                SetHead(lastSelected.name.Remove(0, 4));
            }
            else
            {
                Menu._instance.ShowMessage("头像更改失败！");
            }
            
        }
        else
        {
            // Each key is indexed directly, so a reply missing any of them throws before
            // StopLoading and keyDown are reset.
            levelLabel.text = jd["level"].ToString();
            // Exp and total are split across two labels, so exp 30 and totalExp 100 show as 30/
            // and /100 side by side.
            expLabel.text = jd["exp"].ToString() + "/";
            totalExpLabel.text = "/" + jd["totalExp"].ToString();
            warLabel.text = jd["victoryTimes"].ToString() + "/" + jd["playTimes"].ToString();
            victoryLabel.text = jd["victoryRate"].ToString() + "%";
            lordLabel.text = jd["defeatLordTimes"].ToString();
            goldLabel.text = jd["LJGold"].ToString();
            rightProbLabel.text = jd["rightProblems"].ToString();
            rightRateLabel.text = jd["rightRate"].ToString() + "%";
            goldUpLabel.text = jd["goldRate"].ToString() + "%";
            // Rates arrive as percentages and are stored as fractions, e.g. goldRate 15 shows 15%
            // and sets GlobalConst.goldRate to 0.15.
            GlobalConst.goldRate = float.Parse(jd["goldRate"].ToString())/100;
            scoreUpLabel.text = jd["scoreRate"].ToString() + "%";
            GlobalConst.scoreRate = float.Parse(jd["scoreRate"].ToString()) / 100;
            winExpUpLabel.text = jd["expSuccessRate"].ToString() + "%";
            GlobalConst.winExpUp = float.Parse(jd["expSuccessRate"].ToString()) / 100;
            loseExpUpLabel.text = jd["expFailRate"].ToString() + "%";
            GlobalConst.loseExpUp = float.Parse(jd["expFailRate"].ToString()) / 100;

            // The bonus level values are only shown, not stored in GlobalConst.
            goldUpLevel.text = jd["mkMoneylv"].ToString();
            scoreUpLevel.text = jd["agilitylv"].ToString();
            winExpUpLevel.text = jd["observationlv"].ToString();
            loseExpUpLevel.text = jd["willpowerLv"].ToString();

        }
        Menu._instance.StopLoading();
        keyDown = string.Empty;
    }
    /// <summary>
    /// Keeps the focused head in view by moving the slider to 0, 0.5 or 1 by which group of four
    /// has focus: Head1-8 set 0, Head9-12 animate from 0.5 to 0 when above 0.25, Head13-16 animate
    /// to 0.5 from below 0.25 or above 0.85, Head17-20 animate to 1. Other names change nothing.
    /// </summary>
    public void ScrollValue()
    {
        switch (UICamera.selectedObject.name)
        {
            case "Head1":
            case "Head2":
            case "Head3":
            case "Head4":
                {
                    uiSlider.value = 0f;
                }
                break;
            case "Head5":
            case "Head6":
            case "Head7":
            case "Head8":
                {
                    uiSlider.value = 0f;
                }
                break;
            case "Head9":
            case "Head10":
            case "Head11":
            case "Head12":
                {
                    // E.g. with the slider at 0.5, focus on Head10 starts a lerp to 0; at 0.2
                    // nothing happens.
                    if (uiSlider.value > 0.25f)
                    {
                        StartCoroutine(ValueLerp(0.5f, 0f));
                    }
                }
                break;
            case "Head13":
            case "Head14":
            case "Head15":
            case "Head16":
                {
                    if (uiSlider.value <= 0.25f)
                    {
                        StartCoroutine(ValueLerp(0f, 0.5f));
                    }
                    else if (uiSlider.value > 0.85f)
                    {
                        StartCoroutine(ValueLerp(1f, 0.5f));
                    }
                }
                break;
            case "Head17":
            case "Head18":
            case "Head19":
            case "Head20":
                {
                    if (uiSlider.value <= 0.85f)
                    {
                        StartCoroutine(ValueLerp(0.5f, 1f));
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Lasts about half a second, since time grows by twice the frame time: at 60 fps about 0.033
    /// per frame for some 30 frames, then the last line sets the slider exactly to to.
    /// </summary>
    IEnumerator ValueLerp(float from, float to)
    {
        float time =0;
        while (time <= 1)
        {
            uiSlider.value = Mathf.Lerp(from, to, time);
            yield return 0;
            time += Time.deltaTime * 2;
        }
        uiSlider.value = to;
        
    }
}
