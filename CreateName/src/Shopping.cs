/*
 * Fills the shop header. On enable it shows the player's head, name and title, hides the info bar
 * and POSTs the Charge form built in Awake. Request parses a JSON reply to show the remaining
 * diamonds and gold and to set ShoppingGold.rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Shopping : MonoBehaviour
{
    UISprite headSprite;
    UILabel nameLabel;
    UILabel titleLabel;
    UILabel goldLabel;
    UILabel diamondLabel;
    int gold = 0;
    Dictionary<string, string> info = new Dictionary<string, string>();
    void Awake()
    {
        headSprite = transform.Find("Player/PlayerHead").GetComponent<UISprite>();
        nameLabel = transform.Find("Player/PlayerName").GetComponent<UILabel>();
        titleLabel = transform.Find("Player/PlayerTitle").GetComponent<UILabel>();
        goldLabel = transform.Find("Player/GoldLabel").GetComponent<UILabel>();
        diamondLabel = transform.Find("Player/DiamondLabel").GetComponent<UILabel>();
        // The form is built once and reused on every enable, so it keeps the uid present at Awake.
        info.Add("action", "0");//0表示是查看商城界面
        info.Add("diamondNr", "0");
        info.Add("uid", GlobalConst.account.uid);
    }

    void OnEnable()
    {
        StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Charge", info));
        headSprite.spriteName = GlobalConst.playerHead;
        nameLabel.text = GlobalConst.playerName;
        titleLabel.text = GlobalConst.playerTitle;
        Menu._instance.InfoBarShow(false);
    }
    void Request(string result)
    {
        Debug.Log(result);
        // An empty or null reply returns early and skips StopLoading.
        if (result == string.Empty || result == null)
        {
            return;
        }
        JsonData jd = JsonMapper.ToObject(result);
        if (jd == null) return;
        // Fields are read only when success is the text true; leftZS, leftGold and rate must then
        // be present, with rate as an integer.
        if (((IDictionary)jd).Contains("success") && jd["success"].ToString() == "true")
        {
            /// 剩余的钻石
            diamondLabel.text = jd["leftZS"].ToString();
            /// 剩余的金币
            goldLabel.text = jd["leftGold"].ToString();

            ShoppingGold.rate = int.Parse(jd["rate"].ToString());
        }

        Menu._instance.StopLoading();

    }

}
