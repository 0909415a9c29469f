/*
 * Drives a step-by-step tutorial made of UI pages held in guideUI, where a page's index equals the
 * ordinal of its GuideStep. Each frame, Update calls Guiding, which prepares the current page once
 * (text from the "Guide" JSON resource, a pulsing key hint and an arrow). Update then reads keys
 * and lets GuideScene or the arrow branches start coroutines that hide one page, show the next and
 * advance guideStep. The flags isRun, isDown and isTime are shared by all of these. A page is
 * prepared only after isRun is cleared, input is taken only while isDown is false, and the egg
 * pages use isTime to pick their countdown phase.
 */
using LitJson;
using System.Collections;
using UnityEngine;

public class Guide : MonoBehaviour 
{
    /// <summary>
    /// Must be filled in the Inspector with the 18 pages in GuideStep order; Start reads index 0
    /// and the steps reach index 17.
    /// </summary>
    public GameObject[] guideUI = new GameObject[0];
    private UISprite button;
    private UISprite guideSprite;
    private UILabel guideLabel;
    private UISprite ctrlUp;
    private UISprite ctrlDown;
    private UISprite ctrlLeft;
    private UISprite ctrlRight;
    private UISprite ctrlOk;
    private TextAsset txt;
    /// <summary>
    /// isRun is true once the current page is prepared, isDown is true while a key press is being
    /// handled, and isTime tells the egg pages whether their opening 10–8 countdown is done.
    /// </summary>
    private bool isRun = false;
    private bool isTime = false;
    private bool isDown = false;

    private GuideStep guideStep;
    /// <summary>
    /// Ordinals match guideUI indexes, and the number passed to GuideText is the ordinal plus one;
    /// for example, Timer is guideUI[5] and reads text entry 6.
    /// </summary>
    private enum GuideStep
    {
        Login,
        Challenge,
        SelectLevel,
        Prop,
        Find,
        Timer,
        TotalScore,
        Subject,
        EggFrame,
        EggFrame2,
        Win,
        Skill,
        Store,
        Acquiremoney,
        Message,
        Ranking,
        Playground,
        Exit
    }
    private enum CtrlButton
    {
        Up ,
        Down,
        Left ,
        Right,
        Ok
    }

    private void Awake()
    {
        guideStep = GuideStep.Login;
    }

    void Start()
    {
        // Loaded once here, but ReadJsonFromTXT parses the text again on every call.
        txt = Resources.Load("Guide", typeof(TextAsset)) as TextAsset;
        guideUI[0].SetActive(true);

    }

    void Guiding()
    {   
        #region
        // Guarded by isRun so each page is set up only once; SceneJump and SceneSubject clear
        // isRun when they change page. EggFrame, EggFrame2 and Win start coroutines instead of
        // setting hints directly.
        if (!isRun)
        {
            switch (guideStep)
            {
                //Login
                case GuideStep.Login:
                    GuideText("1_Login", 1);
                    GuideCtrl("1_Login", CtrlButton.Ok);
                    break;
                //Challenge
                case GuideStep.Challenge:
                    GuideText("2_Challenge", 2);
                    GuideCtrl("2_Challenge", CtrlButton.Ok);
                    GuideArrow("2_Challenge");
                    break;
                //SelectLevel
                case GuideStep.SelectLevel:
                    GuideText("3_SelectLevel", 3);
                    GuideCtrl("3_SelectLevel", CtrlButton.Ok);
                    GuideArrow("3_SelectLevel");
                    break;
                //Prop
                case GuideStep.Prop:
                    GuideText("4_Prop", 4);
                    GuideCtrl("4_Prop", CtrlButton.Ok);
                    GuideArrow("4_Prop");
                    break;
                //Find
                case GuideStep.Find:
                    GuideText("5_FindPlayer", 5);
                    GuideCtrl("5_FindPlayer", CtrlButton.Ok);
                    break;
                //Timer
                case GuideStep.Timer:
                    GuideText("6_Timer", 6);
                    GuideCtrl("6_Timer", CtrlButton.Ok);
                    GuideArrow("6_Timer");
                    break;
                //TotalScore
                case GuideStep.TotalScore:
                    GuideText("7_TotalScore", 7);
                    GuideCtrl("7_TotalScore", CtrlButton.Ok);
                    GuideArrow("7_TotalScore");
                    break;
                //Subject
                case GuideStep.Subject:
                    GuideText("8_Subject", 8);
                    GuideCtrl("8_Subject", CtrlButton.Up);
                    break;
                //EggFrame
                case GuideStep.EggFrame:
                    StartCoroutine(Timer(guideUI[8], guideUI[9], GuideStep.EggFrame2));
                    break;
                //EggFrame2
                case GuideStep.EggFrame2:
                    StartCoroutine(Timer(guideUI[9], guideUI[10], GuideStep.Win));
                    break;
                //Win
                case GuideStep.Win:
                    // Halts every coroutine on this component, including the endless hint pulses
                    // from the quiz pages, before the fireworks start.
                    StopAllCoroutines();
                    StartCoroutine(WinScene(guideUI[10], guideUI[11], GuideStep.Skill));
                    break;
                //Skill
                case GuideStep.Skill:
                    GuideText("12_Skill", 12);
                    GuideCtrl("12_Skill", CtrlButton.Ok);
                    GuideArrow("12_Skill");
                    break;
                //Store
                case GuideStep.Store:
                    GuideText("13_Store", 13);
                    GuideCtrl("13_Store", CtrlButton.Ok);
                    GuideArrow("13_Store");
                    break;
                //Acquiremoney
                case GuideStep.Acquiremoney:
                    GuideText("14_Acquiremoney", 14);
                    GuideCtrl("14_Acquiremoney", CtrlButton.Ok);
                    GuideArrow("14_Acquiremoney");
                    break;
                //Message
                case GuideStep.Message:
                    GuideText("15_Message", 15);
                    GuideCtrl("15_Message", CtrlButton.Ok);
                    GuideArrow("15_Message");
                    break;
                //Ranking
                case GuideStep.Ranking:
                    GuideText("16_Ranking", 16);
                    GuideCtrl("16_Ranking", CtrlButton.Ok);
                    GuideArrow("16_Ranking");
                    break;
                //Playground
                case GuideStep.Playground:
                    GuideText("17_Playground", 17);
                    GuideCtrl("17_Playground", CtrlButton.Ok);
                    GuideArrow("17_Playground");
                    break;
                //Exit
                case GuideStep.Exit:
                    GuideText("18_Exit", 18);
                    GuideCtrl("18_Exit", CtrlButton.Ok);
                    GuideArrow("18_Exit");
                    break;
            }
            isRun = true;
        }
        #endregion
    }

    void Update()
    {
        Guiding();

        #region
        // isDown stays set until the coroutine started for this press clears it, so a second press
        // during a page change is ignored.
        if (!isDown)
        {
            // 判断按键 OK 、Enter
            if (Input.GetKeyDown((KeyCode)10) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return))
            {
                isDown = true;
                GuideScene(KeyCode.JoystickButton0);
            }
            // 判断按键 上
            else if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // On the question page, the up key reveals the answer button, swaps the up hint
                // for an OK hint and starts the ordinary 10–0 countdown, which ends in
                // SceneSubject and the EggFrame page unless confirm cuts it short.
                if (guideStep == GuideStep.Subject)
                {
                    isDown = true;
                    guideUI[7].transform.Find("Button").gameObject.SetActive(true);
                    // Stops the endless pulse of the up hint.
                    StopAllCoroutines();
                    GuideCtrl("8_Subject", CtrlButton.Ok);
                    GuideArrow("8_Subject");
                    StartCoroutine(Timer(guideUI[7], guideUI[8], GuideStep.EggFrame));
                }
            }
            // 判断按键 下    
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {

            }
            // 判断按键 左
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                if (guideStep == GuideStep.EggFrame)
                {
                    // Accepted only once Timer has shown this page's Button, that is, after the
                    // opening countdown and the egg animation.
                    if (guideUI[8].transform.Find("Button").gameObject.activeSelf)
                    {
                        isDown = true;
                        guideUI[8].transform.Find("Button").gameObject.SetActive(false);
                        StopAllCoroutines();
                        // AnswerAnim ends by restarting Timer, which then runs its second phase
                        // because AnswerAnim sets isTime.
                        StartCoroutine(AnswerAnim(guideUI[8], guideUI[9], GuideStep.EggFrame2));
                    }
                }
            }
            // 判断按键 右
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (guideStep == GuideStep.EggFrame2)
                {
                    if (guideUI[9].transform.Find("Button").gameObject.activeSelf)
                    {
                        isDown = true;
                        guideUI[9].transform.Find("Button").gameObject.SetActive(false);
                        StopAllCoroutines();
                        StartCoroutine(AnswerAnim(guideUI[9], guideUI[10], GuideStep.Win));
                    }
                }
            }
            // 判断按键 Esc
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.LoadLevel("Menu");
            }
        }
        #endregion
    }

    void GuideScene(KeyCode keyCode)
    {
        // Plain pages advance on confirm through SceneJump; the quiz and win pages advance only
        // when their Button or Button2 is visible, otherwise isDown is cleared and the press is
        // dropped.
        switch (guideStep)
        {
            #region
            case GuideStep.Login:
                StartCoroutine(SceneJump(guideUI[0], guideUI[1], GuideStep.Challenge));
                break;

            //Challenge
            case GuideStep.Challenge:
                StartCoroutine(SceneJump(guideUI[1], guideUI[2], GuideStep.SelectLevel));
                break;

            //SelectLevel
            case GuideStep.SelectLevel:
                StartCoroutine(SceneJump(guideUI[2], guideUI[3], GuideStep.Prop));
                break;

            //Prop
            case GuideStep.Prop:
                StartCoroutine(SceneJump(guideUI[3], guideUI[4], GuideStep.Find));
                break;

            //Find
            case GuideStep.Find:
                StartCoroutine(SceneJump(guideUI[4], guideUI[5], GuideStep.Timer));
                break;

            //Timer
            case GuideStep.Timer:
                StartCoroutine(SceneJump(guideUI[5], guideUI[6], GuideStep.TotalScore));
                break;

            //TotalScore
            case GuideStep.TotalScore:
                StartCoroutine(SceneJump(guideUI[6], guideUI[7], GuideStep.Subject));
                break;

            //Subject
            case GuideStep.Subject:
                if (guideUI[7].transform.Find("Button").gameObject.activeSelf)
                {
                    // Stops the running countdown, so Timer does not start SceneSubject a second
                    // time for this page.
                    StopAllCoroutines();
                    StartCoroutine(SceneSubject(guideUI[7], guideUI[8], GuideStep.EggFrame));
                }
                else
                {
                    isDown = false;
                }
                break;

            //EggFrame
            case GuideStep.EggFrame:
                if (guideUI[8].transform.Find("Button2").gameObject.activeSelf)
                {
                    StopAllCoroutines();
                    StartCoroutine(SceneSubject(guideUI[8], guideUI[9], GuideStep.EggFrame2));
                }
                else
                {
                    isDown = false;
                }
                break;

            //EggFrame2
            case GuideStep.EggFrame2:
                if (guideUI[9].transform.Find("Button2").gameObject.activeSelf)
                {
                    StartCoroutine(SceneSubject(guideUI[9], guideUI[10], GuideStep.Win));
                }
                else
                {
                    isDown = false;
                }
                break;

            //Win
            case GuideStep.Win:
                if (guideUI[10].transform.Find("OverAndWin/Button").gameObject.activeSelf)
                {
                    StartCoroutine(SceneJump(guideUI[10], guideUI[11], GuideStep.Skill));
                }
                else
                {
                    isDown = false;
                }
                break;

            //Skill
            case GuideStep.Skill:
                StartCoroutine(SceneJump(guideUI[11], guideUI[12], GuideStep.Store));
                break;

            //Store
            case GuideStep.Store:
                StartCoroutine(SceneJump(guideUI[12], guideUI[13], GuideStep.Acquiremoney));
                break;

            //Acquiremoney
            case GuideStep.Acquiremoney:
                StartCoroutine(SceneJump(guideUI[13], guideUI[14], GuideStep.Message));
                break;

            //Message
            case GuideStep.Message:
                StartCoroutine(SceneJump(guideUI[14], guideUI[15], GuideStep.Ranking));
                break;

            //Ranking
            case GuideStep.Ranking:
                StartCoroutine(SceneJump(guideUI[15], guideUI[16], GuideStep.Playground));
                break;

            //Playground
            case GuideStep.Playground:
                StartCoroutine(SceneJump(guideUI[16], guideUI[17], GuideStep.Exit));
                break;

            //Exit
            case GuideStep.Exit:
                // isDown stays true here, so no further key is handled before the Menu scene
                // loads.
                Application.LoadLevel("Menu");
                break;

                #endregion
        }
    }

    /// <summary>
    /// Switches pages at once and resets isRun and isDown, so the next Update prepares the new page
    /// and accepts input.
    /// </summary>
    IEnumerator SceneJump(GameObject localScene, GameObject nextScene, GuideStep step)
    {
        localScene.SetActive(false);
        nextScene.SetActive(true);
        guideStep = step;
        isRun = false;
        isDown = false;
        yield return 0;
    }

    /// <summary>
    /// Subject 题目界面专属跳转
    /// </summary>
    IEnumerator SceneSubject(GameObject localScene, GameObject nextScene, GuideStep step)
    {
        // Marks the correct answer. It shows the "right" marker, turns the answer title green in
        // both normal and hover states (the first title on pages 7 and 8, the third on page 9) and
        // shows the score, then holds for 2.5 s before moving on.
        localScene.transform.Find("BG/right").gameObject.SetActive(true);
        if (localScene == guideUI[7] || localScene == guideUI[8])
        {
            localScene.transform.Find("BG/TitleOne").gameObject.GetComponent<UIButton>().defaultColor = new Color(0, 1, 0);
            localScene.transform.Find("BG/TitleOne").gameObject.GetComponent<UIButton>().hover = new Color(0, 1, 0);
        }
        else if (localScene == guideUI[9])
        {
            localScene.transform.Find("BG/TitleThree").gameObject.GetComponent<UIButton>().defaultColor = new Color(0, 1, 0);
            localScene.transform.Find("BG/TitleThree").gameObject.GetComponent<UIButton>().hover = new Color(0, 1, 0);
        }

        localScene.transform.Find("Score").gameObject.SetActive(true);
        yield return new WaitForSeconds(2.5f);

        localScene.SetActive(false);
        nextScene.SetActive(true);
        guideStep = step;
        isRun = false;
        // Clearing isTime makes the next egg page start in its opening countdown phase.
        isTime = false;
        isDown = false;
        yield return 0;
    }

    /// <summary>
    /// Branches on the page name. On the two egg pages, the first call (isTime false) shows 10, 9
    /// and 8 for one second each, then reveals Button with a left or right key hint. The second
    /// call, made by AnswerAnim, shows 8 down to 0 (nine seconds plus 0.5 s) and then calls
    /// SceneSubject. Any other page gets a single 10–0 countdown, about 11.5 s, before
    /// SceneSubject.
    /// </summary>
    IEnumerator Timer(GameObject localScene, GameObject nextScene, GuideStep step)
    {
        if (localScene.name == "9_EggFrame")
        {
            //当10～ 8开始
            if (!isTime)
            {

                for (int i = 10; i >= 8; i--)
                {
                    localScene.transform.Find("BG/TimeLabel").GetComponent<UILabel>().text = i.ToString();
                    yield return new WaitForSeconds(1f);
                }
                isTime = true;
                yield return StartCoroutine(EggAnim(localScene));
                StopAllCoroutines();
                GuideText("9_EggFrame", 9);
                GuideCtrl("9_EggFrame", CtrlButton.Left);
                localScene.transform.Find("Button").gameObject.SetActive(true);
                GuideArrow("9_EggFrame");

            }
            //当8～ 0结束
            else
            {
                for (int i = 8; i >= 0; i--)
                {
                    localScene.transform.Find("BG/TimeLabel").GetComponent<UILabel>().text = i.ToString();
                    yield return new WaitForSeconds(1f);
                }
                yield return new WaitForSeconds(0.5f);
                isTime = false;
                StartCoroutine(SceneSubject(localScene, nextScene, step));
            }
        }
        else if (localScene.name == "10_EggFrame2")
        {
            //当10～ 8开始
            if (!isTime)
            {

                for (int i = 10; i >= 8; i--)
                {
                    localScene.transform.Find("BG/TimeLabel").GetComponent<UILabel>().text = i.ToString();
                    yield return new WaitForSeconds(1f);
                }
                StopAllCoroutines();
                GuideText("10_EggFrame2", 10);
                GuideCtrl("10_EggFrame2", CtrlButton.Right);
                localScene.transform.Find("Button").gameObject.SetActive(true);
                GuideArrow("10_EggFrame2");

                isTime = true;

            }
            //当8～ 0结束
            else
            {
                for (int i = 8; i >= 0; i--)
                {
                    localScene.transform.Find("BG/TimeLabel").GetComponent<UILabel>().text = i.ToString();
                    yield return new WaitForSeconds(1f);
                }
                yield return new WaitForSeconds(0.5f);
                isTime = false;
                StartCoroutine(SceneSubject(localScene, nextScene, step));
            }
        }
        else
        {
            // Lets the confirm key be taken during this countdown, so GuideScene can end it early.
            isDown = false;
            for (int i = 10; i >= 0; i--)
            {
                localScene.transform.Find("BG/TimeLabel").GetComponent<UILabel>().text = i.ToString();
                yield return new WaitForSeconds(1f);
            }
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(SceneSubject(localScene, nextScene, step));
        }
    }

    IEnumerator EggAnim(GameObject localScene)
    {
        // Waits the length of the legacy Animation clip, then steps through sprites broken0 to
        // broken31 at 0.1 s each, about 3.4 s with the extra pauses.
        GameObject eggAnim = localScene.transform.Find("EggAnim/EggAnim").gameObject;
        UISprite eggBreak = localScene.transform.Find("EggAnim/EggBreak").GetComponent<UISprite>();
        eggAnim.SetActive(true);
        yield return new WaitForSeconds(eggAnim.animation.clip.length);
        eggAnim.SetActive(false);
        eggBreak.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 32; i++)
        {
            eggBreak.spriteName = "broken" + i;
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.1f);
        eggBreak.gameObject.SetActive(false);
    }

    IEnumerator AnswerAnim(GameObject localScene, GameObject nextScene, GuideStep type)
    {
        if (localScene.transform.Find("Button2").gameObject.activeSelf)
            yield return 0;

        UISprite clover = localScene.transform.Find("AnswerRotate").GetComponent<UISprite>();
        clover.gameObject.SetActive(true);
        // On EggFrame2, the clover is shrunk to 0.6, lifted 30 units and moved in 50 steps of 21.2
        // units (1060 in all) while turning 20° per step, about 1 s in total. Scale, rotation and
        // height are then restored but the sideways shift is kept, and frames broken0 to broken32
        // play at 0.02 s each.
        if (localScene.name == "10_EggFrame2")
        {
            clover.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            clover.transform.localPosition += new Vector3(0, 30, 0);
            for (int i = 0; i < 50; i++)
            {
                clover.transform.localPosition += new Vector3(21.2f, 0, 0);
                clover.transform.Rotate(new Vector3(0, 0, -20));
                yield return new WaitForSeconds(0.02f);
            }
            clover.transform.localScale = new Vector3(1f, 1f, 1f);
            clover.transform.localRotation = Quaternion.identity;
            clover.transform.localPosition -= new Vector3(0, 30, 0);
            for (int i = 0; i < 33; i++)
            {
                clover.spriteName = "broken" + i;
                yield return new WaitForSeconds(0.02f);
            }

        }
        else if (localScene.name == "9_EggFrame")
        {
            // On EggFrame, the clover flickers as PingPong(Time.time * 2, 1) runs alpha from 0 to
            // 1 and back each second over 50 steps of 0.02 s; afterwards the second player's head
            // is turned upside down.
            for (int i = 0; i < 50; i++)
            {
                clover.alpha = Mathf.PingPong(Time.time * 2, 1);
                clover.transform.Rotate(new Vector3(0, 0, -20));
                yield return new WaitForSeconds(0.02f);
            }
            localScene.transform.Find("PlayerInfoTwo/Head").GetComponent<UISprite>().transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        clover.gameObject.SetActive(false);

        // Setting isTime makes the Timer restarted below run its 8–0 phase, and clearing isDown
        // lets confirm end that phase early through Button2.
        isTime = true;
        isDown = false;
        GuideCtrl(localScene.name, CtrlButton.Ok);
        localScene.transform.Find("Button2").gameObject.SetActive(true);
        StartCoroutine(SpriteScale(localScene.transform.Find("Button2/Guide_Sprite").GetComponent<UISprite>(), 1f));
        StartCoroutine(Timer(localScene, nextScene, type));
        yield return 0;
    }

    #region - Win阶段 -

    IEnumerator WinScene(GameObject localScene, GameObject nextScene, GuideStep type)
    {
        // The win panel is found under the page's name, so that name must also be the page's path
        // below this transform; text entry 11 is used.
        GuideText(localScene.name + "/OverAndWin", 11);
        UISprite left  = localScene.transform.Find("OverAndWin/BG/WinFrame_Left").GetComponent<UISprite>();
        UISprite right = localScene.transform.Find("OverAndWin/BG/WinFrame_Right").GetComponent<UISprite>();

        // The left fireworks start first and the right ones 0.5 s later; the continue button and
        // its hints appear 2 s after that.
        StartCoroutine(WinFrame(left, 21));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(WinFrame(right, 21));
        
        yield return new WaitForSeconds(2f);
        localScene.transform.Find("OverAndWin/Button").gameObject.SetActive(true);
        localScene.transform.Find("OverAndWin/Guide_Label").gameObject.SetActive(true);
        GuideCtrl(localScene.name + "/OverAndWin", CtrlButton.Ok);
        GuideArrow(localScene.name + "/OverAndWin");
    }

    IEnumerator WinFrame(UISprite sp, int frameCount)
    {
        // Never finishes on its own: when i reaches frameCount - 1 it is reset, so the fireworks
        // keep cycling until StopAllCoroutines runs.
        for (int i = 0; i < frameCount; i++)
        {
            sp.spriteName = "fireworks" + i;
            yield return new WaitForSeconds(0.1f);
            if (i == frameCount - 1)
            {
                i = 0;
            }
        }
    }

    #endregion

    IEnumerator TimerScene(GameObject localScene, GameObject nextScene, GuideStep type)
    {
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// 按钮放大缩小
    /// </summary>
    IEnumerator SpriteScale(UISprite spr, float scale)
    {
        float lerp = 0;
        while (true)
        {
            // PingPong(Time.time, 1) moves from 0 to 1 and back over two seconds, so the sprite
            // pulses between scale 1 and 1.5. The loop never ends, so only StopAllCoroutines halts
            // it.
            lerp = Mathf.PingPong(Time.time, scale);
            spr.transform.localScale = new Vector3(1 + (lerp / 2), 1 + (lerp / 2), 1);
            yield return new WaitForSeconds(0.1f);
        }
    }

    string ReadJsonFromTXT(int step)
    {
        // Expects a JSON array whose entry n-1 holds the key "n"; for example, step 3 reads
        // jsonArr[2]["3"].
        JsonData[] jsonArr = JsonMapper.ToObject<JsonData[]>(txt.text);
        if (jsonArr != null)
        {
            return jsonArr[step - 1][step.ToString()].ToString();
        }
        else
        {
            return "Error";
        }
    }

    /// <summary>
    /// 获取文字标签
    /// </summary>
    void GuideText(string stepName, int step)
    {
        // Looks up "stepName/Guide_Label" under this transform, so each page must be a direct
        // child named like its step string.
        guideLabel = transform.Find(stepName + "/Guide_Label").GetComponent<UILabel>();
        guideLabel.text = ReadJsonFromTXT(step);
    }

    /// <summary>
    /// 获取方向键
    /// </summary>
    void GuideCtrl(string stepName, CtrlButton type)
    {
        // Looks up stepName/Controll/<key> and starts its endless pulse; each direction field
        // keeps only the latest sprite found.
        switch (type)
        {
            case CtrlButton.Up:
                ctrlUp = transform.Find(stepName + "/Controll/up").GetComponent<UISprite>();
                StartCoroutine(SpriteScale(ctrlUp, 1));
                break;
            case CtrlButton.Down:
                ctrlDown = transform.Find(stepName + "/Controll/down").GetComponent<UISprite>();
                StartCoroutine(SpriteScale(ctrlDown, 1));
                break;
            case CtrlButton.Left:
                ctrlLeft = transform.Find(stepName + "/Controll/left").GetComponent<UISprite>();
                StartCoroutine(SpriteScale(ctrlLeft, 1));
                break;
            case CtrlButton.Right:
                ctrlRight = transform.Find(stepName + "/Controll/right").GetComponent<UISprite>();
                StartCoroutine(SpriteScale(ctrlRight, 1));
                break;
            case CtrlButton.Ok:
                ctrlOk = transform.Find(stepName + "/Controll/ok").GetComponent<UISprite>();
                StartCoroutine(SpriteScale(ctrlOk, 1));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 获取箭头
    /// </summary>
    void GuideArrow(string stepName){
        // Pulses the arrow sprite under the page's Button; the Button itself may still be hidden,
        // as on the question page before the up key.
        guideSprite = transform.Find(stepName + "/Button/Guide_Sprite").GetComponent<UISprite>();
        StartCoroutine(SpriteScale(guideSprite, 1));
    }
}
