/*
 * Runs the main menu: each enable copies account fields into the GlobalConst player values, posts
 * GetUserInfo with action 0 and, after 0.3 s, puts controller focus back on the last used button.
 * Request parses the reply into the shared rates, level, exp, gold and diamond totals, and stops
 * loading only when the AcquireGold and AcquireSkill flags are also set. Update counts the gold
 * label up toward GlobalConst.goldTotal and jumps diamonds to their total. OnClickEvent routes
 * buttons to other scenes, matchmaking or gold collection, and keyDown blocks a repeat of the last
 * menu-leaving click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class SelectOption : MonoBehaviour {

	private UILabel userInfoGold;
    private UILabel userInfoDiamond;
    /// <summary>
    /// Gold value on show; Update eases it toward GlobalConst.goldTotal, and while it is zero no
    /// easing runs.
    /// </summary>
    private float goldNum;
    private float diamondNum;

	/// <summary>
	/// False once a click leaves the menu or the menu is disabled; falling coins in GoldAction
	/// destroy themselves when it is false.
	/// </summary>
	private bool isShow;

	/// <summary>
	/// Name of the last click that left the menu; cleared on enable. Playground clears it and
	/// Acquiremoney leaves it unchanged, so both can be clicked again.
	/// </summary>
	private string keyDown = string.Empty;
    /// <summary>
    /// True until Start runs; since OnEnable runs before Start, the first enable skips its loading
    /// calls and Start starts loading itself.
    /// </summary>
    private bool isFirst = true;

	public AudioSource coinAudio;

	public GameObject goldParticle;

    /// <summary>
    /// Static, so the remembered focus survives the menu being disabled and re-enabled; it defaults
    /// to Challenge the first time.
    /// </summary>
    static private GameObject lastSelect;//上一次选中的按键

    /// <summary>
    /// Set false on each enable and true once Request has parsed a reply; Request checks it
    /// together with the AcquireGold and AcquireSkill flags.
    /// </summary>
    public static bool isRequireOK = false;

    private void OnEnable()
    {
        isRequireOK = false;
		keyDown = string.Empty;
		isShow = true;
        StartCoroutine(DelaySelected());
        GlobalConst.playerHead = GlobalConst.account.headid.ToString();
        GlobalConst.playerName = GlobalConst.account.name;
        GlobalConst.playerTitle = GlobalConst.account.honor_name;

        if (lastSelect == null)
        {
            lastSelect = transform.Find("Challenge").gameObject;
        }
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("action","0");
        para.Add("uid",GlobalConst.account.uid);
        StartCoroutine(HttpConnect.GetInstance.POST(this.gameObject, "GetUserInfo", para));

        if (!isFirst)
        {
            Menu._instance.StartLoading();
            Menu._instance.InfoBarShow(false);
        }
        
	}
    /// <summary>
    /// StopCoroutine by name only stops coroutines started by name, as GoldParticleAnim is;
    /// navigation on Acquiremoney, turned off for the effect, is restored here.
    /// </summary>
    private void OnDisable()
    {
        isShow = false;
        StopCoroutine("GoldParticleAnim");
        goldParticle.SetActive(false);
        transform.Find("Acquiremoney").GetComponent<UIKeyNavigation>().enabled = true;
    }

	// Use this for initialization
	void Start () {

		userInfoGold = transform.Find("Message/GoldLabel").GetComponent<UILabel>();
		userInfoDiamond = transform.Find("Message/DiamondLabel").GetComponent<UILabel>();
        isFirst = false;
        Menu._instance.StartLoading();
	}
	
	// Update is called once per frame
	void Update () {
        // Eases toward total + 10 so the lerp passes the total in finite time, and the clamp then
        // sets it exactly; e.g. from 100 toward 200 at 60 fps the first step adds about 110 ×
        // 0.033 ≈ 3.7.
        if (goldNum != 0 && goldNum < GlobalConst.goldTotal)
        {
            goldNum = Mathf.Lerp (goldNum, GlobalConst.goldTotal+ 10, 2f * Time.deltaTime);
            if (GlobalConst.goldTotal < goldNum)
            {
                goldNum = GlobalConst.goldTotal;
            }
            userInfoGold.text = Math.Round(goldNum,0).ToString();
        }
        // Diamonds jump straight to the total with no animation, and only when the total is
        // higher.
        if (diamondNum < GlobalConst.diamondTotal)
        {
            diamondNum = GlobalConst.diamondTotal;
            userInfoDiamond.text = diamondNum.ToString();
        }
        
	}

    /// <summary>
    /// Waits 0.3 s, then focuses lastSelect under controller navigation.
    /// </summary>
    IEnumerator DelaySelected()
    {
        Music.isFirstSelect = true;
        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = lastSelect ;
        yield return 0;
    }

	public void OnClickEvent()
	{
        if (keyDown == UIButton.current.name)
        {
            return;
        }
		switch (UIButton.current.name) {
		case "Message":
			Menu._instance.ShowScene(Menu.UIType.PlayerInfo, Menu.UIType.SelectOption);
			Menu._instance.StartLoading();
			isShow = false;
            keyDown = UIButton.current.name;
			Music._instance.OnClick ();
			break;
		case "Challenge":
            // Matchmaking starts through PhotonConnect message 1; the menu stays and only shows
            // loading.
            PhotonConnect.GetInstance.MessageSend(1);
			//开启匹配
			Menu._instance.StartLoading();
            keyDown = UIButton.current.name;
			isShow = false;
			Music._instance.OnClick ();
			break;
		case "Store":
			Menu._instance.ShowScene(Menu.UIType.Shopping, Menu.UIType.SelectOption);
			isShow = false;

            keyDown = UIButton.current.name;
			Music._instance.OnClick ();
			break;
		case "Playground":
			isShow = false;
            keyDown = string.Empty;
            Menu._instance.ShowMessage("精彩内容，稍后播出.....");
			Music._instance.OnClick ();
			break;
		case "Ranking":
			Menu._instance.ShowScene(Menu.UIType.Billboard, Menu.UIType.SelectOption);
			isShow = false;
			Menu._instance.StartLoading();
            keyDown = UIButton.current.name;
			Music._instance.OnClick ();
			break;
		case "Acquiremoney":
			//金币粒子动画
            AcquireGold acquire = UIButton.current.gameObject.GetComponent<AcquireGold>();
            // Collection runs only when the goldNum label's first character is not 0; an empty
            // label makes Remove(1) throw.
            if (UIButton.current.transform.Find("goldNum").GetComponent<UILabel>().text.Remove(1) != "0")
            {
                // Navigation off the button is disabled for the 2.6 s effect and restored by
                // GoldParticleAnim or OnDisable.
                UIButton.current.transform.GetComponent<UIKeyNavigation>().enabled = false;
                acquire.Acquire();
                StartCoroutine("GoldParticleAnim");
            }
			break;
        case "Skill":
            Menu._instance.ShowScene(Menu.UIType.SkillUI, Menu.UIType.SelectOption);
            isShow = false;
            Menu._instance.StartLoading();
            keyDown = UIButton.current.name;
            Music._instance.OnClick();
            break;
		default:
			break;
		}
        // Each handled click, including default ones, becomes the button focused on the next
        // enable.
        lastSelect = UIButton.current.gameObject;
	}

	/// <summary>
	/// Quits NetIO and destroys the PhotonConnect object before loading the Login scene.
	/// </summary>
	public void CloseDown()
	{
		Music._instance.OnBack ();
        NetIO.Instance.Quit();
        PhotonConnect.GetInstance.isConnected = false;
        Destroy(PhotonConnect.GetInstance.gameObject);
		Application.LoadLevel ("Login");
	}
	IEnumerator GoldParticleAnim()
	{
		//gold粒子动画
		goldParticle.SetActive(true);
		coinAudio.Play();
        yield return new WaitForSeconds(2.6f);
        goldParticle.SetActive(false);
        transform.Find("Acquiremoney").GetComponent<UIKeyNavigation>().enabled = true;
	}

	/// <summary>
	/// Spawns 100 copies of Acquiremoney/Gold, one per 0.01 s wait, at a random x from -820 to 369
	/// and y 180, each with a random sprite gold_1 to gold_11, then re-enables navigation 0.6 s
	/// after the last.
	/// </summary>
	IEnumerator Gold()
	{

        GameObject gold = transform.Find("Acquiremoney/Gold").gameObject;
        coinAudio.Play();
		for(int i = 0; i< 100; i++)
		{
			GameObject newGold = Instantiate (gold, Vector3.zero, new Quaternion(0,0,0,0)) as GameObject;
			newGold.transform.parent = gold.transform.parent;
			newGold.transform.localScale = Vector3.one;
			newGold.transform.localPosition = new Vector3(UnityEngine.Random.Range(-820,370),180,0);
			newGold.transform.GetComponent<UISprite>().spriteName = "gold_"+UnityEngine.Random.Range(1,12);
			int ySpeed = UnityEngine.Random.Range(12,15);
			int rotSpeed = UnityEngine.Random.Range(5,10);
			StartCoroutine (GoldAction(newGold,ySpeed,rotSpeed));
			yield return new WaitForSeconds(0.01f);
		}
		yield return new WaitForSeconds (0.6f);
        transform.Find("Acquiremoney").GetComponent<UIKeyNavigation>().enabled = true;
	}
	/// <summary>
	/// Each step moves the coin down ySpeed units and rotates it rotSpeed degrees, waiting one
	/// frame's duration; the coin is destroyed when isShow is false or once it falls below y -700,
	/// and the loop ends after 2000 steps.
	/// </summary>
	IEnumerator GoldAction(GameObject gold,int ySpeed, int rotSpeed)
	{
		Vector3 pos = gold.transform.localPosition;
		for(int i = 0; i<2000; i++)
		{
			gold.transform.localPosition = new Vector3(pos.x,gold.transform.localPosition.y - ySpeed,pos.z);
			gold.transform.Rotate(new Vector3(rotSpeed,0,0));
            if (!isShow)
            {
                Destroy(gold);
                break;
            }
			yield return new WaitForSeconds(Time.deltaTime);
			if(gold.transform.localPosition.y< -700)
			{
				Destroy(gold);
				break;
			}
		}
		yield return 0;
	}

    /// <summary>
    /// Every key is indexed without checks, so a reply missing one throws before isRequireOK is set
    /// and loading stays shown.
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
        //传递账户信息给UI
        GlobalConst.goldRate = float.Parse(jd["goldRate"].ToString()) / 100;
        GlobalConst.scoreRate = float.Parse(jd["scoreRate"].ToString()) / 100;
        GlobalConst.winExpUp = float.Parse(jd["expSuccessRate"].ToString()) / 100;
        GlobalConst.loseExpUp = float.Parse(jd["expFailRate"].ToString()) / 100;
        GlobalConst.nowLevel = int.Parse(jd["level"].ToString());
        GlobalConst.exp = int.Parse(jd["exp"].ToString());
        GlobalConst.expTotal = int.Parse(jd["totalExp"].ToString());
        GlobalConst.goldTotal = int.Parse(jd["leftGold"].ToString());
        userInfoGold.text = GlobalConst.goldTotal.ToString();
        // With goldNum equal to the total, Update skips easing until goldTotal rises above it.
        goldNum = GlobalConst.goldTotal;
        GlobalConst.diamondTotal = int.Parse(jd["leftDiamond"].ToString());
        userInfoDiamond.text = GlobalConst.diamondTotal.ToString();

        isRequireOK = true;//获取值成功

        if(AcquireGold.isRequireOK && AcquireSkill.isRequireOK)
        {
            Menu._instance.StopLoading();
        }
        
    }
}
