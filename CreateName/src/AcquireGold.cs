/*
 * Runs a gold countdown panel. On enable it resets its state and posts action 1 with the player's
 * uid to GetAddUpGold. Request turns the JSON reply into the time left, held in the static timer.
 * UpdateTime then ticks that timer down once per second and fills the slider and gold label toward
 * treasureVal. Acquire resets the timer to a full period and posts action 0. isRequireOK, together
 * with the flags on AcquireSkill and SelectOption, decides when the loading overlay is hidden.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

public class AcquireGold : MonoBehaviour
{
    private UILabel time;
    private UILabel gold;
    private UISlider slider;
    /// <summary>
    /// Static, so every AcquireGold shares one countdown; it starts at tick 0 so its hour, minute
    /// and second fields read directly as the time left.
    /// </summary>
    private static DateTime timer = new DateTime(0);
    private TimeSpan span = new TimeSpan(0);
    private DateTime enTime = new DateTime(0);
    private DateTime dsTime = new DateTime(0);
    private static TimeSpan totalTime = new TimeSpan(0);
    private float investVal;    //投资年化比
    private float treasureVal;  //最大投资收益值

    public static bool isRequireOK = false;

    void Awake()
    {
        time = transform.Find("Time").GetComponent<UILabel>();
        gold = transform.Find("goldNum").GetComponent<UILabel>();
        slider = transform.Find("Progress").GetComponent<UISlider>();
    }

    // Use this for initialization
    void Start()
    {
        enTime = new DateTime(0);
        dsTime = new DateTime(0);
        span = new TimeSpan(0);
        timer = new DateTime(0);
        totalTime = new TimeSpan(0);
        investVal = 0f;
        treasureVal = 0f;
    }

    void OnEnable()
    {
        isRequireOK = false;
        enTime = new DateTime(0);
        dsTime = new DateTime(0);
        span = new TimeSpan(0);
        timer = new DateTime(0);
        totalTime = new TimeSpan(0);
        investVal = 0f;
        treasureVal = 0f;
        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add("action", "1");
        map.Add("uid", GlobalConst.account.uid);
        StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "GetAddUpGold", map));
    }

    void OnDisable()
    {
    }

    void Request(string result)
    {
        Debug.Log(result);
        JsonData jd = JsonMapper.ToObject(result);

        if (jd == null)
        {
            return;
        }
        //如果获得金币，就关闭计时器
        if (((IDictionary)jd).Contains("gold"))
        {
            // A reply carrying gold adds it to the global total and halts the countdown, which is
            // restarted below from whatever timer holds; after Acquire that is a full period.
            GlobalConst.goldTotal += int.Parse(jd["gold"].ToString());
            StopCoroutine("UpdateTime");
        }
        else
        {
            string servertime;
            if (((IDictionary)jd).Contains("timestamp"))
            {
                servertime = jd["timestamp"].ToString();
            }
            else
            {
                servertime = "00:00:00";
            }

            string lastTime;
            if (((IDictionary)jd).Contains("lastReqTime"))
            {
                lastTime = jd["lastReqTime"].ToString();
            }
            else
            {
                lastTime = "00:00:00";
            }
            investVal = float.Parse(jd["investVal"].ToString());
            treasureVal = float.Parse(jd["treasureVal"].ToString());
            DateTime sertime;
            DateTime lstTime;
            sertime = Convert.ToDateTime(servertime);
            lstTime = Convert.ToDateTime(lastTime);
            totalTime = sertime - lstTime;
            // The full period is 30 × (1 − investVal) minutes: with investVal 0.2 that is 24
            // minutes, so 600 seconds elapsed leaves 840 seconds and the timer reads 00:14:00;
            // past the period the panel is drawn full instead.
            if (totalTime.TotalMinutes > 30 * (1 - investVal))
            {
                time.text = "00:00:00";
                slider.value = 1;
                gold.text = treasureVal + "/" + treasureVal;
            }
            else
            {
                timer = timer.AddSeconds(30 * (1-investVal) * 60 - totalTime.TotalSeconds);
            }
        }
        string success = jd["success"].ToString();

        // Started by name so that StopCoroutine("UpdateTime") can find and stop it.
        StartCoroutine("UpdateTime");
        isRequireOK = true;

        if (AcquireSkill.isRequireOK && SelectOption.isRequireOK)
        {
            Menu._instance.StopLoading();
        }
    }

    IEnumerator UpdateTime()
    {
        int secondsLeft = timer.Hour * 3600 + timer.Minute * 60 + timer.Second;

        while (secondsLeft >= 0)
        {
            time.text = timer.ToString("HH:mm:ss");
            // Gold earned is treasureVal × (1 − left / period): with treasureVal 100, a 1440 s
            // period and 840 s left that is 41.67, shown as 41/100 with the slider at 0.41,
            // because the truncated value feeds both.
            double golds = treasureVal*(1 - (timer - new DateTime()).TotalSeconds/(60*(1 - investVal))/30);
			slider.value = (int)golds / treasureVal;
            gold.text = (int)golds + "/" + treasureVal;
            yield return new WaitForSeconds(1);
            // 10,000,000 ticks is one second; at or below that the timer snaps to zero rather than
            // going below tick 0.
            if (timer.Ticks > 10000000)
            {
                timer = timer.AddSeconds(-1);
            }
            else
            {
                timer = new DateTime(0);
            }
            secondsLeft--;
        }
    }

    public void Acquire()
    {
        // Stops any countdown or pending request of this component, then sets a full period, e.g.
        // 00:24:00 for investVal 0.2.
        StopAllCoroutines();
        timer = new DateTime(0);
        timer = timer.AddSeconds(30 * (1 - investVal) * 60);

        Dictionary<string, string> map = new Dictionary<string, string>();
        map.Add("action", "0");
        map.Add("uid", GlobalConst.account.uid);
        StartCoroutine(HttpConnect.GetInstance.POST(gameObject, "GetAddUpGold", map));
    }
}
