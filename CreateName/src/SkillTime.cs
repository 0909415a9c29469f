/*
 * Runs a per-second countdown for a skill in training, reading the training flag, duration and
 * start time stored in the SkillTime table for the current account. Timer is a coroutine and must
 * be started with StartCoroutine. When the count reaches zero it clears the flag, shows a message
 * and sends GetNowSkillInfo to this GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using GameProtocol;
using GameProtocol.dto;

public class SkillTime : MonoBehaviour {

    //时间记录
    TimeSpan timeSpan;
    //升级标志
    public bool isUpgrade;
    //技能训练时间
    TimeSpan skillTrainTime;
    //训练开始时间
    DateTime startTrainTime;
    //倒计时
    DateTime t = new DateTime(0);

    private void Awake()
    {
    }

    void Start () {
 
    } 

    void OnEnable()
    { 
        
    }

    void Update()
    {
    }
     
	public IEnumerator Timer(int skillType) {
        isUpgrade = bool.Parse(DbSqliteAccess.getInstance.Select("SkillTime", "isTrainFlg", GlobalConst.account.uid));
        skillTrainTime = TimeSpan.Parse(DbSqliteAccess.getInstance.Select("SkillTime", "TrainingTime", GlobalConst.account.uid));
        startTrainTime = DateTime.Parse(DbSqliteAccess.getInstance.Select("SkillTime", "StartTrainTime", GlobalConst.account.uid));
        UILabel label = transform.Find("Scroll View/Skill_" + (skillType + 1) + "/SkillTime").GetComponent<UILabel>(); 

        // If the training period has already passed, nothing is added to t and the loop ends on
        // its first pass. Otherwise t holds the remaining seconds, e.g. one hour of training begun
        // 20 minutes ago leaves 2400 seconds, shown as 00:40:00.
        timeSpan = DateTime.Now - startTrainTime;
        if (timeSpan > skillTrainTime)
        {
            t = t.AddSeconds(0);
            isUpgrade = false;
            DbSqliteAccess.getInstance.Update("SkillTime", "false", "isTrainFlg");
        }
        else
        {
            t = t.AddSeconds((int)(skillTrainTime.TotalSeconds - timeSpan.TotalSeconds));
        }
        while (true)
        {
            if (t == new DateTime(0)) {
                Menu._instance.ShowMessage("技能升级完成");
                isUpgrade = false;
                DbSqliteAccess.getInstance.Update("SkillTime", "false", "isTrainFlg");
                SendMessage("GetNowSkillInfo", skillType);
                break;
            }
            // The zero check runs before the decrement, so 00:00:00 stays on the label for one
            // second before completion.
            if (t.Ticks > 0) { 
                t = t.AddSeconds(-1);
            } 
            label.text = t.ToString("HH:mm:ss");
            yield return new WaitForSeconds(1);
        } 
	}
}
