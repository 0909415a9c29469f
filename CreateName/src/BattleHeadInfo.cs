/*
 * Fills a battle HUD panel with one player's head sprite, honor title, level and name, and
 * animates a score progress bar. Each child widget is looked up by path under this transform on
 * first access and then cached. SetInfo picks the data source by the GameObject's name and empties
 * the bar. SetVertical stores a normalized target that Update eases the fill toward each frame.
 * ShowProg fades the bar in or out, and ProgressTwinkle flashes it as a coroutine.
 */
using UnityEngine;
using System.Collections;

public class BattleHeadInfo : MonoBehaviour
{
    /// <summary>
    /// Like the properties below, the getter finds its child only while the field is null; if that
    /// path is absent, transform.Find returns null and GetComponent throws.
    /// </summary>
    private UISprite head;
    public UISprite Head
    {
        get
        {
            if (head == null)
            {
                head = transform.Find("Head").GetComponent<UISprite>();
            }
            return head;
        }
        set
        {
            head = value;
        }
    }

    private UILabel title;
    public UILabel Title
    {
        get
        {
            if (title == null)
            {
                title = transform.Find("Title").GetComponent<UILabel>();
            }
            return title;
        }
        set
        {
            title = value;
        }
    }

    private UILabel level;
    public UILabel Level
    {
        get
        {
            if (level == null)
            {
                level = transform.Find("LevelLabel").GetComponent<UILabel>();
            }
            return level;
        }
        set
        {
            level = value;
        }
    }

    private UILabel name;
    public UILabel Name
    {
        get
        {
            if (name == null)
            {
                name = transform.Find("Name").GetComponent<UILabel>();
            }
            return name;
        }
        set
        {
            name = value;
        }
    }

    private UISprite progress;
    public UISprite Progress
    {
        get
        {
            if (progress == null)
            {
                progress = transform.Find("ProgressBar/Progress").GetComponent<UISprite>();
            }
            return progress;
        }
        set
        {
            progress = value;
        }
    }

    private UILabel progressLabel;
    public UILabel ProgressLabel
    {
        get
        {
            if (progressLabel == null)
            {
                progressLabel = transform.Find("ProgressBar/ProgressLabel").GetComponent<UILabel>();
            }
            return progressLabel;
        }
        set
        {
            progressLabel = value;
        }
    }

    private TweenAlpha showProg;
    public TweenAlpha ProgressBar
    {
        get
        {
            if (showProg == null)
            {
                showProg = transform.Find("ProgressBar").GetComponent<TweenAlpha>();
            }
            return showProg;
        }
        set
        {
            showProg = value;
        }
    }

    void Awake()
    {
        SetInfo();
    }

    public void SetInfo()
    {
        // Only a panel named PlayerInfoTwo shows the battle opponent's DTO; every other panel
        // shows the local account. Both branches write GlobalConst.nowLevel, so whichever panel
        // runs SetInfo last decides it.
        if (transform.name == "PlayerInfoTwo")
        {
            GameProtocol.dto.PlayerInfoDTO dto = GlobalConst.buttlePlayerinfo;

            Head.spriteName = dto.headid.ToString();
            Title.text = dto.honor_name;    
            Level.text = dto.level.ToString();
            Name.text = dto.name.ToString();
            GlobalConst.nowLevel = dto.level;
        }
        else
        {
            Head.spriteName = GlobalConst.account.headid.ToString();
            Title.text = GlobalConst.account.honor_name;
            Level.text = GlobalConst.account.level.ToString();
            Name.text = GlobalConst.account.name;
            GlobalConst.nowLevel = GlobalConst.account.level;
        }

        // The fill is set to zero directly instead of easing down through Update.
        vertical = 0;
        Progress.fillAmount = vertical;
        ProgressLabel.text = vertical.ToString();
    }

    float vertical = 0;
    public void SetVertical(float score, bool isTwo)
    {
        float scoreRate = isTwo? GlobalConst.buttlePlayerinfo.scoreAddUp : GlobalConst.scoreRate;
        // Example: a rate of 0.5 and boutCount 2 give 200 * 1.5 * 3 = 900, so a score of 450 makes
        // a target of 0.5.
        float max = 200 * (1 + scoreRate) * (GlobalConst.boutCount + 1);

        vertical = (score == 0) ? 0 : score / max; //归一化

        // The label shows the raw score truncated toward zero, not the normalized ratio.
        ProgressLabel.text = ((int)score).ToString();
    }

    public void ShowProg(bool show)
    {
        if (show)
        {
            ProgressBar.gameObject.SetActive(true);
            ProgressBar.PlayForward();
        }
        else
        {
            ProgressBar.PlayReverse();
            // The bar stays active while the reverse tween plays, and Close deactivates it 0.3
            // seconds later.
            Invoke("Close", 0.3f);
        }
    }

    void Close()
    {
        showProg.gameObject.SetActive(false);
    }

    float now = 0;

    void Update()
    {
        // now holds the last target the fill settled on, so nothing runs until SetVertical or
        // SetInfo changes vertical.
        if (now == vertical) return;

        Progress.color = new Color(0, 1, 0);
        // Each frame closes a 2 * deltaTime share of the remaining gap, about 3% at 60 fps, with
        // the bar tinted green while it moves.
        Progress.fillAmount = Mathf.Lerp(Progress.fillAmount, vertical, 2f * Time.deltaTime);
        // A falling target makes this difference negative, so the fill snaps to it on the first
        // frame.
        if ((vertical - Progress.fillAmount) <= 0.01f)
        {
            Progress.fillAmount = vertical;
            now = vertical;
            Progress.color = new Color(1, 1, 1);
        }
    }

    /// <summary>
    /// Must be started with StartCoroutine; it turns the bar and its parent sprite red, then white,
    /// three times at 0.25 second steps, about 1.5 seconds in all.
    /// </summary>
    public IEnumerator ProgressTwinkle()
    {
        for (int i = 0; i < 3; i++ )
        {
            Progress.color = new Color(1, 0, 0);
            Progress.transform.parent.GetComponent<UISprite>().color = new Color(1, 0, 0);
            yield return new WaitForSeconds(0.25f);
            Progress.color = new Color(1, 1, 1);
            Progress.transform.parent.GetComponent<UISprite>().color = new Color(1, 1, 1);
            yield return new WaitForSeconds(0.25f);
        }

    }
}
