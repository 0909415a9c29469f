/*
 * Plays game sound effects through one AudioSource, with all clips assigned as public fields.
 * Start stores this instance in the static _instance for other scripts to reach, so it is unset
 * until Start has run. One PlayMusic overload plays a given clip; the other picks a random clip
 * from the group-correct or group-wrong sets.
 */
using UnityEngine;

/// <summary>
/// 游戏场景中音乐控制的脚本
/// 获取游戏主运行场景的结果，添加遍历了答对答错的音频文件
/// </summary>
public class GamingMusic : MonoBehaviour 
{
    public static GamingMusic _instance;

    //声明AudioSource组件
    public AudioSource gamAudio;

    //声明音频的组件
    //响应的答对音频
    public AudioClip rightClip;
    //响应的答错音频
    public AudioClip wrongClip;
    //响应的道具音频
    public AudioClip runtimeClip;
    //道具响应成功时的音频
    public AudioClip findClip;
    //扫雷响应时的音频
    public AudioClip eggClip;
    //操控游戏过程中的风车响应的音频
    public AudioClip windClip;
    //完成赢的任务是播放的音频
    public AudioClip winClip;
    //完成输是播放的音频
    public AudioClip failClip;
    //等级提升的音频
    public AudioClip levelUpClip;

    //集体答错时的音频
    public AudioClip wrongAgainClip1;
    public AudioClip wrongAgainClip2;
    public AudioClip wrongAgainClip3;
    //集体答对时的音频
    public AudioClip rightAgainClip1;
    public AudioClip rightAgainClip2;

    //点击答题菜单按钮时的音频
    public AudioClip hitClip;

	void Start () 
    {
        _instance = this;
        gamAudio.playOnAwake = false;
	}
	
    /// <summary>
    /// 单次播放音频，带参是目前答对或者答错的音频
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        // PlayOneShot lets clips overlap without replacing gamAudio.clip.
        gamAudio.PlayOneShot(clip);
    }

    /// <summary>
    /// 遍历随机播放音频
    /// </summary>
    public void PlayMusic(bool isRight)
    {
        if (isRight)
        {
            // The integer Random.Range excludes its maximum, so index is 0 or 1 and the default
            // case is never reached.
            int index = Random.Range(0, 2);
            switch (index)
            {
                case 0:
                    gamAudio.PlayOneShot(rightAgainClip1);
                    break;

                case 1:
                    gamAudio.PlayOneShot(rightAgainClip2);
                    break;

                default:
                    break;
            }
        }
        else
        {
            // Here index is 0, 1 or 2, one value per wrong-answer clip.
            int index = Random.Range(0, 3);
            switch (index)
            {
                case 0:
                    gamAudio.PlayOneShot(wrongAgainClip1);
                    break;

                case 1:
                    gamAudio.PlayOneShot(wrongAgainClip2);
                    break;

                case 2:
                    gamAudio.PlayOneShot(wrongAgainClip3);
                    break;

                default:
                    break;
            }
        }
    }
}
