/*
 * Pre-fills a UIInput with the enter value on enable, but only if it passes the phone check. On
 * send it validates the field and passes either the error text to Message or the number to
 * GetPasswordNet. Both go out through SendMessageUpwards, so handlers on this object or its
 * ancestors receive them.
 */
using UnityEngine;

/// <summary>
/// 验证码获取验证码
/// </summary>
public class GetPassword : MonoBehaviour {

    public string enter;                
    private UIInput cellphone;

    private void Awake()
    {
        cellphone = transform.Find("CellphoneInput").GetComponent<UIInput>();
    }
    private void OnEnable()
    {
        string result = Detection.CellphoneDetction(enter);
        if (result == null)
        {
            cellphone.value = enter;
        }
    }

    private void OnDisable()
    {

    }
    private void OnSendrClick()
    {
        string error = Detection.CellphoneDetction(cellphone.value);        
        if (error != null)
        {
            //检测手机号输入是否有误
            SendMessageUpwards("Message", error);
            return;
        }

        SendMessageUpwards("GetPasswordNet", cellphone.value);
    }
}
