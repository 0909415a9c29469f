/*
 * Runs the diamond market. An Item button records the pack size and opens the opponent
 * confirmation dialog; YES starts the Android payment for the last chosen item and NO closes the
 * dialog. keyDown blocks repeat presses of the same button until a charge result, a cancel, a
 * close or a re-enable clears it. ChargeDiamond and CancelCharge are called from outside when a
 * payment ends.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ShoppingDiamond : MonoBehaviour
{
    public UILabel diamondNum;
    const string ITEM_NAME = "钻石";
    public GameObject opponent;
    /// <summary>
    /// Last Item button chosen; YES reads its name to pick the price, and closing the dialog
    /// returns focus to it.
    /// </summary>
    GameObject lastSelect;

    private string keyDown = string.Empty;
    private string totalNum;
    /// <summary>
    /// Back first closes an open dialog and clears the lock; only when no dialog is open does it
    /// leave to SelectOption.
    /// </summary>
    void CloseDown()
    {
        Music._instance.OnBack();
        if (opponent.activeSelf)
        {
            StartCoroutine(Opponent(false));
            keyDown = string.Empty;
        }
        else
        {
            Menu._instance.ShowScene(Menu.UIType.SelectOption, Menu.UIType.Shopping);
        }
    }
    void OnEnable()
    {
        keyDown = string.Empty;
    }
    void OnDisable()
    {
    }

    public void OnClickEvent()
    {

        if (UIButton.current.name == keyDown)
        {
            return;
        }
        switch (UIButton.current.name)
        {
            // Example: Item2 sets totalNum to 65, and a later YES passes ITEM_NAME followed by
            // x65, with amount 600, to doPay.
            case "Item1":
                lastSelect = UIButton.current.gameObject;
                StartCoroutine(Opponent(true));
                totalNum = "10";
                break;
            case "Item2":
                lastSelect = UIButton.current.gameObject;
                StartCoroutine(Opponent(true));
                totalNum = "65";
                break;
            case "Item3":
                lastSelect = UIButton.current.gameObject;
                StartCoroutine(Opponent(true));
                totalNum = "180";
                break;
            case "Item4":
                lastSelect = UIButton.current.gameObject;
                StartCoroutine(Opponent(true));
                totalNum = "400";
                break;
            case "Item5":
                lastSelect = UIButton.current.gameObject;
                StartCoroutine(Opponent(true));
                totalNum = "800";
                break;
            case "YES":
                StartCoroutine(Opponent(false));
                buyZsByItemName(lastSelect.name); ;
                break;
            case "NO":
                StartCoroutine(Opponent(false));
                break;

        }
        Music._instance.OnClick();
        // Set after every click, YES included, so YES stays locked until ChargeDiamond or
        // CancelCharge runs.
        keyDown = UIButton.current.name;
    }

    private void buyZsByItemName(string itemName) {
        switch (itemName) {
            case "Item1":
                onlyBuyZsClick(ITEM_NAME + "x" + totalNum, "100", "UI Root");
                break;
            case "Item2":
                onlyBuyZsClick(ITEM_NAME + "x" + totalNum, "600", "UI Root");
                break;
            case "Item3":
                onlyBuyZsClick(ITEM_NAME + "x" + totalNum, "1500", "UI Root");
                break;
            case "Item4":
                onlyBuyZsClick(ITEM_NAME + "x" + totalNum, "3000", "UI Root");
                break;
            case "Item5":
                onlyBuyZsClick(ITEM_NAME + "x" + totalNum, "5000", "UI Root");
                break;
        }
    }

    /// <summary>
    /// Shows or hides the dialog, then waits 0.1 s before moving controller focus. On show it
    /// focuses YES and adds OnClickEvent to YES and NO; on hide it removes those handlers again and
    /// returns focus to lastSelect, falling back to Item1 if nothing was chosen yet.
    /// </summary>
    IEnumerator Opponent(bool isShow)
    {
        opponent.gameObject.SetActive(isShow);
        yield return new WaitForSeconds(.1f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        if (isShow)
        {
            UICamera.selectedObject = opponent.transform.Find("YES").gameObject;
            EventDelegate.Add(opponent.transform.Find("YES").GetComponent<UIButton>().onClick, OnClickEvent);
            EventDelegate.Add(opponent.transform.Find("NO").GetComponent<UIButton>().onClick, OnClickEvent);
        }
        else
        {
            if (lastSelect == null)
            {
                lastSelect = transform.Find("Item1").gameObject;
            }
            UICamera.selectedObject = lastSelect;
            EventDelegate.Remove(opponent.transform.Find("YES").GetComponent<UIButton>().onClick, OnClickEvent);
            EventDelegate.Remove(opponent.transform.Find("NO").GetComponent<UIButton>().onClick, OnClickEvent);
        }
        yield return 0;
    }
   
    public void ChargeDiamond(EventBase eb)
    {
        string total = eb.eventValue.ToString();
        diamondNum.text = total.ToString();
        keyDown = string.Empty;
    }
    public void CancelCharge()
    {
        keyDown = string.Empty;
    }
    /// <summary>
    /// Calls doPay on the current Android activity with the uid, the title, the amount parsed to
    /// int and the callback name UI Root; the using blocks dispose of the Java references after the
    /// call.
    /// </summary>
    private void onlyBuyZsClick(string title, string amount, string callbackUrl)
    {
        print("-------buyClick----------");
        using
            (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                jo.Call("doPay", GlobalConst.account.uid, title,int.Parse(amount),callbackUrl);
            }
        }
    }
}
