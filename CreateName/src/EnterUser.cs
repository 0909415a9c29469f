/*
 * Runs the account login form. On enable it reads the stored uid from the local Account table and
 * pre-fills the phone number, plus the password when the remember column reads True. The visible
 * password label only ever holds a mask; the real text sits in its child label pwd, which Keyboard
 * writes in password mode. EnterButton validates both fields, copies them into GlobalConst.account
 * and sends an Account_Login message through PhotonConnect. The password is MD5-hashed unless it
 * equals the stored one. ForgetButton hands the phone number to the Bound panel in recovery mode.
 */
using UnityEngine;
using System.Collections;
using GameProtocol.dto;
using LitJson;


public class EnterUser : MonoBehaviour {
    /// <summary>
    /// A single DTO reused across clicks; every send overwrites its phone and password.
    /// </summary>
    private AccountInfoDTO account = new AccountInfoDTO();

    private UILabel cellphone;
    private UILabel password;
    private UIButton enterButton;
    private UIButton forGetButton;
    private UIToggle rememberPWD;

    private GameObject keybd;
    private void Awake()
    {
        cellphone = transform.Find("CellphoneInput/Label").GetComponent<UILabel>();
        password = transform.Find("Password/Label").GetComponent<UILabel>();
        enterButton = transform.Find("EnterButton").GetComponent<UIButton>();
        forGetButton = transform.Find("ForgetButton").GetComponent<UIButton>();
        rememberPWD = transform.Find("Checkbox").GetComponent<UIToggle>();
        keybd = transform.parent.Find("Keyboard").gameObject;
    }
    private void OnEnable()
    {
        keybd.SetActive(false);
        StartCoroutine(DelaySelected());
        // With no stored uid, the fields keep whatever they held before.
        GlobalConst.account.uid = DbSqliteAccess.getInstance.GetOneUid();
        if (GlobalConst.account.uid != null && GlobalConst.account.uid != string.Empty)
        {
            cellphone.text = DbSqliteAccess.getInstance.Select("Account",
              "phone",
              DbSqliteAccess.getInstance.GetOneUid());
            // A missing remember value is written as false before the comparison below, which
            // restores the password only for the exact string True.
            if (DbSqliteAccess.getInstance.Select("Account", "remember", DbSqliteAccess.getInstance.GetOneUid()) == null)
            {
                DbSqliteAccess.getInstance.Update("Account", "false", "remember");
            }
            if (DbSqliteAccess.getInstance.Select("Account",
              "remember",
              DbSqliteAccess.getInstance.GetOneUid()) == "True")
            {
                // A fixed-length mask is shown whatever the stored length is, while the stored
                // value goes into the hidden pwd label that login reads.
                password.text = "***********";
                password.transform.Find("pwd").GetComponent<UILabel>().text = DbSqliteAccess.getInstance.Select(
                    "Account",
                    "password",
                    DbSqliteAccess.getInstance.GetOneUid());
                rememberPWD.value = true;
            }
            else
            {
                password.text = string.Empty;
                rememberPWD.value = false;
            }
        }
    }
   
    /// <summary>
    /// 关闭游客界面
    /// </summary>
    public void CloseDown()
    {
        if (keybd.activeSelf)
        {
            keybd.SetActive(false);
            StartCoroutine(DelaySelected());
        }
        else
        {
            LoginMgr._instance.ShowLayer(LoginMgr.UIType.EnterSelect, LoginMgr.UIType.Enter);
        }
    }
    public void OnClickEvent()
    {
        if (UIButton.current)
        {
            switch (UIButton.current.name)
            { 
                case "EnterButton":
                    //如果检测成功
                    string cellphoneError = Detection.CellphoneDetction(cellphone.text);
                    if(cellphoneError != null){
                        LoginMgr._instance.Message(cellphoneError);
                        return;
                    }

                    string passwordError = Detection.PasswordDetction(password.transform.Find("pwd").GetComponent<UILabel>().text);
                    if (passwordError != null)
                   {
                        LoginMgr._instance.Message(passwordError);
                        return;
                   }
                    //账户登录
                   GlobalConst.account.phoneNr = cellphone.text;
                   GlobalConst.account.password = password.transform.Find("pwd").GetComponent<UILabel>().text;
                    //检测输入的密码是否和数据库中保存的密码相同
                    account.phoneNr = cellphone.text;
                    // The hash is computed when there is no stored uid or the typed value differs
                    // from the stored password; a value equal to the stored one is sent as it is,
                    // without hashing.
                    if (GlobalConst.account.uid == string.Empty)
                    {
                        account.password = GlobalData.GenerateFileMD5Upper(password.transform.Find("pwd").GetComponent<UILabel>().text);
                    }
                    else if (password.transform.Find("pwd").GetComponent<UILabel>().text != DbSqliteAccess.getInstance.Select("Account",
                    "password",
                    DbSqliteAccess.getInstance.GetOneUid()))
                    {
                        account.password = GlobalData.GenerateFileMD5Upper(password.transform.Find("pwd").GetComponent<UILabel>().text);
                    }
                    else {
                        account.password = password.transform.Find("pwd").GetComponent<UILabel>().text;
                    }
                    PhotonConnect.GetInstance.MessageSend((int)EnumMessageType.AccountInfo, 0, AccountOperationType.Account_Login, account);
                    // The checkbox state is recorded only after the login message has been sent.
                    if (rememberPWD.value == true)
                    {
                        GlobalConst.remember = true;
                    }
                    else
                    {
                         GlobalConst.remember = false;
                    }
                    break;

                case "ResetButton":
                    cellphone.text = string.Empty;
                    password.text = string.Empty;
                    password.transform.Find("pwd").GetComponent<UILabel>().text = string.Empty;
                    break;
                case "ForgetButton":
                    // Mode and number are set before ShowLayer enables the Bound panel, because
                    // its OnEnable reads both.
                    LoginMgr._instance.bound.GetComponent<Bound>().boundAndGet = false;
                    LoginMgr._instance.bound.GetComponent<Bound>().phone = cellphone.text;
                    LoginMgr._instance.ShowLayer(LoginMgr.UIType.Bound, LoginMgr.UIType.Enter);
                    break;
                case "CellphoneInput":
                    keybd.SetActive(true);
                    keybd.GetComponent<TweenPosition>().PlayForward();
                    keybd.GetComponent<Keyboard>().InputType(false);
                    break;
                case "Password":
                    keybd.SetActive(true);
                    keybd.GetComponent<TweenPosition>().PlayForward();
                    // Password mode makes the keyboard show asterisks and write the real digits
                    // into the field's pwd child.
                    keybd.GetComponent<Keyboard>().InputType(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Waits 0.5 s, then restores controller focus to the element above the phone label.
    /// </summary>
    private IEnumerator DelaySelected()
    {
        yield return new WaitForSeconds(0.5f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = cellphone.parent.gameObject;
        yield return 0;
    }
}
