/*
 * Drives a phone-number panel with two modes chosen by boundAndGet. In the true (binding) mode,
 * messages and navigation go through Menu. In the false (password recovery) mode, they go through
 * LoginMgr and the number handed in through phone is pre-filled. The number is typed on the shared
 * on-screen keyboard, checked with Detection.CellphoneDetction, stored in GlobalConst.account and
 * posted with HttpConnect. Request turns a JSON reply into a message and then opens the Verify
 * layer. A caller must set boundAndGet and phone before enabling the panel, because OnEnable reads
 * them and OnDisable clears phone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Bound : MonoBehaviour {
    private UILabel cellphone;
    private UIButton sendrButton;
    private UILabel label;          //标题

    /// <summary>
    /// Also copied into Verify.boundAndGet once a reply with a success key arrives, so the next
    /// layer knows which flow it belongs to.
    /// </summary>
    public bool boundAndGet;        //绑定与找回(默认是手机绑定)
    private string phoneNumber;
    public string phone {
        get { return phoneNumber; }
        set { phoneNumber = value; }
    }

    /// <summary>
    /// Sibling object named Keyboard under the same parent, shared with the other login panels; it
    /// is shown over this panel rather than replacing it.
    /// </summary>
    private GameObject keybd;
    private void Awake() {
        cellphone = transform.Find("CellphoneInput/Label").GetComponent<UILabel>();
        sendrButton = transform.Find("SendButton").GetComponent<UIButton>();
        label = transform.Find("Name").GetComponent<UILabel>();
        keybd = transform.parent.Find("Keyboard").gameObject;
    }

    /// <summary>
    /// The keyboard is hidden first so a keyboard left open by another panel does not cover this
    /// one. The phone value only matters in recovery mode, and only if it passes validation; a null
    /// or malformed number leaves the label's previous text untouched.
    /// </summary>
    private void OnEnable() {
        keybd.SetActive(false);
        StartCoroutine(DelaySelected());
        string error = Detection.CellphoneDetction(phone);
        if (boundAndGet == true) {
            label.text = "绑定手机号";
        }
        else {
            label.text = "找回密码";
            if (error == null) {
                cellphone.text = phone;
            }
        }
    }

    private void OnDisable() {
        // Cleared so that a later enable without a fresh assignment does not pre-fill a stale
        // number.
        phone = null;
    }

    /// <summary>
    /// 关闭游客界面
    /// </summary>
    public void CloseDown() {
        // A back press first closes an open keyboard and returns focus to the phone field; only a
        // press with no keyboard showing leaves the panel.
        if (keybd.activeSelf) {
            keybd.SetActive(false);
            StartCoroutine(DelaySelected());
        }
        else {
            // Requires the fade tween to sit exactly at 1, so back presses while the panel is
            // still fading in are ignored.
            if (transform.GetComponent<TweenAlpha>().value == 1) {
                if (boundAndGet == true) {
                    Menu._instance.ShowLayer(transform.GetComponent<TweenAlpha>(), false);
                }
                else {
                    LoginMgr._instance.ShowLayer(LoginMgr.UIType.Enter, LoginMgr.UIType.Bound);
                }
            }
        }
    }

    /// <summary>
    /// The 0.3 s wait lets the panel finish appearing before NGUI is switched to controller
    /// navigation and focus is put on the element above the phone label.
    /// </summary>
    private IEnumerator DelaySelected()
    {
        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = cellphone.parent.gameObject;
        yield return 0;
    }

    public void OnClickEvent()
    {
        // UIButton.current is the button NGUI is reporting the click for, so the case is chosen by
        // the clicked object's name.
        switch (UIButton.current.name)
        {
            case "SendButton":
                //如果验证成功
                string error = Detection.CellphoneDetction(cellphone.text);
                if (error != null)
                {
                    // Error text goes to whichever UI manager owns the current scene: LoginMgr in
                    // the Login scene, Menu anywhere else.
                    if (Application.loadedLevelName == "Login")
                    {
                        LoginMgr._instance.Message(error);
                    }
                    else {
                        Menu._instance.ShowMessage(error);
                    }
                    return;
                }
                BoundMess(cellphone.text, boundAndGet);
                break;
            case "CellphoneInput":
                // The keyboard is enabled before InputType is called; enabling resets it to plain
                // mode and records the selected field, and false keeps it in digit (non-password)
                // mode.
                keybd.SetActive(true);
                keybd.GetComponent<TweenPosition>().PlayForward();
                keybd.GetComponent<Keyboard>().InputType(false);
                break;
        }
    }

    /// <summary>
    /// Saves the number into the shared account before posting, then sends action 3 with the
    /// account uid and that number to GetUserInfo, starting the POST as a coroutine owned by this
    /// object.
    /// </summary>
    private void BoundMess(string phone, bool boudAndGet) {
        GlobalConst.account.phoneNr = phone;
        if (boudAndGet == true) {
            //如果是绑定手机
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("action", "3");
            dic.Add("uid", GlobalConst.account.uid);
            dic.Add("phone", GlobalConst.account.phoneNr);
            StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "GetUserInfo", dic));
        }
        else {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("action", "3");
            dic.Add("uid", GlobalConst.account.uid);
            dic.Add("phone", GlobalConst.account.phoneNr);
            StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "GetUserInfo", dic));
        }
    }

    /// <summary>
    /// Handles a JSON reply. An empty or null string, or an object without a success key, ends
    /// silently. Otherwise a success of True or true shows the sent message and any other value
    /// shows the failure message. In both cases the Verify layer is opened next: for example,
    /// {"success":false} still leads to Verify after the failure text.
    /// </summary>
    private void Request(string result)
    {
        if (result == string.Empty || result == null) {
            return; 
        }
        JsonData messageType = JsonMapper.ToObject(result);
        IDictionary dic = messageType;
        if (dic == null) {
            return;
        }
        if (dic.Contains("success")) {
            if (messageType["success"].ToString() == "True" || messageType["success"].ToString() == "true")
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
            else {
                if (boundAndGet == true)
                {
                    Menu._instance.ShowMessage("验证码发送失败！");
                }
                else
                {
                    LoginMgr._instance.Message("验证码发送失败！");
                }
            }
            if (boundAndGet == true)
            {
                Verify.boundAndGet = true;
                Menu._instance.ShowScene(Menu.UIType.Verify, Menu.UIType.Bound);
            }
            else
            {
                Verify.boundAndGet = false;
                LoginMgr._instance.ShowLayer(LoginMgr.UIType.Verify, LoginMgr.UIType.Bound);
            }
        }
    }
}
