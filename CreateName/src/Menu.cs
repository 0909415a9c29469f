/*
 * Owns the main menu's panel switching. Awake stores itself in the static _instance and caches, by
 * path, the TweenAlpha of each child panel plus the message box, wait overlay and info bar.
 * Callers switch panels by UIType through ShowScene, which fades one panel in while fading another
 * out and then deactivates it, or toggle a single panel with ShowLayer. Update watches the Photon
 * connection; once it drops, it shows a persistent message, sends a quit request and returns to
 * the Login scene after three seconds. StartLoading and StopLoading show and hide the wait
 * overlay.
 */
using UnityEngine;
using System.Collections;
using GameProtocol;

public class Menu : MonoBehaviour
{
    public enum UIType
    {
        SelectOption,
        SelectLevel,
        SkillUI,
        FindPlayer,
        Battle,
        PlayerBattle,
        Shopping,
        Billboard,
        Prop,
        Bound,//绑定
        Verify,//校验
        PlayerInfo,//个人信息界面
    }

    /// <summary>
    /// Set in Awake; the last Menu to wake overwrites it, and the gold and skill panels reach the
    /// menu through it.
    /// </summary>
    public static Menu _instance;

    private MenuMessage message;                    //提示信息

    private TweenAlpha selectoption;                //选择按钮界面
    private TweenAlpha selectlevel;                 //选择本地人机界面
    private TweenAlpha skillui;                     //技能界面
    private TweenAlpha findplayer;                  //匹配界面
    private TweenAlpha battle;                      //对战界面
    private TweenAlpha playerBattle;               //游戏对战界面
    private TweenAlpha shopping;                    //购物界面
    private TweenAlpha billboard;                   //排行榜界面
    private TweenAlpha Prop;                        //磁场能量界面
    private TweenAlpha bound;                       //账号绑定&校验界面
    private TweenAlpha verify;                      //校验
    private TweenAlpha playerInfo;                  //个人信息界面
    
    private GameObject waitServer;                  //等待服务器
    private Loading loading;                        //等待效果

    private GameObject infoBar;                     //金币信息条

    void Awake()
    {
        _instance = this;
        selectoption = transform.Find("SelectOption").GetComponent<TweenAlpha>();
        selectlevel = transform.Find("SelectLevel").GetComponent<TweenAlpha>();
        skillui = transform.Find("SkillUI").GetComponent<TweenAlpha>();
        findplayer = transform.Find("FindPlayer").GetComponent<TweenAlpha>();
        battle = transform.Find("Battle").GetComponent<TweenAlpha>();
        shopping = transform.Find("Shopping").GetComponent<TweenAlpha>();
        billboard = transform.Find("Billboard").GetComponent<TweenAlpha>();
        Prop = transform.Find("Prop").GetComponent<TweenAlpha>();

        // The message box sits beside the menu under the same parent, not inside it.
        message = transform.parent.Find("Message").GetComponent<MenuMessage>();
        

        playerBattle = transform.Find("PlayerBattle").GetComponent<TweenAlpha>();
        playerInfo = transform.Find("PlayerInfo").GetComponent<TweenAlpha>();
        bound = transform.Find("PlayerInfo/Bound").GetComponent<TweenAlpha>();
        verify = transform.Find("PlayerInfo/Verify").GetComponent<TweenAlpha>();

        waitServer = transform.Find("WaitServer").gameObject;
        loading = transform.Find("WaitServer/Sprite").GetComponent<Loading>();

        infoBar = transform.Find("InfoBar").gameObject;

        // The wait overlay starts hidden until StartLoading is called.
        waitServer.gameObject.SetActive(false);
    }
    void Update()
    {
        // Disabling the component at the end makes this branch run once per lost connection rather
        // than every frame, so the quit request and ReLogin start only once.
        if (!PhotonConnect.GetInstance.isConnected)
        {
            _instance.ShowMessage("连接失败，请重新登录！", true);
            PhotonConnect.GetInstance.MessageSend(GlobalConst.MsgType.excuteFunction, GlobalConst.Function.LaterRequest, LoginProtocol.QUITGAME_CREQ, null);
            NetIO.Instance.Quit();
            StartCoroutine("ReLogin");
            enabled = false;

        }
    }
    #region Show
    public void ShowScene(UIType show, UIType conceal)
    {
        // Both UITypes go through GetLayer, which maps each of the twelve members to its cached
        // panel.
        StartCoroutine(Show(GetLayer(show), GetLayer(conceal)));
    }

    public void ShowLayer(TweenAlpha layer, bool show)
    {
        StartCoroutine(Show(layer, show));
    }
    
    //动态添加界面
    public void UpShow(string show)
    {
        // Looks up the child by path at call time instead of using the cached fields; a child
        // without a TweenAlpha is ignored.
        TweenAlpha cd = transform.Find(show).GetComponent<TweenAlpha>();
        if (cd == null)
        {
            return;
        }
        cd.gameObject.SetActive(true);
        cd.PlayForward();
    }
    public void ShowMessage(string name)
    {
        message.Show(name);
    }
    /// <summary>
    /// Passing true keeps the message up until it is hidden with false; the one-argument form hides
    /// itself after about two seconds.
    /// </summary>
    public void ShowMessage(string name, bool isShow)
    {
        message.Show(name, isShow);
    }
    TweenAlpha GetLayer(UIType show)
    {
        TweenAlpha td = null;
        switch (show)
        {
            case UIType.SelectOption:
                td = selectoption;
                break;
            case UIType.SelectLevel:
                td = selectlevel;
                break;
            case UIType.SkillUI:
                td = skillui;
                break;
            case UIType.FindPlayer:
                td = findplayer;
                break;
            case UIType.Battle:
                td = battle;
                break;
            case UIType.Shopping:
                td = shopping;
                break;
            case UIType.Billboard:
                td = billboard;
                break;
            case UIType.Prop:
                td = Prop;
                break;
            case UIType.Bound:
                td = bound;
                break;
            case UIType.Verify:
                td = verify;
                break;
            case UIType.PlayerBattle:
                td = playerBattle;
                break;
            case UIType.PlayerInfo:
                td = playerInfo;
                break;
        }
        return td;
    }
    IEnumerator Show(TweenAlpha showSceen, TweenAlpha conceal)
    {
        // The incoming panel is activated and faded in while the outgoing one fades out; the
        // outgoing one is deactivated only after 0.3 seconds, so its reverse fade has time to
        // play.
        yield return new WaitForSeconds(Time.deltaTime);
        showSceen.gameObject.SetActive(true);
        showSceen.PlayForward();
        conceal.PlayReverse();
        yield return new WaitForSeconds(0.3f);
        conceal.gameObject.SetActive(false);
        yield return 0;
    }

    IEnumerator Show(TweenAlpha showSceen, bool show)
    {
        if (show)
        {
            showSceen.gameObject.SetActive(true);
            showSceen.PlayForward();
        }
        else
        {
            // Hiding waits the same 0.3 seconds before deactivating; showing activates and fades
            // in at once.
            showSceen.PlayReverse();
            yield return new WaitForSeconds(0.3f);
            showSceen.gameObject.SetActive(false);
        }
    }

    public bool GetShow(UIType show)
    {
        TweenAlpha td = null;
        switch (show)
        {
            case UIType.SelectOption:
                td = selectoption;
                break;
            case UIType.SelectLevel:
                td = selectlevel;
                break;
            case UIType.SkillUI:
                td = skillui;
                break;
            case UIType.FindPlayer:
                td = findplayer;
                break;
            case UIType.Battle:
                td = battle;
                break;
            case UIType.Shopping:
                td = shopping;
                break;
            case UIType.Billboard:
                td = billboard;
                break;
            case UIType.Prop:
                td = Prop;
                break;
            case UIType.Bound:
                td = bound;
                break;
            case UIType.Verify:
                td = verify;
                break;
            case UIType.PlayerBattle:
                td = playerBattle;
                break;
            case UIType.PlayerInfo:
                td = playerInfo;
                break;
        }
        // activeSelf ignores parents, so Bound or Verify can report shown while PlayerInfo itself
        // is inactive.
        if (td.gameObject.activeSelf)
            return true;
        else 
            return false;
    }
    #endregion

    void OnApplicationQuit()
    {
    }
    
    #region ServerDialogue
    public void StartLoading()
    {
        waitServer.SetActive(true);
        loading.LoadingFrame();
    }

    /// <summary>
    /// Stops the animation and hides the overlay only if it is active; the gold and skill panels
    /// call this once all three panels' flags are set.
    /// </summary>
    public void StopLoading()
    {
        loading.StopFrame();
        if (waitServer.gameObject.activeSelf)
            waitServer.SetActive(false);
    }

    #endregion

    public void InfoBarShow(bool isShow)
    {
        infoBar.gameObject.SetActive(isShow);
    }

    #region OtherLoginCallback
    IEnumerator ReLogin()
    {
        // Gives the connection-lost message three seconds on screen before the Login scene loads.
        yield return new WaitForSeconds(3f);
        Application.LoadLevel("Login");
        yield return 0;
    }
    #endregion
}
