/*
 * Runs the panel for binding a phone number or resetting a password. The static boundAndGet
 * selects whether messages and navigation go through Menu (binding in game) or LoginMgr (reset at
 * login). OnGetNewClick posts a code request and starts a 60 s countdown that Update ticks down.
 * OnBoundClick validates the code and passwords, then posts them with the MD5 hash of the
 * password. isGetNew records which of the two requests is pending, so Request can interpret the
 * JSON reply that arrives as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class Verify : MonoBehaviour
{

    private UIButton getNewButton;
    /// <summary> 绑定按钮 </summary>
    private UIButton boundButton;
    private UILabel getNewLabel;
    private UILabel cellphone;
    /// <summary> 输入密码输入框 </summary>
    private UILabel password;
    /// <summary> 再次输密码入框 </summary>
    private UILabel arePassword;
    private UILabel smsLabel;
    private UILabel label;


    /// <summary> 是否重新验证 </summary>
    private bool isRun;
    ///<summary> 是否获取新的验证码 </summary> 
    private bool isGetNew;
    /// <summary> 是否绑定并获取验证码 </summary>
    public static bool boundAndGet { get; set; }
    /// <summary> 用于验证码输入提示 </summary>
    private GameObject keybd;

    /// <summary> 等待获得验证码时间 </summary>
    private float getTime = 60f;

    void Awake()
    {
        getNewButton = transform.Find("GetNewButton").GetComponent<UIButton>();
        getNewLabel = transform.Find("GetNewButton/Label").GetComponent<UILabel>();
        boundButton = transform.Find("BoundButton").GetComponent<UIButton>();
        cellphone = transform.Find("CellphoneInput/Label").GetComponent<UILabel>();
        // The password labels sit under a pwd child of each input's Label, unlike the cellphone
        // label.
        password = transform.Find("PasswordInput/Label/pwd").GetComponent<UILabel>();
        arePassword = transform.Find("ArePasswordInput/Label/pwd").GetComponent<UILabel>();

        label = transform.Find("Name").GetComponent<UILabel>();
        isRun = false;
        // The on-screen keyboard is a sibling found under the parent, shared by all three inputs.
        keybd = transform.parent.Find("Keyboard").gameObject;
    }

    void OnEnable()
    {
        StartCoroutine(DelaySelected());
        keybd.SetActive(false);
        if (boundAndGet == true)
        {
            label.text = "绑定手机号";
        }
        else
        {
            label.text = "重设密码";
        }
        // OnEnable resets the countdown, title and button every time, so a running timer does not
        // carry over to the next opening.
        getTime = 60f;
        isRun = false;
        getNewButton.isEnabled = true;
        getNewLabel.text = "获取验证码";
        isGetNew = false;
    }
    void OnDisable()
    {

    }

    IEnumerator DelaySelected()
    {
        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        // After 0.3 s, controller focus moves to the cellphone input object, which is the parent
        // of its label.
        UICamera.selectedObject = cellphone.parent.gameObject;
        yield return 0;
    }

    /// <summary>
    /// 后退
    /// </summary>
    public void CloseDown()
    {
        // The first back press only closes the keyboard and refocuses. The panel itself closes
        // only once its TweenAlpha has fully faded in (value 1), so back presses during a fade are
        // ignored.
        if (keybd.activeSelf == true)
        {
            keybd.SetActive(false);
            StartCoroutine(DelaySelected());
        }
        else
        {
            if (GetComponent<TweenAlpha>().value == 1)
            {
                if (boundAndGet == true)
                {
                    Menu._instance.ShowLayer(GetComponent<TweenAlpha>(), false);
                }
                else
                {
                    LoginMgr._instance.ShowLayer(LoginMgr.UIType.Enter, LoginMgr.UIType.Verify);
                }
            }
        }

    }

    void Update()
    {
        if (isRun == true)
        {
            getTime -= Time.deltaTime;
            // The cast truncates, so 59.5 s left shows as 59. Once the time reaches 0 or below,
            // the timer resets to 60 and the button is re-enabled.
            getNewLabel.text = "重新获取（" + (int)getTime + "）";
            if (getTime <= 0)
            {
                getTime = 60;
                isRun = false;
                getNewButton.isEnabled = true;
                getNewLabel.text = "获取验证码";
            }
        }
    }

    /// <summary>
    /// 重新获取验证码
    /// </summary>
    void OnGetNewClick()
    {
        // The click proceeds only when the button is the current UICamera selection.
        if (UICamera.selectedObject != getNewButton.gameObject)
        {
            return;
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("action", "3");
        dic.Add("uid", GlobalConst.account.uid);
        dic.Add("phone", GlobalConst.account.phoneNr);
        StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "GetUserInfo", dic));
        // isGetNew set to true marks the next reply as belonging to the code request, and
        // disabling the button leaves Update's countdown as the only way to re-enable it.
        isRun = true;
        isGetNew = true;
        getNewButton.isEnabled = false;
    }

    /// <summary>
    /// 绑定手机号
    /// </summary>
    void OnBoundClick()
    {
        if (UICamera.selectedObject != boundButton.gameObject)
        {
            return;
        }
        // 验证码检测
        string codeError = Detection.VerifyDetction(cellphone.text);

        if (codeError != null)
        {
            if (boundAndGet == true)
            {
                Menu._instance.ShowMessage(codeError);
            }
            else
            {
                LoginMgr._instance.Message(codeError);
            }
            return;
        }

        string passwordError = Detection.PasswordDetction(password.text, arePassword.text);
        if (passwordError != null)
        {
            if (boundAndGet == true)
            {
                Menu._instance.ShowMessage(passwordError);
            }
            else
            {
                LoginMgr._instance.Message(passwordError);
            }
            return;
        }

        // isGetNew is cleared so the reply is handled as a bind or reset result. The hashed
        // password is also kept globally so Request can write it to the Account row.
        isGetNew = false;
        GlobalConst.account.password = GlobalData.GenerateFileMD5Upper(password.text);
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("action", "2");
        dic.Add("uid", GlobalConst.account.uid);
        dic.Add("phone", GlobalConst.account.phoneNr);
        dic.Add("pwd", GlobalData.GenerateFileMD5Upper(password.text));
        dic.Add("sms", cellphone.text);
        StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "GetUserInfo", dic));
    }

    public void OnClickEvent()
    {
        if (UIButton.current)
        {
            string s = UIButton.current.name;

            switch (s)
            {

                case "GetNewButton":
                    OnGetNewClick();
                    break;
                case "BoundButton":
                    OnBoundClick();
                    break;
                case "CellphoneInput":
                    keybd.SetActive(true);
                    keybd.GetComponent<TweenPosition>().PlayForward();
                    // The phone input opens the keyboard with InputType(false), and both password
                    // inputs open it with true.
                    keybd.GetComponent<Keyboard>().InputType(false);
                    break;
                case "PasswordInput":
                    keybd.SetActive(true);
                    keybd.GetComponent<TweenPosition>().PlayForward();
                    keybd.GetComponent<Keyboard>().InputType(true);
                    break;
                case "ArePasswordInput":
                    keybd.SetActive(true);
                    keybd.GetComponent<TweenPosition>().PlayForward();
                    keybd.GetComponent<Keyboard>().InputType(true);
                    break;
                default:
                    break;

            }
        }
    }

    void Request(string result)
    {
        Debug.Log(result);
        // Empty and null replies are dropped before parsing. Replies without a "success" key cause
        // no message and no navigation.
        if (result == string.Empty || result == null)
        {
            return;
        }
        JsonData jd = JsonMapper.ToObject(result);
        IDictionary dic = jd as IDictionary;
        if (dic == null)
        {
            return;
        }
        if (dic.Contains("success"))
        {
            // The success check compares text and accepts either "True" or "true".
            if (jd["success"].ToString() == "True" || jd["success"].ToString() == "true")
            {
                if (isGetNew == false)
                {
                    if (boundAndGet == true)
                    {
                        Menu._instance.ShowMessage("手机号绑定成功！");
                    }
                    else
                    {
                        LoginMgr._instance.Message("密码重设成功！");
                    }
                    // The local Account row gets the new phone number and hashed password only
                    // after a successful bind or reset.
                    DbSqliteAccess.getInstance.Update("Account", GlobalConst.account.phoneNr, "phone");
                    DbSqliteAccess.getInstance.Update("Account", GlobalConst.account.password, "password");
                }
                else
                {
                    if (boundAndGet == true)
                    {
                        Menu._instance.ShowMessage("验证码发送成功！");
                    }
                    else
                    {
                        LoginMgr._instance.Message("验证码发送成功！");
                    }
                }
            }
            else
            {
                if (isGetNew == false)
                {
                    if (boundAndGet == true)
                    {
                        Menu._instance.ShowMessage("手机号绑定失败！");
                    }
                    else
                    {
                        LoginMgr._instance.Message("密码重设失败！");
                    }
                }
                else
                {
                    if (boundAndGet == true)
                    {
                        Menu._instance.ShowMessage("验证码发送失败！");
                    }
                    else
                    {
                        LoginMgr._instance.Message("验证码发送失败！");
                    }
                }
            }
            // After any bind or reset reply, success or failure, the panel is left for PlayerInfo
            // or Enter. A reply to a code request keeps the panel open.
            if (isGetNew == false)
            {
                if (boundAndGet == true)
                {
                    Menu._instance.ShowScene(Menu.UIType.PlayerInfo, Menu.UIType.Verify);
                }
                else
                {
                    LoginMgr._instance.ShowLayer(LoginMgr.UIType.Enter, LoginMgr.UIType.Verify);
                }

            }
        }
    }
}
