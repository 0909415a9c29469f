/*
 * Runs a panel with two SelectButton options and an "Apply" sub-panel that fades in showing a rule
 * text, a fee and an applicant count. Awake caches child components by hierarchy path. While the
 * panel is enabled, it listens for the "ApplyNumber" event, and Apply displays that event's value.
 * OnClickEvent picks the explanation text from the selected option and, when the apply button is
 * the selected object, charges the fee from GlobalConst.goldTotal. CloseDown fades out the
 * sub-panel if it is open, otherwise the whole panel.
 */
using UnityEngine;

public class GamePattern : MonoBehaviour
{
    private SelectButton huntsman;
    private SelectButton highLadder;
    private UILabel explainLabel;
    private UILabel goldLabel;
    private UILabel applyNumber;
    private UIButton applyButton;
    private TweenAlpha apply;

    private TweenAlpha myAlpha;

    /// <summary>
    /// The fee is both shown in goldLabel and deducted: with goldTotal 1500 a paid apply leaves
    /// 500, while with 800 nothing changes.
    /// </summary>
    private int applyGold = 1000;

    private string character;
    private string character1 = "天梯排名是指任一个玩家加入游戏后需要和其他玩家对战50场，累计排名50场的分数后进行排名，只有获胜的场次才能累计分数，比赛中的玩家无法使用道具和技能，周日上午10点开始，晚上八点结束，之后按区间给出奖励";
    private string character2 = "天梯排名是指任一个玩家加入游戏后需要和其他玩家对战50场，累计排名50场的分数后进行排名，只有获胜的场次才能累计分数，比赛中的玩家无法使用道具和技能，周日上午10点开始，晚上八点结束，之后按区间给出奖励";
    private GameObject closeGame;


    void Awake()
    {
        myAlpha = GetComponent<TweenAlpha>();

        huntsman = transform.Find("Huntsman").GetComponent<SelectButton>();
        highLadder = transform.Find("HighLadder").GetComponent<SelectButton>();

        explainLabel = transform.Find("ExplainLabel").GetComponent<UILabel>();
        goldLabel = transform.Find("Apply/GoldBg/GoldLabel").GetComponent<UILabel>();
        applyNumber = transform.Find("Apply/ApplyNumber").GetComponent<UILabel>();
        applyButton = transform.Find("Apply/ApplyButton").GetComponent<UIButton>();
        apply = transform.Find("Apply").GetComponent<TweenAlpha>();
    }

    void OnEnable()
    {
        // The listener is removed in OnDisable with the same method, so a disabled panel is not
        // updated by the event.
        EventDispatcher.Instance().RegistEventListener("ApplyNumber", ApplyNumber);
    }

    void OnDisable()
    {
        EventDispatcher.Instance().UnregistEventListener("ApplyNumber", ApplyNumber);
    }

    private void OnClickEvent()
    {
        // If both options report selected, huntsman wins; if neither does, character keeps its
        // earlier value, which Apply copies into explainLabel.
        if (huntsman.isSelect)
        {
            character = character1;
        }
        else if (highLadder.isSelect)
        {
            character = character2;
        }
        if (UICamera.selectedObject.gameObject == applyButton.gameObject)
        {
            if (GlobalConst.goldTotal < applyGold)
            {
                return;
            }
            GlobalConst.goldTotal -= applyGold;
        }
    }

    private void CloseDown()
    {
        if (apply.gameObject.activeSelf)
        {
            apply.PlayReverse();
            closeGame = apply.gameObject;
            // The 0.3 s delay lets the reverse tween play before ApplyColse, found by this exact
            // name, deactivates whichever object closeGame holds.
            Invoke("ApplyColse", 0.3f);
        }
        else
        {
            myAlpha.PlayReverse();
            closeGame = gameObject;
            Invoke("ApplyColse", 0.3f);
        }

    }

    public void ApplyNumber(EventBase eb)
    {
        Apply((int)eb.eventValue);
    }

    private void Apply(int number)
    {
        apply.gameObject.SetActive(true);
        apply.PlayForward();
        explainLabel.text = character;
        goldLabel.text = applyGold.ToString();
        // For example, a count of 12 gives "已有12人报名".
        applyNumber.text = "已有" + number.ToString() + "人报名";
    }

    private void ApplyColse()
    {
        closeGame.SetActive(false);
    }
}
