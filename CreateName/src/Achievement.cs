/*
 * Shows one achievement reward popup at a time, drawn from the shared OverAndWin.achieveList
 * queue. On enable it starts two coroutines: one moves controller focus to the Continue button,
 * and one loops the small, middle and big ring animation. It also picks the ring sprites or the
 * particle by the object's name. Pressing Continue starts the reward particle and, for most
 * popups, adds the AwardLabel1 amount to gold or diamonds four seconds later. On disable the popup
 * removes itself from the queue and enables the next one, or moves focus to the AgainButton once
 * the queue is empty.
 */
using UnityEngine;
using System.Collections;

public class Achievement : MonoBehaviour
{
    public UILabel achiev;
    public UISprite metal;
    public UISprite words;
    public UISprite small;
    public UISprite middle;
    public UISprite big;
    public UISprite award1;
    public UISprite award2;
    public UILabel awardLabel1;
    public UILabel awardLabel2;   
    public GameObject goldParticle;
    public GameObject diamondParticle; 

    void OnEnable()
    {
        StartCoroutine(DelaySelected());
        StartCoroutine(Anim());

        if (gameObject.name == "Achievement5")
        {
            small.spriteName = "small cring";
            middle.spriteName = "middle cring";
            big.spriteName = "big cring";
        }
        else if (gameObject.name == "Achievement4"|| gameObject.name == "Achievement0")
        {
            // This overwrites the field on this component, so from here on the Continue guard and
            // the particle activation use the diamond particle object. The field is not restored
            // on later enables.
            goldParticle = diamondParticle;
        }
        else
        {
            small.spriteName = "small heart";
            middle.spriteName = "middle heart";
            big.spriteName = "big heart";
        }

    }

    void OnDisable()
    {
        // The removal has to come before the Count check; otherwise index 0 could still be this
        // popup and it would re-enable itself.
        OverAndWin.achieveList.Remove(this.gameObject);

        if (OverAndWin.achieveList.Count > 0)
        {
            OverAndWin.achieveList[0].SetActive(true);
        }
        else
        {
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
            // Once the queue is empty, controller focus goes to the AgainButton under the parent's
            // HeadSprite child.
            UICamera.selectedObject = transform.parent.Find("HeadSprite/AgainButton").gameObject;
        }
    }

    IEnumerator DelaySelected()
    {
        Music.isFirstSelect = true;
        yield return new WaitForSeconds(0.3f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        // Focus moves only after the 0.3 s wait, using the controller scheme, so the Continue
        // child is selected for gamepad or keyboard navigation.
        UICamera.selectedObject = transform.Find("Continue").gameObject;
        yield return 0;

    }

    //事件触发：继续
    public void OnClickEvent()
    {
        switch (UIButton.current.name)
        {
            case "Continue":

                //奖励已在发放 (粒子在放): 再按继续不重复记奖励
                if (goldParticle.activeSelf)
                {
                    return;
                }
                switch (this.gameObject.name)
                {
                    case "Achievement":
                        // The plain popup grants nothing. Hiding it runs OnDisable, which hands
                        // the queue on to the next popup.
                        this.gameObject.SetActive(false);
                        break;
                    case "Achievement5":
                        // SendMessageUpwards calls WinAndOver(false) on this object and its
                        // ancestors, then switches the menu scene. This case adds no currency.
                        SendMessageUpwards("WinAndOver", false);
                        Menu._instance.ShowScene(Menu.UIType.Shopping, Menu.UIType.PlayerBattle);
                        goldParticle.transform.gameObject.SetActive(true);
                        break;
                    case "Achievement4":
                        StartCoroutine(AddGoldOrDiamond(false));
                        goldParticle.transform.gameObject.SetActive(true);
                        break;
                    case "Achievement3":
                    // Names 1 to 3 add gold. Names 0 and 4 add diamonds, and those two use the
                    // diamond particle because of the swap in OnEnable.
                    case "Achievement2":
                    case "Achievement1":
                        StartCoroutine(AddGoldOrDiamond(true));
                        goldParticle.transform.gameObject.SetActive(true);
                        break;
                    case "Achievement0":
                        StartCoroutine(AddGoldOrDiamond(false));
                        goldParticle.transform.gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
                Music._instance.OnClick();
                break;
        }
    }

    /// <summary>
    /// Each loop pass lasts 2 s: everything is hidden, then after 0.5 s steps small, middle and big
    /// appear in turn, with a final 0.5 s hold. Disabling the object stops the loop along with its
    /// other coroutines.
    /// </summary>
    IEnumerator Anim()
    {
        small.gameObject.SetActive(false);

        middle.gameObject.SetActive(false);

        big.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            small.gameObject.SetActive(false);

            middle.gameObject.SetActive(false);

            big.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.5f);

            small.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            middle.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            big.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);

        }

    }

    /// <summary>
    /// Destroying an active object runs OnDisable first, so this also advances the achievement
    /// queue.
    /// </summary>
    public void DestroyAch()
    {
        Destroy(this.gameObject);
    }
    IEnumerator AddGoldOrDiamond(bool isAddGold)
    {
        // The amount is read when the 4 s delay ends, not at the click. The AwardLabel1 text must
        // be a plain integer for int.Parse, for example "120" adds 120 to the total.
        yield return new WaitForSeconds(4f);
        if (isAddGold == true)
        {
            GlobalConst.goldTotal += int.Parse(transform.Find("AwardLabel1").GetComponent<UILabel>().text);
        }
        else
        {
            GlobalConst.diamondTotal += int.Parse(transform.Find("AwardLabel1").GetComponent<UILabel>().text);
        }
    }
}
