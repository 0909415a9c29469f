/*
 * Shows the player's level, experience and gold and diamond totals from GlobalConst, refreshing
 * level and experience every frame and counting gold and diamonds toward their totals.
 */
using UnityEngine;
using System;

public class InfoBar : MonoBehaviour {

    public UILabel level;
    public UILabel exp;
    public UISprite expValue;
    public UILabel gold;
    public UILabel diamond;
    private float goldNum;
    private float diamondNum;

    void OnEnable()
    {
        if (gold.text == String.Empty)
        {
            gold.text = "0";
        }
        // Snaps the counters to the current totals on enable, so they do not animate from stale
        // values.
        goldNum = GlobalConst.goldTotal;
        diamondNum = GlobalConst.diamondTotal;
        gold.text = GlobalConst.goldTotal.ToString();
        diamond.text = GlobalConst.diamondTotal.ToString();
    }

    void Update()
    {
        level.text = GlobalConst.account.level.ToString();
        exp.text = GlobalConst.exp.ToString() + "/" + GlobalConst.expTotal;
        expValue.fillAmount = (float)GlobalConst.exp / GlobalConst.expTotal;

        if (goldNum != GlobalConst.goldTotal)
        {
            // Aiming 10 past the total lets the value reach the total and be clamped to it. For
            // example, from 0 toward 100 on a 0.016 s frame, t is 0.16 and goldNum becomes 17.6,
            // shown as 18. A lower total is clamped at once.
            goldNum = Mathf.Lerp(goldNum, GlobalConst.goldTotal + 10, 10 * Time.deltaTime);

            if (GlobalConst.goldTotal <= goldNum)
            {
                goldNum = GlobalConst.goldTotal;
            }
            gold.text = ((int)Math.Round(goldNum, 0)).ToString();
        }

        if (diamond.text != GlobalConst.diamondTotal.ToString())
        {
            diamondNum = Mathf.Lerp(diamondNum, GlobalConst.diamondTotal + 10, 10 * Time.deltaTime);
            if (GlobalConst.diamondTotal <= diamondNum)
            {
                diamondNum = GlobalConst.diamondTotal;
            }
            diamond.text = Math.Round(diamondNum, 0).ToString();
        }

    }
}
