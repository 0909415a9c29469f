/*
 * Drives the login screen. Awake records the singleton and caches four panel TweenAlpha components
 * and the message label. On a first launch, when the FirstRun PlayerPrefs key is absent, it also
 * creates the local SQLite tables and sets isFirstRun. While the object is enabled, four named
 * EventDispatcher events route to handlers. Those handlers show server messages, swap panels for
 * binding, write a fresh guest account into the local tables, or store the logged-in account and
 * move to the Guide scene or the loading screen. EnterMainMenu starts either the phone login panel
 * or a guest request, and ShowLayer with Conceal cross-fades one panel in and another out.
 */
using UnityEngine;
using System.Collections;
using GameProtocol;

public class LoginMgr : MonoBehaviour
{
    public enum UIType
    {
        Bound,
        Enter,
        Verify,
        EnterSelect
    }

    [HideInInspector]
    public bool isFirstRun;

    public const string FirstRun = "FirstRun";

    public static LoginMgr _instance;

    [HideInInspector]
    public TweenAlpha bound;
    [HideInInspector]
    public TweenAlpha enter;
    [HideInInspector]
    public TweenAlpha verify;
    [HideInInspector]
    public TweenAlpha enterSelect;
    [HideInInspector]
    public UILabel message;
    bool isKeyDown = false;

    public AudioSource bk;
    public GameObject loading;
    public AudioSource audio;
    public AudioClip audioLogin;

    void Awake()
    {
        Application.runInBackground = true;
        _instance = this;
        getUiComponent();

        // The key persists between launches, so the tables are created only while the key is
        // missing. isFirstRun is true only in the session that created them, which sends
        // Userloging to the Guide scene instead of the loading screen.
        if (!PlayerPrefs.HasKey(FirstRun))
        {
            PlayerPrefs.SetString(FirstRun, FirstRun);
            print("------- create allTables -------");
            createAllTables();
            isFirstRun = true;
        }
    }

    void Start()
    {
        bk.Play();
    }

    void OnEnable()
    {
        // OnDisable removes the same four names and methods, so the handlers are attached only
        // while this object is enabled.
        EventDispatcher.Instance().RegistEventListener("LodingMassager", LodingMassager);
        EventDispatcher.Instance().RegistEventListener("Sightseer", Sightseer);
        EventDispatcher.Instance().RegistEventListener("Bounding", Bounding);
        EventDispatcher.Instance().RegistEventListener("Userloging", Userloging);
    }


    void OnDisable()
    {
        EventDispatcher.Instance().UnregistEventListener("LodingMassager", LodingMassager);
        EventDispatcher.Instance().UnregistEventListener("Sightseer", Sightseer);
        EventDispatcher.Instance().UnregistEventListener("Bounding", Bounding);
        EventDispatcher.Instance().UnregistEventListener("Userloging", Userloging);
    }

    /// <summary>
	/// 获取各个ui的组件
	/// </summary>
    void getUiComponent()
    {
        // Each panel is found by child name under this transform and must carry the named
        // component.
        enterSelect = transform.Find("EnterSelect").GetComponent<TweenAlpha>();
        bound = transform.Find("Bound").GetComponent<TweenAlpha>();
        enter = transform.Find("Enter").GetComponent<TweenAlpha>();
        verify = transform.Find("Verify").GetComponent<TweenAlpha>();
        message = transform.Find("Message").GetComponent<UILabel>();
    }

    // 退出
    public void CloseDown()
    {

    }

    /// <summary>
    /// 显示界面面板，隐藏界面面板,
    /// </summary>
    /// <param name="show"> 显示的界面 </param>
    /// <param name="conceal"> 隐藏的界面 </param>
    public void ShowLayer(UIType show, UIType conceal)
    {
        // Every UIType value is mapped in both switches. When show and conceal are the same panel,
        // Conceal's final SetActive(false) wins and the panel ends hidden.
        TweenAlpha showTween = null;
        TweenAlpha concealTween = null;

        switch (show)
        {
            case UIType.Bound:
                showTween = bound;
                break;
            case UIType.Enter:
                showTween = enter;
                break;
            case UIType.EnterSelect:
                showTween = enterSelect;
                break;
            case UIType.Verify:
                showTween = verify;
                break;
        }
        switch (conceal)
        {
            case UIType.Bound:
                concealTween = bound;
                break;
            case UIType.Enter:
                concealTween = enter;
                break;
            case UIType.EnterSelect:
                concealTween = enterSelect;
                break;
            case UIType.Verify:
                concealTween = verify;
                break;
        }
        StartCoroutine(Conceal(showTween, concealTween));
    }

    /// <summary>
    /// 拉出一个界面，隐藏一个界面
    /// </summary>
    /// <param name="show"> 显示的界面 </param>
    /// <param name="conceal"> 隐藏的界面 </param>
    /// <returns></returns>
    IEnumerator Conceal(TweenAlpha show, TweenAlpha conceal)
    {
        // Both tweens start together. After 0.3 s the shown panel is activated and the hidden one
        // is deactivated.
        show.PlayForward();
        conceal.PlayReverse();
        yield return new WaitForSeconds(0.3f);
        show.gameObject.SetActive(true);
        conceal.gameObject.SetActive(false);
    }

    /// <summary>
    /// 绑定并获取验证码
    /// </summary>
    /// <param name="eb"></param>
    void Bounding(EventBase eb)
    {
        // The event value must be a Send.VerifyCodeMsg for this direct cast. The code goes back to
        // the Bound panel, with the Verify panel faded out, and the code is shown as a timed
        // message.
        Send.VerifyCodeMsg code = (Send.VerifyCodeMsg)eb.eventValue;
        StartCoroutine(Conceal(bound, verify));
        Message(code.verifyCode);
    }

    /// <summary>
    /// 创建游客帐号
    /// </summary>
    /// <param name="eb"></param>
    void Sightseer(EventBase eb)
    {
        // The three tables are emptied first, so the new guest's rows are the only local account
        // data.
        DbSqliteAccess.getInstance.deleteCols("Account");
        DbSqliteAccess.getInstance.deleteCols("PlayerInfo");
        DbSqliteAccess.getInstance.deleteCols("SkillTime");

        // The inserts below need eventValue to be an AccountInfoDTO, because `as` gives null for
        // any other type and dto is then dereferenced.
        GameProtocol.dto.AccountInfoDTO dto = eb.eventValue as GameProtocol.dto.AccountInfoDTO;

        string sql = "INSERT INTO Account (id,uid,phone,password,time,bound,remember) VALUES (?,?,?,?,?,?,?);";
        // The id is passed as null. bound is stored as "1" and remember comes from
        // GlobalConst.remember.
        DbSqliteAccess.getInstance.InsertInto(sql, new string[] { null, dto.uid, dto.phoneNr, dto.password, string.Empty, "1", GlobalConst.remember.ToString() });

        string sql1 = "INSERT INTO PlayerInfo (id,uid,Level,NeedExp,Exp,NeedWar,War,Victory,Lord,Gold,GoldUp,ScoreUp,ExpUp,Title,Name,Head) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?);";
        // Only uid, Name and Head receive values. Every stat column starts as an empty string.
        DbSqliteAccess.getInstance.InsertInto(sql1, new string[] { null, dto.uid, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, dto.name, dto.headid.ToString() });

        string sql2 = "INSERT INTO SkillTime (id, uid, SkillName, TrainingTime, StartTrainTime, isTrainFlg) VALUES (?,?,?,?,?,?);";
        // The skill timer row starts with both times at "00:00:00" and the training flag "false".
        DbSqliteAccess.getInstance.InsertInto(sql2, new string[] { null, dto.uid, string.Empty, "00:00:00", "00:00:00", "false" });

        GlobalConst.account.uid = dto.uid;
    }

    /// <summary>
    /// 玩家登陆
    /// </summary>
    /// <param name="eb"></param>
    public void Userloging(EventBase eb)
    {
        audio.PlayOneShot(audioLogin);
        // Name and honor_name are overwritten only when the server sends them, while level and
        // headid are always replaced.
        GameProtocol.dto.AccountInfoDTO dto = eb.eventValue as GameProtocol.dto.AccountInfoDTO;

        if (dto.name != null)
        {
            GlobalConst.account.name = dto.name;
        }
        GlobalConst.account.level = dto.level;
        if (dto.honor_name != null)
        {
            GlobalConst.account.honor_name = dto.honor_name;
        }
        GlobalConst.account.headid = dto.headid;
        if (isFirstRun)
        {
            Application.LoadLevel("Guide");
        }
        else
        {
            loading.SetActive(true);
            // The loading object must carry a Loading component, and LoadingScene runs before
            // LoadingFrame.
            Loading l = loading.GetComponent<Loading>();
            l.LoadingScene();
            l.LoadingFrame();
        }
    }

    public void LodingMassager(EventBase eb)
    {
        Message(eb.eventValue.ToString());
    }

    public void EnterMainMenu(bool isuser)
    {
        if (isuser)
        {
            Debug.Log("-------- 手机号登录 --------");
            ShowLayer(UIType.Enter, UIType.EnterSelect);
        }
        else
        {
            Debug.Log("-------- 游客登录--------");
            // A guest asks for a new uid when no stored uid exists or the Account table has zero
            // rows, and in either case sends a generated name as the uid. Otherwise it logs in
            // with the stored uid. Both paths send through PhotonConnect with the same uid
            // argument.
            int command = LoginProtocol.LOGIN_GUEST_CREQ;
            if (DbSqliteAccess.getInstance.GetOneUid() == string.Empty)
            {
                command = LoginProtocol.GUEST_REQUID_CREQ;
                GlobalConst.account.uid = CreateName.NameData.CreateUserName();
            }
            else
            {
                if (DbSqliteAccess.getInstance.ExecuteQueryNoParas("select count(*) from Account") == 0)
                {
                    command = LoginProtocol.GUEST_REQUID_CREQ;
                    GlobalConst.account.uid = CreateName.NameData.CreateUserName();
                }
                else
                {
                    GlobalConst.account.uid = DbSqliteAccess.getInstance.GetOneUid();
                    Debug.Log("UID:" + GlobalConst.account.uid);
                    command = LoginProtocol.LOGIN_GUEST_CREQ;
                    
                }
            }
            PhotonConnect.GetInstance.MessageSend(0, 0, command, GlobalConst.account.uid);
        }
    }

    public void EnterUsetClose()
    {
        // Conceal already plays these two tweens. The calls that follow only repeat them before
        // the SQL connection is closed.
        StartCoroutine(Conceal(enterSelect, enter));
        enter.PlayReverse();
        enterSelect.PlayForward();
        DbSqliteAccess.getInstance.CloseSqlConnection();
    }

    // 提示信息
    public void Message(string name)
    {
        if (message.gameObject.activeSelf == false)
        {
            message.gameObject.SetActive(true);
        }
        // The label is reactivated if needed and faded in, and each call starts its own 2 s
        // MessageClose. A message shown within 2 s of an earlier one can therefore fade out when
        // the earlier timer fires.
        message.transform.GetComponent<TweenAlpha>().PlayForward();
        message.text = name;
        StartCoroutine(MessageClose());
    }

    public void Message(string name, bool isShow)
    {
        if (message.gameObject.activeSelf == false)
        {
            message.gameObject.SetActive(true);
        }
        // This overload starts no MessageClose, so the text stays until something reverses the
        // tween.
        message.transform.GetComponent<TweenAlpha>().PlayForward();
        message.text = name;
    }

    IEnumerator MessageClose()
    {
        yield return new WaitForSeconds(2);
        message.transform.GetComponent<TweenAlpha>().PlayReverse();
    }

    public void createAllTables()
    {
        // Each table takes parallel name and type arrays matched by index, so both arrays must
        // have the same length.
        DbSqliteAccess.getInstance.CreateTable("Account", new string[] { "id", "uid", "phone", "password", "time", "bound", "remember" },
                                              new string[] { "integer", "text", "text", "text", "int", "int", "boolean" });

        DbSqliteAccess.getInstance.CreateTable("Problem", new string[] { "id", "uid", "Phone", "TableName", "Value" },
                                             new string[] { "integer", "text", "text", "text", "integer" });

        DbSqliteAccess.getInstance.CreateTable("SkillTime", new string[] { "id", "uid", "SkillName", "TrainingTime", "StartTrainTime", "isTrainFlg" },
                                               new string[] { "integer", "text", "text", "text", "text", "boolean" });

        DbSqliteAccess.getInstance.CreateTable("PlayerInfo",
                                                new string[] { "id", "uid", "Level", "NeedExp", "Exp", "NeedWar", "War", "Victory", "Lord", "Gold", "GoldUp", "ScoreUP", "ExpUP", "Title", "Name", "Head" },
                                                new string[] { "integer", "text", "int", "int", "int", "int", "int", "double", "int", "int", "int", "int", "int", "text", "text", "text" });
    }
}
