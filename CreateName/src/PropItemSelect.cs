/*
 * Runs the pre-match experience-card picker. On enable it shows the owned card counts from
 * GlobalConst.PropItem, resets the shared GlobalConst.proptype request to no card, moves focus to
 * the best available card and starts a 15-second countdown. Card buttons go through Reduce, which
 * toggles a selection marker and decides whether the chosen ExpType is kept. StartGame runs from
 * the Start or GoGame buttons or when the countdown reaches zero; it turns the chosen ExpType into
 * a protocol prop type, lowers the local count and sends a rematch selection or a match-entry
 * request before switching scenes. GlobalConst.isPKAgain picks that path and also the
 * back-navigation rules.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.charge;
using System.Threading;

public class PropItemSelect : MonoBehaviour
{
    /// <summary>
    /// Name of the last button that acted; OnClickEvent ignores a repeat press with the same name
    /// until OnEnable clears it.
    /// </summary>
    private string keyDown = string.Empty;
    GameObject disableSprite;
    bool disable = false;
    UISprite selectItem;
    public GameObject NoCard;
    int time = 15;
    UILabel timer;
    /// <summary>
    /// 技能卡计时线程
    /// </summary>
    private TimerThread skillTimerThread = new TimerThread();
    /// <summary>
    /// Created on each pause during a rematch to run skillTimerThread.SkillCardTimeThread.
    /// </summary>
    private System.Threading.Thread newThrd;
    private bool isBackground;
    void Awake()
    {
        selectItem = transform.Find("SelectItem").GetComponent<UISprite>();
        timer = transform.Find("Timer").GetComponent<UILabel>();
    }
    void OnEnable()
    {
        // Reset here so a reopened panel counts a full 15 seconds again.
        time = 15;
        timer.text = time.ToString();
        SetItenInfo(GlobalConst.PropItem);
        // Starting each visit with NoType and NoCald means StartGame sends NOT_SELECT unless a
        // card click later sets exptype.
        GlobalConst.proptype = new SubmitUsedPropMsg()
        {
            uid = GlobalConst.account.uid,
            rytype = GameProtocol.RyType.NoType,
            exptype = GameProtocol.ExpType.NoCald
        };
        StartCoroutine(DelaySelected());
        StartCoroutine(Timer());
        isBackground = false;
        Menu._instance.StopLoading();
        keyDown = string.Empty;
    }
    /// <summary>
    /// 倒计时
    /// </summary>
    /// <returns></returns>
    IEnumerator Timer()
    {
        // One tick per second: from 15 the label shows 14, 13 and so on, and on the 15th tick it
        // reaches 0 and StartGame runs with whatever card is selected; yield break makes that
        // happen once.
        while (true)
        {
            yield return new WaitForSeconds(1f);
            time--;
            timer.text = time.ToString();
            if (time == 0)
            {
                StartGame();
                yield break;
            }
        }
    }
    void OnDisable()
    {
        // Hides the marker so the next opening starts with no card visibly chosen.
        selectItem.enabled = false;
    }
    IEnumerator DelaySelected()
    {
        Music.isFirstSelect = true;
        // The 0.3 s wait lets the panel appear before controller focus is moved.
        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = MaxProp();
        yield return 0;
    }
    /// <summary>
    /// Picks the initial focus as the highest card with a positive count, checked in the order
    /// Item3, Item2, Item1_5, Item1_2. With counts low 0, mid 2, high 5 and highest 0 it returns
    /// Item2. With no cards it opens the NoCard panel and focuses GoShopping, except in a rematch,
    /// where it focuses Start.
    /// </summary>
    GameObject MaxProp()
    {
        GameObject gb;
        if (GlobalConst.PropItem.xpHighestCard > 0)
        {
           gb = transform.Find("Item3").gameObject;
        }
        else if (GlobalConst.PropItem.xpHighCard > 0)
        {
               gb = transform.Find("Item2").gameObject;
        }
        else if (GlobalConst.PropItem.xpMidCard > 0)
        {
            gb = transform.Find("Item1_5").gameObject;
        }
        else if (GlobalConst.PropItem.xpLowCard > 0)
        {
            gb = transform.Find("Item1_2").gameObject;
        }
        else
        {
            if (!GlobalConst.isPKAgain)
            {
                NoCard.gameObject.SetActive(true);
                gb = NoCard.transform.Find("GoShopping").gameObject;
            }
            else
            {
                gb = transform.Find("Start").gameObject;
            }
        }
        return gb;
    }
    /// <summary>
    /// Back is refused in a rematch, and DelaySelected runs again to restore focus; otherwise the
    /// NoCard panel is hidden if shown and the scene returns to SelectLevel.
    /// </summary>
    public void CloseDown()
    {

        Music._instance.OnBack();
        if (GlobalConst.isPKAgain)
        {
            Menu._instance.ShowMessage("再次挑战不允许返回!");
            StartCoroutine(DelaySelected());
        }
        else
        {
            if (NoCard.gameObject.activeSelf)
            {
                NoCard.gameObject.SetActive(false);
            }
            Menu._instance.ShowScene(Menu.UIType.SelectLevel, Menu.UIType.Prop);
        }
    }
    public void OnClickEvent()
    {
        if (UIButton.current.name == keyDown)
        {
            return;
        }
        switch (UIButton.current.name)
        {
            case "Item1_2":
                // When Reduce returns false (no cards, or a second click on the selected card),
                // exptype goes back to NoCald, so a second click unselects the card.
                GlobalConst.proptype.exptype = Reduce(UIButton.current.transform) ? GameProtocol.ExpType.Exp1_2 : GameProtocol.ExpType.NoCald;
                break;
            case "Item1_5":
                GlobalConst.proptype.exptype = Reduce(UIButton.current.transform) ? GameProtocol.ExpType.Exp1_5 : GameProtocol.ExpType.NoCald;
                break;
            case "Item2":
                GlobalConst.proptype.exptype = Reduce(UIButton.current.transform) ? GameProtocol.ExpType.Exp2 : GameProtocol.ExpType.NoCald;
                break;
            case "Item3":
                GlobalConst.proptype.exptype = Reduce(UIButton.current.transform) ? GameProtocol.ExpType.Exp3 : GameProtocol.ExpType.NoCald;
                break;
            //返回
            case "Close":
                Debug.Log("Back");
                if (GlobalConst.isPKAgain)
                {
                    Menu._instance.ShowMessage("再次挑战不允许返回!");
                }
                else
                {
                    // The lock is set only when navigation happens, so in a rematch Close stays
                    // usable.
                    keyDown = UIButton.current.name;
                    Menu._instance.ShowScene(Menu.UIType.SelectLevel, Menu.UIType.Prop);
                }
                break;
            //開始挑戰
            case "GoGame":
            case "Start":
                // Recording the name blocks a second Start or GoGame press from sending the
                // request twice.
                keyDown = UIButton.current.name;
                StartGame();
                break;
            case "GoShopping":
                NoCard.gameObject.SetActive(false);
                GlobalConst.shoppingType = 1;
                Menu._instance.ShowScene(Menu.UIType.Shopping, Menu.UIType.Prop);
                break;
        }
        Music._instance.OnClick();
    }
    /// <summary>
    /// Validates and toggles a card choice from the count label under the button and the marker
    /// position. A count of 0 or less shows a message, hides the marker and returns false. If the
    /// marker is shown at this item's x + 62, the click turns it off and returns false. Otherwise
    /// the marker moves to (x + 62, y + 64), so an item at (100, -20) puts it at (162, 44); focus
    /// then jumps to Start and the method returns true.
    /// </summary>
    bool Reduce(Transform transform)
    {
        UILabel label = transform.Find("Number").GetComponent<UILabel>();
        // Parses the count that SetItenInfo last wrote into the label, so the check uses the
        // values shown at enable time.
        if (int.Parse(label.text) <= 0)
        {
            Menu._instance.ShowMessage("经验卡数量不足！");
            selectItem.enabled = false;
            return false;
        }
        if (selectItem.enabled)
        {
            if (selectItem.transform.localPosition.x == transform.localPosition.x + 62)
            {
                selectItem.enabled = false;
                return false;
            }
        }
        selectItem.enabled = true;
        selectItem.transform.localPosition = new Vector3(transform.localPosition.x + 62, transform.localPosition.y + 64, 0);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        // base.transform is needed because the parameter named transform hides the component's own
        // transform.
        UICamera.selectedObject = base.transform.Find("Start").gameObject;
        return true;
    }
    /// <summary>
    /// Writes each card count into its button's Number label; Reduce later parses these labels with
    /// int.Parse, so they must hold plain integers.
    /// </summary>
    public void SetItenInfo(OwnedPropsDTO item)
    {
        transform.Find("Item1_2/Number").GetComponent<UILabel>().text = item.xpLowCard.ToString();
        transform.Find("Item1_5/Number").GetComponent<UILabel>().text = item.xpMidCard.ToString();
        transform.Find("Item2/Number").GetComponent<UILabel>().text = item.xpHighCard.ToString();
        transform.Find("Item3/Number").GetComponent<UILabel>().text = item.xpHighestCard.ToString();
    }
    /// <summary>
    /// 開始挑戰
    /// </summary>
    void StartGame()
    {
        if (NoCard.gameObject.activeSelf)
        {
            NoCard.gameObject.SetActive(false);
        }
        GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE propType;
        // Maps the chosen ExpType to the protocol value and takes one card off the local count,
        // and the > 0 checks keep counts from going negative. NoCald and any other value send
        // NOT_SELECT and leave the counts unchanged.
        switch (GlobalConst.proptype.exptype)
        {
            case GameProtocol.ExpType.Exp1_2:
                propType = GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.EXP_12;
                if (GlobalConst.PropItem.xpLowCard > 0)
                {
                    GlobalConst.PropItem.xpLowCard--;
                }
                break;
            case GameProtocol.ExpType.Exp1_5:
                propType = GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.EXP_15;
                if (GlobalConst.PropItem.xpMidCard > 0)
                {
                    GlobalConst.PropItem.xpMidCard--;
                }
                break;
            case GameProtocol.ExpType.Exp2:
                propType = GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.EXP_20;
                if (GlobalConst.PropItem.xpHighCard > 0)
                {
                    GlobalConst.PropItem.xpHighCard--;
                }
                break;
            case GameProtocol.ExpType.Exp3:
                propType = GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.EXP_30;
                if (GlobalConst.PropItem.xpHighestCard > 0)
                {
                    GlobalConst.PropItem.xpHighestCard--;
                }
                break;
            case GameProtocol.ExpType.NoCald:
            default:
                propType = GameProtocol.OpCode.BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT;
                break;
        }
        // In a rematch the call key and opcode depend on GlobalConst.playerType; the selection is
        // sent directly and PlayerBattle is shown.
        if (GlobalConst.isPKAgain)//再次挑战
        {
            byte CallOpKey = 0;
            int OpKey = 0;
            //切磋
            switch (GlobalConst.playerType)
            {
                //雙方互相同意
                case PlayerType.Player:
                    CallOpKey = 4;
                    OpKey = FightProtocol.PK_AGAIN_SELECT_ExpCard_TYPE;
                    break;
                //通过挑战NPC
                case PlayerType.Boss:
                    CallOpKey = 6;
                    OpKey = FightLordProtocol.PK_AGAIN_SELECT_ExpCard_TYPE;
                    break;
                //与电脑模拟挑战
                case PlayerType.AI:
                    CallOpKey = 7;
                    OpKey = FightRobotProtocol.PK_AGAIN_SELECT_ExpCard_TYPE;
                    break;
            }
            PhotonConnect.GetInstance.MessageSend(CallOpKey, (byte)GlobalConst.school, OpKey, propType);
            Menu._instance.ShowScene(Menu.UIType.PlayerBattle, Menu.UIType.Prop);
        }
        else
        {
            // For a normal match the stored gold, score and experience rates go into a
            // BeforeMatchDTO with the card type and are sent with MatchProtocol.ENTER_CREQ before
            // FindPlayer is shown.
            GameProtocol.dto.fight.BeforeMatchDTO dto = new GameProtocol.dto.fight.BeforeMatchDTO();
            dto.goldRate = GlobalConst.goldRate;
            dto.scoreAddUpRate = GlobalConst.scoreRate;
            dto.winExpAddUpRate = GlobalConst.winExpUp;
            dto.loseExpAddUpRate = GlobalConst.loseExpUp;
            dto.expCardType = propType;
            Debug.Log(dto.goldRate + " " + dto.scoreAddUpRate + " " + dto.winExpAddUpRate + " " + dto.loseExpAddUpRate);
            PhotonConnect.GetInstance.MessageSend(2, (byte)GlobalConst.school, MatchProtocol.ENTER_CREQ, dto);
            Menu._instance.ShowScene(Menu.UIType.FindPlayer, Menu.UIType.Prop);
        }
    }
    /// <summary>
    /// When the app pauses during a rematch, a new thread runs SkillCardTimeThread with
    /// skillCardWaitTime set to 15; when it resumes, skillTimerThread.skillCardTime is stopped.
    /// isBackground follows both transitions.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (GlobalConst.isPKAgain)
            {
                skillTimerThread.skillCardWaitTime = 15;
                newThrd = new Thread(skillTimerThread.SkillCardTimeThread);
                newThrd.Start();
            }
            isBackground = true;
        }
        else
        {
            skillTimerThread.skillCardTime.Stop();
            isBackground = false;
        }

    }
}
