/*
 * Drives the level-selection screen: eleven SelectButtons pick a school, ScrollValue fills the
 * info panel and scrolls the list as focus moves, and OnClickEvent records the choice in
 * GlobalConst and asks the server to enter matching. Server replies arrive through EventDispatcher
 * events registered in OnEnable. GetLevleGoldProp checks the entry gold and then opens the
 * shopping prompt, the prop scene or a boss start; StartAction slides in the boss challenge panel;
 * and GotoScene opens the battle. The isStart flag and the keyDown name block repeat clicks while
 * a request is pending, and the static lastSelect remembers which button gets focus back after
 * dialogs close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.fight;
using UnityEngine;

public class Level : MonoBehaviour {
    /// <summary>
    /// Name of the level button whose request is in progress. OnClickEvent compares against it so a
    /// repeat press is ignored, and Confirm, Cancel, GoShopping, Close and failure paths clear it.
    /// </summary>
    private string keyDown = string.Empty;

    /// <summary>
    /// Each property below finds its child widget on first read and caches it. The paths must match
    /// the prefab hierarchy, or Find returns null and GetComponent throws.
    /// </summary>
    private UILabel schoolLabel;
    UILabel SchoolLabel
    {
        get
        {
            if (schoolLabel == null)
            {
                schoolLabel = transform.Find("School_Info/school_Label").GetComponent<UILabel>();
            }
            return schoolLabel;
        }
        set
        {
            schoolLabel = value;
        }
    }
    UISprite schoolSprite;
    UISprite SchoolSprite
    {
        get
        {
            if (schoolSprite == null)
            {
                schoolSprite = transform.Find("School_Info").GetComponent<UISprite>();
            }
            return schoolSprite;
        }
        set
        {
            schoolSprite = value;
        }
    }
    private UILabel timeLabel;
    UILabel TimeLabel
    {
        get
        {
            if (timeLabel == null)
            {
                timeLabel = transform.Find("School_Info/time_Label").GetComponent<UILabel>();
            }
            return timeLabel;
        }
        set
        {
            timeLabel = value;
        }
    }
    private UILabel boutLabel;
    UILabel BoutLabel
    {
        get
        {
            if (boutLabel == null)
            {
                boutLabel = transform.Find("School_Info/bout_Label").GetComponent<UILabel>();
            }
            return boutLabel;
        }
        set
        {
            boutLabel = value;
        }
    }
    private UILabel goldLabel;
    UILabel GoldLabel
    {
        get
        {
            if (goldLabel == null)
            {
                goldLabel = transform.Find("School_Info/money_Label").GetComponent<UILabel>();
            }
            return goldLabel;
        }
        set
        {
            goldLabel = value;
        }
    }
    private UILabel bossLabel;
    UILabel BossLabel
    {
        get
        {
            if (bossLabel == null)
            {
                bossLabel = transform.Find("School_Info/boss_Label").GetComponent<UILabel>();
            }
            return bossLabel;
        }
        set
        {
            bossLabel = value;
        }
    }
    UISprite bossSprite;
    UISprite BossSprite
    {
        get
        {
            if (bossSprite == null)
            {
                bossSprite = transform.Find("School_Info/boss_Sprite").GetComponent<UISprite>();
            }
            return bossSprite;
        }
        set
        {
            bossSprite = value;
        }
    }
    GameObject game_isCannot;
    UISlider uiSlider;
    /// <summary>
    /// bossClip1 to bossClip11 map one-to-one onto SelectButton1 to SelectButton11 in OnClickEvent,
    /// and the chosen clip plays at the end of BossAction.
    /// </summary>
    public AudioSource bossAudio;
    public AudioClip bossClip1;
    public AudioClip bossClip2;
    public AudioClip bossClip3;
    public AudioClip bossClip4;
    public AudioClip bossClip5;
    public AudioClip bossClip6;
    public AudioClip bossClip7;
    public AudioClip bossClip8;
    public AudioClip bossClip9;
    public AudioClip bossClip10;
    public AudioClip bossClip11;
    public AudioSource bgAudio;
    public AudioClip bgClip;
    /// <summary>
    /// One prompt serves both the no-props case and the not-enough-gold case; goShopping records
    /// which one is showing, and the GoShopping button passes it on to GlobalConst.shoppingType.
    /// </summary>
    public GameObject noSkillCard;
    //去哪商店  1-道具 2&金币
    int goShopping;
    public GameObject infoBar;
    [HideInInspector]
    public bool isSelect = false;
    /// <summary>
    /// Boss lines, one per school, read in BossAction as words[(int)school - 1], so the school
    /// values used must run from 1 to 11.
    /// </summary>
    private string[] words = new string[] { "让我看看你的水平", "先来一次实力测验", "你的知识够丰富吗？", "让我看看你是不是高手", "我们来复习复习", "我们来预习预习", "让我试试你能不能进入我的课堂", "优秀学生？我来看看有多优秀", "胜则谦虚，败则优雅，方为高手", "没有完美之物，只有奋进之人", "天外有天，人外有人，来吧，最终测验了" };
    /// <summary>
    /// Static, so the last clicked level button is remembered across enables of this screen and
    /// gets focus back after the boss panel or a prompt closes.
    /// </summary>
    static GameObject lastSelect;
    /// <summary>
    /// False between a level click and the server reply; OnClickEvent returns at once while it is
    /// false.
    /// </summary>
    bool isStart;
    /// <summary>
    /// bossAudio plays once and only on demand, because BossAction calls Play itself.
    /// </summary>
    void Awake()
    {
        uiSlider = transform.Find("Slider").GetComponent<UISlider>();
        lastSelect = transform.Find("Scroll View/SelectButton1").gameObject;
        bossAudio.loop = false;
        bossAudio.playOnAwake = false;
    }

    public void OnClickEvent()
    {
        if (!isStart) return;
        // Checked before isStart is cleared, so pressing the pending level button again changes
        // nothing.
        if (keyDown == UIButton.current.name) return;
        isStart = false;
        // Strips the unit suffixes SchoolInfo appended: one character from the seconds label and
        // two from the bouts label, e.g. "15秒" gives 15 and "5回合" gives 5. This runs for every
        // button, Confirm and Cancel included, so the labels must always hold SchoolInfo's format.
        string time = TimeLabel.text;
        time = time.Substring(0, time.Length - 1);
        string bout = BoutLabel.text;
        bout = bout.Substring(0, bout.Length - 2);
        GlobalConst.boutCount = int.Parse(bout);      
        GlobalConst.AllTime = int.Parse(time);


        // Level buttons only record the school and boss clip, then fall through to the request
        // below. The dialog buttons handle their own case and return.
        switch (UIButton.current.name)
        {
            case "SelectButton1":
                GlobalConst.school = SchoolType.Fudan;
                bossAudio.clip = bossClip1;
                break;
            case "SelectButton2":
                GlobalConst.school = SchoolType.Taiwan;
                bossAudio.clip = bossClip2;
                break;
            case "SelectButton3":
                GlobalConst.school = SchoolType.Hongkong;
                bossAudio.clip = bossClip3;
                break;
            case "SelectButton4":
                GlobalConst.school = SchoolType.Tsinghua;
                bossAudio.clip = bossClip4;
                break;
            case "SelectButton5":
                GlobalConst.school = SchoolType.Beijing;
                bossAudio.clip = bossClip5;
                break;
            case "SelectButton6":
                GlobalConst.school = SchoolType.Yale;
                bossAudio.clip = bossClip6;
                break;
            case "SelectButton7":
                GlobalConst.school = SchoolType.MIT;
                bossAudio.clip = bossClip7;
                break;
            case "SelectButton8":
                GlobalConst.school = SchoolType.ParisFirst;
                bossAudio.clip = bossClip8;
                break;
            case "SelectButton9":
                GlobalConst.school = SchoolType.Cambridge;
                bossAudio.clip = bossClip9;
                break;
            case "SelectButton10":
                GlobalConst.school = SchoolType.Oxford;
                bossAudio.clip = bossClip10;
                break;
            case "SelectButton11":
                GlobalConst.school = SchoolType.Harvard;
                bossAudio.clip = bossClip11;
                break;

            case "Confirm":
                // Putting the panel back at y -900 and the boss sprite at (-600, -135) with scale
                // 1 restores the start state BossAction animates from; Cancel and CloseDown reset
                // the same three values.
                transform.Find("BossAction").localPosition = new Vector3(0, -900, 0);
                transform.Find("School_Info/boss_Sprite").localPosition = new Vector3(-600, -135, 0);
                transform.Find("School_Info/boss_Sprite").localScale = new Vector3(1, 1, 1);
                isStart = true;
                // Confirm accepts the boss challenge and sends the current reward rates with no
                // experience card selected. isStart is already true again here, so the next click
                // is not blocked.
                BeforeMatchDTO beforeMatchDTO = new BeforeMatchDTO();
                beforeMatchDTO.goldRate = GlobalConst.goldRate;
                beforeMatchDTO.scoreAddUpRate = GlobalConst.scoreRate;
                beforeMatchDTO.winExpAddUpRate = GlobalConst.winExpUp;
                beforeMatchDTO.loseExpAddUpRate = GlobalConst.loseExpUp;
                beforeMatchDTO.expCardType = GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;                
                PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.BEFORE_MATCH, (byte)GlobalConst.school, (ushort)OpCode.GAME_BEFORE_MATCH, beforeMatchDTO);
                keyDown = string.Empty;
                return;
            case "Cancel":
                transform.Find("BossAction").localPosition = new Vector3(0, -900, 0);
                transform.Find("School_Info/boss_Sprite").localPosition = new Vector3(-600, -135, 0);
                transform.Find("School_Info/boss_Sprite").localScale = new Vector3(1, 1, 1);                
                isStart = true;
                keyDown = string.Empty;
                // Cancel returns controller focus to the last level button.
                Music.isFirstSelect = true;
                UICamera.currentScheme = UICamera.ControlScheme.Controller;
                UICamera.selectedObject = lastSelect;
                return;
            case "GoShopping":
                noSkillCard.gameObject.SetActive(false);
                isStart = true;
                // Passes on the prompt kind: 2 when set by GetLevleGoldProp, 1 when set by
                // DelaySelected.
                GlobalConst.shoppingType = goShopping;
                Menu._instance.ShowScene(Menu.UIType.Shopping, Menu.UIType.SelectLevel);               
                keyDown = string.Empty;
                return;
            case "Close":
                // Close only hides the prompt and restores focus; DelaySelected does not read its
                // string argument.
                StartCoroutine(DelaySelected(string.Empty));
                isStart = true;
                keyDown = string.Empty;
                return;
        }

        // Only the level buttons reach this point.
        lastSelect = UIButton.current.gameObject;
        Music._instance.OnClick();
        keyDown = lastSelect.name;
        // Allows every unlocked level plus the next one. With isCanButton 3, school values up to 4
        // send GAME_ENTER_MATCHING and start the loading view, leaving isStart false until
        // GetLevleGoldProp replies. A value of 5 or more shows the locked message and releases the
        // click lock.
        if ((int)GlobalConst.school <= GlobalConst.isCanButton + 1)
        {
            PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.GAME_CHALLENGE, (byte)GlobalConst.school, (ushort)OpCode.GAME_ENTER_MATCHING, null);
            Menu._instance.StartLoading();                    
        }                    
        else {
            isStart = true;
            Menu._instance.ShowMessage("请先解锁前面的关卡！");
            keyDown = string.Empty;
        }                        
    }

    /// <summary>
    /// Handles the server's reply to the matching request; the event payload is the player's owned
    /// props.
    /// </summary>
    public void GetLevleGoldProp(EventBase eb)
    {
        isStart = true;
        GlobalConst.PropItem = eb.eventValue as OwnedPropsDTO;
        Debug.Log(GlobalConst.PropItem.goldNr + "  金币");
        // The entry cost comes from the gold label with its thousands separators removed, e.g.
        // "1,500" gives 1500. With 1200 gold the shopping prompt opens with goShopping 2, and
        // keyDown is cleared so the level can be clicked again.
        if (GlobalConst.PropItem.goldNr < int.Parse(GoldLabel.text.Replace(",", string.Empty)))
        {
            Menu._instance.StopLoading();
            noSkillCard.gameObject.SetActive(true);
            noSkillCard.transform.Find("bg/Label").GetComponent<UILabel>().text = "您的金币不足，请去商店兑换";
            goShopping = 2;
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
            UICamera.selectedObject = noSkillCard.transform.Find("GoShopping").gameObject;
            keyDown = string.Empty;
        }
        else
        {
            // The cost is taken only from the local copy of the gold count. The level just past
            // the unlocked ones (school > isCanButton, which OnClickEvent caps at isCanButton + 1)
            // starts the boss fight; any other level opens the prop scene. keyDown keeps the level
            // name here.
            GlobalConst.roomScore = int.Parse(GoldLabel.text.Replace(",", string.Empty));
            GlobalConst.PropItem.goldNr -= GlobalConst.roomScore;
            if ((int)GlobalConst.school > GlobalConst.isCanButton)
            {
                PhotonConnect.GetInstance.MessageSend((byte)ClientSendType.GAME_CHALLENGE, (byte)GlobalConst.school, (ushort)OpCode.GAME_START_BOSS, null);
            }
            else
            {
                Menu._instance.ShowScene(Menu.UIType.Prop, Menu.UIType.SelectLevel);
            }
        }
    }


    /// <summary>
    /// Back action that checks three layers in order: an open boss panel, then an open prompt, and
    /// otherwise it leaves for the SelectOption screen.
    /// </summary>
    protected virtual void CloseDown()
    {
        Music._instance.OnBack();
        // The panel rests at y -900 when hidden and rises to 0 in BossAction, so -450 or higher
        // counts as shown. Closing it restores focus and may show the no-prop prompt again through
        // DelaySelected().
        if (transform.Find("BossAction").localPosition.y >= -450)
        {
            keyDown = string.Empty;
            transform.Find("BossAction").localPosition = new Vector3(0, -900, 0);
            transform.Find("School_Info/boss_Sprite").localPosition = new Vector3(-600, -135, 0);
            transform.Find("School_Info/boss_Sprite").localScale = new Vector3(1, 1, 1);
            StartCoroutine(DelaySelected());
        }
        else if (noSkillCard.gameObject.activeSelf)
        {
            StartCoroutine(DelaySelected(string.Empty));
            isStart = true;
        }
        else Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.SelectLevel);
    }

    /// <summary>
    /// Each listener registered here is removed in OnDisable, where the +80 shift of infoBar is
    /// also undone. The two methods must stay paired, or handlers and offsets pile up on each
    /// re-enable.
    /// </summary>
    void OnEnable()
    {
        isStart = true;
        keyDown = string.Empty;
        EventDispatcher.Instance().RegistEventListener("GetLevleGoldProp", GetLevleGoldProp);
        EventDispatcher.Instance().RegistEventListener("StartAction", StartAction);
        EventDispatcher.Instance().RegistEventListener("GotoScene", GotoScene);

        if (lastSelect == null)
        {
            lastSelect = transform.Find("Scroll View/SelectButton1").gameObject;
        }

        if (noSkillCard.gameObject.activeSelf)
        {
            noSkillCard.gameObject.SetActive(false);
        }
        StartCoroutine(DelaySelected());

        bgAudio.clip = bgClip;
        bgAudio.loop = true;
        bgAudio.Play();

        Menu._instance.InfoBarShow(true);
        infoBar.transform.localPosition += new Vector3(80, 0, 0);
    }
    void OnDisable()
    {
        EventDispatcher.Instance().UnregistEventListener("GetLevleGoldProp", GetLevleGoldProp);
        EventDispatcher.Instance().UnregistEventListener("StartAction", StartAction);
        EventDispatcher.Instance().UnregistEventListener("GotoScene", GotoScene);
        infoBar.transform.localPosition -= new Vector3(80, 0, 0);
    }


    /// <summary>
    /// Waits 0.3 s, then gives focus back to lastSelect and hides the IsCannot overlay on
    /// SelectButton1 through SelectButton{isCanButton}; e.g. isCanButton 3 clears the first three.
    /// </summary>
    IEnumerator DelaySelected()
    {
        Music.isFirstSelect = true;
        yield return new WaitForSeconds(.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = lastSelect;
        Debug.Log("isCanButton:" + GlobalConst.isCanButton);
        for (int i = 0; i < GlobalConst.isCanButton; i++)
        {
            transform.Find("Scroll View/SelectButton" + (i + 1) + "/IsCannot").gameObject.SetActive(false);
        }
        // Shows the no-prop prompt only when both eggCount and updown are zero or less. The flag
        // is cleared first, so later calls skip the prompt until something sets it again.
        if (GlobalConst.isNeedShowNoProp && GlobalConst.PropItem.eggCount <= 0 && GlobalConst.PropItem.updown <= 0)
        {
            GlobalConst.isNeedShowNoProp = false;
            noSkillCard.gameObject.SetActive(true);
            noSkillCard.transform.Find("bg/Label").GetComponent<UILabel>().text = "您已经没有可以使用的道具了，快去商店选购吧";
            goShopping = 1;
            UICamera.currentScheme = UICamera.ControlScheme.Controller; 
            UICamera.selectedObject = noSkillCard.transform.Find("GoShopping").gameObject;
        }
        yield return 0;
    }
    /// <summary>
    /// Hides the prompt, then after 0.1 s gives controller focus back to lastSelect; the argument
    /// is not read.
    /// </summary>
    IEnumerator DelaySelected(string noCard)
    {
        noSkillCard.gameObject.SetActive(false);
        yield return new WaitForSeconds(.1f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = lastSelect;
        yield return 0;
    }


    /// <summary>
    /// Slider positions go in steps of 0.143 (about 1/7), and the thresholds treat button k as in
    /// view for positions k-4 to k-1. The slider animates only when it lies outside that range. For
    /// example, focusing SelectButton5 at value 0 animates from 0 to 0.143, and focusing
    /// SelectButton1 at 0.143 animates back to 0.
    /// </summary>
    public void ScrollValue()
    {
        switch (UICamera.selectedObject.name)
        {
            case "SelectButton1":
                if (uiSlider.value > 0.1f)
                {
                    StartCoroutine(ValueLerp(0.143f, 0f));
                }
                else uiSlider.value = 0;
                //fudan
                SchoolInfo(new string[] { "fudan", "复旦大学", "teacher_aide", "助理教师", "25", "5", "15" });
                break;

            case "SelectButton2":
                if (uiSlider.value > 0.243f)
                {
                    StartCoroutine(ValueLerp(0.286f, 0.143f));
                }
                SchoolInfo(new string[] { "taiwan", "台湾大学", "student_teacher", "实习教师", "100", "5", "12" });
                break;

            case "SelectButton3":
                if (uiSlider.value > 0.386f)
                {
                    StartCoroutine(ValueLerp(0.429f, 0.286f));
                }
                SchoolInfo(new string[] { "hongkong", "香港大学", "assistant_lecturer", "助理讲师", "400", "7", "15" });
                break;

            case "SelectButton4":
                if (uiSlider.value > 0.529f)
                {
                    StartCoroutine(ValueLerp(0.572f, 0.429f));
                }
                SchoolInfo(new string[] { "qinghua", "清华大学", "senior_lecturer", "高级讲师", "1,500", "7", "12" });
                break;

            case "SelectButton5":
                // Buttons 5 to 7 can be out of view on either side, so they check both the lower
                // threshold and the upper one.
                if (uiSlider.value <= 0.1f)
                {
                    StartCoroutine(ValueLerp(0f, 0.143f));
                }
                else if (uiSlider.value > 0.67200005f)
                {
                    StartCoroutine(ValueLerp(0.715f, 0.572f));
                }
                SchoolInfo(new string[] { "beida", "北京大学", "postgraduate", "硕士生", "5,000", "7", "10" });
                break;

            case "SelectButton6":
                if (uiSlider.value <= 0.243f)
                {
                    StartCoroutine(ValueLerp(0.143f, 0.286f));
                }
                else if (uiSlider.value > 0.815f)
                {
                    StartCoroutine(ValueLerp(0.857f, 0.715f));
                }
                SchoolInfo(new string[] { "yelu", "耶鲁大学", "doctoral_student", "博士生", "20,000", "10", "15" });
                break;

            case "SelectButton7":
                if (uiSlider.value <= 0.386f)
                {
                    StartCoroutine(ValueLerp(0.286f, 0.429f));
                }
                else if (uiSlider.value > 0.957f)
                {
                    StartCoroutine(ValueLerp(1f, 0.857f));
                }
                SchoolInfo(new string[] { "masheng", "麻省理工", "doctoral_supervisor", "博士生导师", "80,000", "10", "12" });
                break;

            case "SelectButton8":
                if (uiSlider.value <= 0.529f)
                {
                    StartCoroutine(ValueLerp(0.429f, 0.572f));
                }
                else if (uiSlider.value > .957f)
                {
                    // Near the end of the range the slider is set straight to 1 rather than
                    // animated.
                    uiSlider.value = 1;
                }
                SchoolInfo(new string[] { "bali", "巴黎一大", "chairman", "教工主席", "250,000", "10", "10" });
                break;

            case "SelectButton9":
                if (uiSlider.value <= 0.67200005f)
                {
                    StartCoroutine(ValueLerp(.572f, 0.715f));
                }
                else if (uiSlider.value > .957f)
                {
                    uiSlider.value = 1;
                }

                SchoolInfo(new string[] { "jianqiao", "剑桥大学", "vice_president", "副校长", "1,000,000", "12", "15" });
                break;

            case "SelectButton10":
                if (uiSlider.value <= 0.815f)
                {
                    StartCoroutine(ValueLerp(0.715f, 0.857f));
                }
                else if (uiSlider.value > .957f)
                {
                    uiSlider.value = 1;
                }
                SchoolInfo(new string[] { "niujin", "牛津大学", "president", "理事长", "4,000,000", "12", "12" });
                break;

            case "SelectButton11":
                if (uiSlider.value <= 0.957f)
                {
                    StartCoroutine(ValueLerp(0.857f, 1));
                }
                else { uiSlider.value = 1; }

                SchoolInfo(new string[] { "hafu", "哈佛大学", "principal", "校长", "10,000,000", "12", "10" });
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Starts from the given value rather than the current one. It takes about half a second
    /// because time grows by twice the frame time. The final assignment lands exactly on the
    /// target, since the loop stops once time passes 1.
    /// </summary>
    IEnumerator ValueLerp(float from, float to)
    {
        float time = 0;
        while (time <= 1)
        {
            uiSlider.value = Mathf.Lerp(from, to, time);
            yield return 0;
            time += Time.deltaTime * 2;
        }
        uiSlider.value = to;
    }

    /// <summary>
    /// Array order is school sprite, school name, boss sprite, boss title, gold cost, bouts,
    /// seconds. The suffixes added to bouts and seconds are the ones OnClickEvent strips before
    /// parsing, and the cost keeps its commas for GetLevleGoldProp to remove.
    /// </summary>
    void SchoolInfo(string[] str)
    {
        SchoolSprite.spriteName = str[0];
        SchoolLabel.text = str[1];
        BossSprite.spriteName = str[2];
        BossLabel.text = "关主：" + str[3];
        GoldLabel.text = str[4];
        BoutLabel.text = str[5] + "回合";
        TimeLabel.text = str[6] + "秒";
    }

    /// <summary>
    /// Marks the player as facing the boss. With two or more defeats recorded, the counter goes
    /// back to 0 and no panel is shown; otherwise BossAction plays.
    /// </summary>
    void StartAction(EventBase eb)
    {
        GlobalConst.playerType = PlayerType.Boss;
        if (GlobalConst.defeatTimes >= 2)
        {
            GlobalConst.defeatTimes = 0;
        }
        else
        {
            StartCoroutine(BossAction());
        }
    }
    /// <summary>
    /// Each loop moves one step per frame-length wait and breaks at its target; the loop count is
    /// only an upper bound.
    /// </summary>
    IEnumerator BossAction()
    {
        Transform bossAct = transform.Find("BossAction"); 
        GameObject anchor = bossAct.Find("Anchor").gameObject;
        anchor.SetActive(false);

        Transform red = bossAct.Find("Red_BG");
        red.localScale = new Vector3(.1f, 1, 1);

        Vector3 pos = bossAct.localPosition;
        anchor.transform.Find("Label").GetComponent<UILabel>().text = words[(int)GlobalConst.school - 1];

        Transform boss = transform.Find("School_Info/boss_Sprite");

        // From the reset y of -900, the panel reaches 0 after 18 steps of 50.
        for (int i = 0; i < 900; i++)
        {
            bossAct.localPosition = new Vector3(pos.x, bossAct.localPosition.y + 50, pos.z);
            yield return new WaitForSeconds(Time.deltaTime);
            if (bossAct.localPosition.y >= 0) break;
        }

        // The red bar grows from 0.1 by 0.025 a step and reaches 1 after about 36 steps.
        for (int i = 0; i < 100; i += 1)
        {
            red.localScale = new Vector3(red.localScale.x + .025f, 1, 1);
            yield return new WaitForSeconds(Time.deltaTime);
            if (red.localScale.x >= 1) break;
        }

        // Starting from x -600 at scale 1, the boss moves 15 and grows 0.02 a step. It passes -200
        // after 27 steps, ending at x -195 with scale 1.54.
        for (int i = 0; i < 300; i++)
        {
            boss.localPosition = new Vector3(boss.localPosition.x + 15, boss.localPosition.y, 0);
            boss.localScale = new Vector3(boss.localScale.x + .02f, boss.localScale.y + .02f, boss.localScale.z + .02f);
            yield return new WaitForSeconds(Time.deltaTime);
            if (boss.localPosition.x >= -200) break;
        }

        anchor.SetActive(true);
        // Shows the defeats so far out of two, plays the clip picked in OnClickEvent and puts
        // focus on Confirm so the controller can accept at once.
        anchor.transform.Find("times").GetComponent<UILabel>().text = GlobalConst.defeatTimes + "/2";
        bossAudio.Play();
        Music.isFirstSelect = true;
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = transform.Find("BossAction/Anchor/Confirm").gameObject;
    }

    /// <summary>
    /// Acts only in a boss fight. It builds the opponent from bossInfo[school - 1], with level
    /// equal to the school value and head id school + 20, then opens the battle scene.
    /// </summary>
    void GotoScene(EventBase eb)
    { 
        if (GlobalConst.playerType == PlayerType.Boss)
        {
            GlobalConst.buttlePlayerinfo = new PlayerInfoDTO() { honor_name = GlobalConst.bossInfo[(int)GlobalConst.school - 1], level = (int)GlobalConst.school, headid = (int)GlobalConst.school + 20, name = GlobalConst.bossInfo[(int)GlobalConst.school - 1] };
            Menu._instance.ShowScene(Menu.UIType.PlayerBattle, Menu.UIType.SelectLevel);
        }
    }
}
