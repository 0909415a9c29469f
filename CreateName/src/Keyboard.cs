/*
 * Runs an on-screen keypad shared by the login panels, whose key buttons are named after the
 * character they type. On enable it captures the second child label of the currently selected
 * field as its target. Each key press appends to a display label and to the real value in
 * inputValue. ok copies the display into the target, and in password mode also writes the real
 * value to the target's pwd child. The keypad then slides away and focus returns to the field.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 游客界面键盘类
/// </summary>
public class Keyboard : MonoBehaviour {
    private UILabel input; 
    private string inputValue;
    private bool isPsd;
    private UILabel iptLabel;

    private void Start() {
        input = transform.Find("Input").GetComponent<UILabel>();
        // Only the display is cleared here; inputValue starts out null until a key is pressed or
        // ok resets it.
        input.text = null;
    }

    /// <summary>
    /// 此脚本被激活时执行
    /// </summary>
    private void OnEnable()//When object active and input label
    {
        //记录输入框
        iptLabel = UICamera.selectedObject.transform.GetChild(1).GetComponent<UILabel>();
        // Callers enable the keypad and then call InputType, so this reset to plain mode runs
        // first and their choice overrides it.
        isPsd = false;
        StartCoroutine(DelaySelected());
    }

    private IEnumerator DelaySelected()
    {
        yield return new WaitForSeconds(0.5f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = transform.Find("1").gameObject;
        yield return 0;
    }

    /// <summary>
    /// 确定键盘输入方式
    /// </summary>
    /// <param name="isPassword">是否为密码框</param>
    public void InputType(bool isPassword) {
        isPsd = isPassword;
    }
    
    /// <summary>
    /// 按下按钮
    /// </summary>
    public void OnClickEvent()
    {
        switch (UIButton.current.name) {
            case "ok":
                if (isPsd) {
                    iptLabel.transform.Find("pwd").GetComponent<UILabel>().text = inputValue;
                }
                // The target receives the display text, so a password field shows asterisks while
                // its pwd child holds the digits.
                iptLabel.text = input.text;
                inputValue = string.Empty;
                input.text = string.Empty;
                //隐藏键盘
                StartCoroutine(KeybdHide());
                break;
            case "delete":
                if (input.text.Length >= 1) {
                    input.text = input.text.Remove(input.text.Length - 1);
                    inputValue = inputValue.Remove(inputValue.Length - 1);
                }
                break;
            default:
                //如果又是密码数量大于6无法再输入且不是手机号
                if (isPsd && input.text.Length >= 6) {
                    return;
                }
                //如果是手机号大于11无法再输入
                if (input.text.Length >= 11) {
                    return;
                }
                // The display gets an asterisk in password mode, while inputValue always gets the
                // real key name.
                input.text += isPsd ? "*" : UIButton.current.name;
                inputValue += UIButton.current.name;
                break;
        }
    }

    /// <summary>
    /// The 0.5 s wait lets the reverse slide finish before focus returns to the field and the
    /// keypad deactivates.
    /// </summary>
    private IEnumerator KeybdHide() {
        transform.GetComponent<TweenPosition>().PlayReverse();    //播放渐变键盘回到原位置
        yield return new WaitForSeconds(0.5f);
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = iptLabel.parent.gameObject;
        gameObject.SetActive(false);
        yield return 0;
    }
}
