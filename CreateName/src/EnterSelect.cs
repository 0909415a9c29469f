/*
 * Runs the first login screen. UserButton or TouristrButton starts a coroutine that asks NetIO to
 * connect and then polls PhotonConnect until it connects or times out; on connection it calls
 * LoginMgr.EnterMainMenu with false for a user or true for a tourist. keyDown remembers the last
 * clicked button name, so repeat clicks are dropped until a flow ends or is cancelled. opponent is
 * a quit dialog that CloseDown toggles and that the YES and NO buttons answer.
 */
using UnityEngine;
using System.Collections;

public class EnterSelect : MonoBehaviour {
    private UIButton touristrButton;
    private UIButton userButton;
    public GameObject opponent;

    /// <summary>
    /// Counts polling ticks; reset on enable and on timeout but not on success.
    /// </summary>
    private int waitTime = 0;

    /// <summary>
    /// Emptied on enable, on NO, and at either end of a connection attempt, which re-arms the
    /// button that started it.
    /// </summary>
    private string keyDown = string.Empty;
    private void Awake()
    {
        touristrButton = transform.Find("TouristrButton").GetComponent<UIButton>();
        userButton = transform.Find("UserButton").GetComponent<UIButton>();
    }

    private void OnEnable()
    {
        StartCoroutine(DelaySelected(userButton.gameObject));
        Music.isFirstSelect = true;
        keyDown = string.Empty;
        waitTime = 0;
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void CloseDown()
    {
        // The back sound plays on every close or reopen of the quit dialog, before the toggle.
        Music._instance.OnBack();
        if (opponent.activeSelf)
        {
            opponent.SetActive(false);
            StartCoroutine(DelaySelected(userButton.gameObject));
        }
        else
        {
            opponent.SetActive(true);
            StartCoroutine(DelaySelected(opponent.transform.Find("YES").gameObject));
        }
    }
    public void OnClickEvent() {
        // A repeated click on the same button returns before the click sound as well.
        if (UIButton.current.name == keyDown)
        {
            return;
        }
        keyDown = UIButton.current.name;
        switch (UIButton.current.name)
        {
            case "UserButton":
                // Only the user path fades the panel and starts the loading spinner; the tourist
                // path connects without them.
                StartCoroutine(StartConnect(0));
                //发送登陆请求，进入启动监听线程
                gameObject.GetComponent<TweenAlpha>().PlayForward();        //渐变出现
                LoginMgr._instance.loading.SetActive(true);
                Loading loading = LoginMgr._instance.loading.GetComponent<Loading>();
                loading.LoadingFrame();
                break;

            case "TouristrButton":
                StartCoroutine(StartConnect(1));
                break;

            case "YES":
                Debug.Log("Application Quit");
                Application.Quit();
                break;
            case "NO":
                opponent.SetActive(false);
                keyDown = string.Empty;
                StartCoroutine(DelaySelected(userButton.gameObject));
                break;
        }

        Music._instance.OnClick();
    }

    /// <summary>
    /// Both branches are identical except for the flag passed to EnterMainMenu. Each tick waits at
    /// least 0.01 s, so the 2000-tick limit means about 20 s or more. On timeout the fade is
    /// reversed, the spinner hidden and keyDown cleared so the user can retry.
    /// </summary>
    private IEnumerator StartConnect(int userType) {
        if (userType == 0)
        {
            if (!PhotonConnect.GetInstance.isConnected) {
                NetIO.Instance.Connect();
            }
            while (true)
            {
                yield return new WaitForSeconds(0.01f);
                waitTime++;
                if (PhotonConnect.GetInstance.isConnected == true)
                {
                    LoginMgr._instance.EnterMainMenu(false);
                    LoginMgr._instance.loading.SetActive(false);
                    keyDown = string.Empty;
                    yield break;
                }
                if (waitTime > 2000)
                {
                    waitTime = 0;
                    gameObject.GetComponent<TweenAlpha>().PlayReverse();
                    LoginMgr._instance.loading.SetActive(false);
                    keyDown = string.Empty;
                    yield break;
                }
            }
        }
        else {
            if (!PhotonConnect.GetInstance.isConnected) {
                NetIO.Instance.Connect();
            }
            while (true)
            {
                yield return new WaitForSeconds(0.01f);
                waitTime++;
                if (PhotonConnect.GetInstance.isConnected == true)
                {
                    LoginMgr._instance.EnterMainMenu(true);
                    LoginMgr._instance.loading.SetActive(false);
                    keyDown = string.Empty;
                    yield break;
                }
                if (waitTime > 2000)
                {
                    waitTime = 0;
                    gameObject.GetComponent<TweenAlpha>().PlayReverse();
                    LoginMgr._instance.loading.SetActive(false);
                    keyDown = string.Empty;
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// The parameter hides the component's own gameObject; it names the object to focus after the
    /// 0.3 s settle delay.
    /// </summary>
    private IEnumerator DelaySelected(GameObject gameObject)
    {
        Music.isFirstSelect = true;

        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = gameObject;
        yield return 0;
    }
}
