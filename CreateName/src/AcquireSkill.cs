/*
 * Shows whether a skill upgrade is available. On enable it posts action 6, reqType 0 and the uid
 * to the Skill endpoint, and Request shows the Upgrade sprite only when statusCode is "1". Timer
 * counts down a training period read from the local SkillTime table, updating a label and slider
 * once per second.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

public class AcquireSkill : MonoBehaviour
{
    public static bool isRequireOK = false;

    private UISprite upgrade;

    void Awake()
    {
        upgrade = transform.Find("Upgrade").GetComponent<UISprite>();
        upgrade.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        isRequireOK = false;
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add("action", "6");
        map.Add("reqType", "0");
        map.Add("uid", GlobalConst.account.uid);
        StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "Skill", map));
    }
    
    void Request(string result)
    {
        Debug.Log(result);
        JsonData jd = JsonMapper.ToObject(result);

        if (jd == null)
        {
            return;
        }
        // Without a statusCode the sprite keeps its previous state, which is hidden after Awake.
        if (((IDictionary)jd).Contains("statusCode"))
        {
            if (jd["statusCode"].ToString() == "1")
            {
                upgrade.gameObject.SetActive(true);
            }
            else
            {
                upgrade.gameObject.SetActive(false);
            }
        }
        
        isRequireOK = true;

        if (SelectOption.isRequireOK && AcquireGold.isRequireOK)
        {
            Menu._instance.StopLoading();
        }
    }
    IEnumerator Timer()
    {
        DateTime t = new DateTime(0);
        TimeSpan timeSpan = new TimeSpan(0);
        TimeSpan skillTrainTime = TimeSpan.Parse(DbSqliteAccess.getInstance.Select("SkillTime", "TrainingTime", GlobalConst.account.uid));
        DateTime startTrainTime = DateTime.Parse(DbSqliteAccess.getInstance.Select("SkillTime", "StartTrainTime", GlobalConst.account.uid));
        UILabel label = transform.Find("Time").GetComponent<UILabel>();
        UISlider slider = transform.Find("Time/Progress").GetComponent<UISlider>();
        timeSpan = DateTime.Now - startTrainTime;
        if(timeSpan>skillTrainTime)
        {
            t = t.AddSeconds(0);
        }
        else
        {
            // Remaining is training minus elapsed: 10 minutes of training started 4 minutes ago
            // gives 00:06:00, and an overrun leaves t at zero so the loop exits at once.
            t = t.AddSeconds(skillTrainTime.TotalSeconds-timeSpan.TotalSeconds);
        }
        TimeSpan ts = new TimeSpan(0);
        DateTime dt = new DateTime(0);
        while (true)
        {
            if (t == new DateTime(0))
                break;
            // Decrementing before drawing means the first frame shows 00:05:59; at zero the label
            // reads 00:00:00 and the next pass breaks.
            if (t.Ticks > 10000000)
            {
                t = t.AddSeconds(-1);
            }
            else
            {
                t = new DateTime(0);
            }
            label.text = t.ToString("HH:mm:ss");
            ts = t - dt;
            // Progress is 1 − left / training, so 359 s left of 600 gives about 0.40.
            slider.value = Convert.ToSingle(1 - ts.TotalSeconds / skillTrainTime.TotalSeconds);
            yield return new WaitForSeconds(1);
        }
    }
}
