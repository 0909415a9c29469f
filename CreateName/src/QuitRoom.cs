/*
 * Shows a confirmation panel for quitting a room mid-game. On enable it hides the sibling BG
 * object, shows the gold penalty held in the static mScore, and gives controller focus to YES
 * after half a second. OnClickEvent handles the buttons. YES sends a quit request matching
 * GlobalConst.playerType, returns to level select and deducts the penalty. NO brings BG back and
 * focuses BG/TitleTwo. CloseDown does the same restore after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using GameProtocol;

/// <summary>
/// 退出房间确认界面控制脚本
/// </summary>
public class QuitRoom : MonoBehaviour
{
    /// <summary>
    /// 背景Sprite
    /// </summary>
    private UISprite bg;
    /// <summary>
    /// Static, so every instance shares it. It fills the prompt text and is subtracted from
    /// GlobalConst.goldTotal when YES is confirmed.
    /// </summary>
    public static int mScore = 0;

    /// <summary>
    /// 键值
    /// </summary>
    private string keyDown = string.Empty;

    /// <summary>
    /// 初始化界面数据，当界面启用时执行
    /// </summary>
    void OnEnable()
    {
        // Clearing the last pressed name lets either button work again each time the panel is
        // reopened.
        keyDown = string.Empty;
        StartCoroutine(DelaySelected());
        transform.parent.Find("BG").gameObject.SetActive(false);
        transform.Find("bg/Label").GetComponent<UILabel>().text = "现在退出你将被扣除\n" + mScore + "金币\n请确认是否退出";
    }

    IEnumerator DelaySelected()
    {
        Music.isFirstSelect = true;
        // Focus is set only after this half-second wait, so YES becomes selected once the panel is
        // already showing.
        yield return new WaitForSeconds(.5f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = transform.Find("YES").gameObject;
        yield return 0;
    }
    /// <summary>
    /// 按钮点击监听函数
    /// </summary>
    public void OnClickEvent()
    {
        // A second click on the same button is ignored until the panel is re-enabled, so YES
        // cannot send the quit messages twice.
        if (keyDown == UIButton.current.name)
        {
            return;
        }

        switch (UIButton.current.name)
        {
            case "YES":
                keyDown = UIButton.current.name;

                // Each player type sends its own first argument (4, 6 or 7) and protocol constant,
                // followed by the same unlock request. Any other type sends nothing but still
                // leaves the panel.
                switch (GlobalConst.playerType)
                {
                    case PlayerType.Player:
                        PhotonConnect.GetInstance.MessageSend(4, (byte)GlobalConst.school, FightProtocol.NORMAL_GAMING_QUITROOM_OK_CREQ, null);
                        PhotonConnect.GetInstance.MessageSend(1, 0, UserProtocol.UNLOCK_INFO_CREQ, null);
                        break;
                    case PlayerType.Boss:
                        PhotonConnect.GetInstance.MessageSend(6, (byte)GlobalConst.school, FightLordProtocol.NORMAL_GAMING_QUITROOM_OK_CREQ, null);
                        PhotonConnect.GetInstance.MessageSend(1, 0, UserProtocol.UNLOCK_INFO_CREQ, null);
                        break;
                    case PlayerType.AI:
                        PhotonConnect.GetInstance.MessageSend(7, (byte)GlobalConst.school, FightRobotProtocol.NORMAL_GAMING_QUITROOM_OK_CREQ, null);
                        PhotonConnect.GetInstance.MessageSend(1, 0, UserProtocol.UNLOCK_INFO_CREQ, null);
                        break;
                }

                Menu._instance.ShowLayer(this.GetComponent<TweenAlpha>(), false);
                Menu._instance.ShowScene(Menu.UIType.SelectLevel, Menu.UIType.PlayerBattle);
                Menu._instance.StartLoading();

                GlobalConst.isNeedShowNoProp = true;
                GlobalConst.isPKAgain = false;
                // Deducted locally as well; for example, a goldTotal of 1000 with mScore 50
                // becomes 950.
                GlobalConst.goldTotal -= mScore;

                break;
            case "NO":
                keyDown = UIButton.current.name;

                transform.parent.Find("BG").gameObject.SetActive(true);
                UICamera.currentScheme = UICamera.ControlScheme.Controller;
                UICamera.selectedObject = transform.parent.Find("BG/TitleTwo").gameObject;
                Menu._instance.ShowLayer(this.GetComponent<TweenAlpha>(), false);
                break;
        }

        Music._instance.OnClick();
    }

    /// <summary>
    /// 当界面关闭时执行
    /// </summary>
    protected virtual void CloseDown()
    {
        Music._instance.OnBack();
        Menu._instance.ShowLayer(this.GetComponent<TweenAlpha>(), false);
        StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        transform.parent.Find("BG").gameObject.SetActive(true);
        // Waits about one frame after reactivating BG before moving selection to TitleTwo.
        yield return new WaitForSeconds(Time.deltaTime);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = transform.parent.Find("BG/TitleTwo").gameObject;
    }
}
