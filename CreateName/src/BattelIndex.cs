/*
 * Plays the round-intro banner. Awake caches three sprites, four labels and the sprites' starting
 * positions. StartAnim slides the sprites until the middle one reaches x = 0. It then fills the
 * labels with the round number and total, or with the last-question text, fades them in, holds
 * briefly and restores the cached layout. InitIndex restores that same layout without animating.
 */
using UnityEngine;
using System.Collections;

public class BattelIndex : MonoBehaviour
{

    SubjectDelegate subjectDelegate;

    /// <summary>
    /// Entries 0 to 2 are the sliding sprites and entries 3 to 6 are the labels. Every later method
    /// relies on this fixed order.
    /// </summary>
    private Transform[] boutAction = new Transform[7];
    private Vector3 pos1 = new Vector3();
    private Vector3 pos2 = new Vector3();
    private Vector3 pos3 = new Vector3();

    void Awake()
    {
        boutAction[0] = transform.Find("BG/Bout/Sprite1");
        boutAction[1] = transform.Find("BG/Bout/Sprite2");
        boutAction[2] = transform.Find("BG/Bout/Sprite3");
        boutAction[3] = transform.Find("BG/Bout/Label_1");
        boutAction[4] = transform.Find("BG/Bout/Label_2");
        boutAction[5] = transform.Find("BG/Bout/Label_3");
        boutAction[6] = transform.Find("BG/Bout/Label_4");
        // The starting positions are recorded once here, and every reset returns the sprites to
        // them.
        pos1 = boutAction[0].localPosition;
        pos2 = boutAction[1].localPosition;
        pos3 = boutAction[2].localPosition;
    }


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitIndex()
    {
        boutAction[0].localPosition = pos1;
        boutAction[1].localPosition = pos2;
        boutAction[2].localPosition = pos3;
        boutAction[3].GetComponent<UILabel>().alpha = 0;
        boutAction[4].GetComponent<UILabel>().alpha = 0;
        boutAction[5].GetComponent<UILabel>().alpha = 0;
        boutAction[6].GetComponent<UILabel>().alpha = 0;
    }


    public void IndexAnim(bool isLastTitle)
    {
        // Each call starts a separate coroutine, so calls that overlap animate the same transforms
        // at the same time.
        StartCoroutine(StartAnim(isLastTitle));
    }

    public IEnumerator StartAnim(bool isLastTitle)
    {
        boutAction[3].GetComponent<UILabel>().alpha = 0;
        boutAction[4].GetComponent<UILabel>().alpha = 0;
        boutAction[5].GetComponent<UILabel>().alpha = 0;
        boutAction[6].GetComponent<UILabel>().alpha = 0;
        GamingMusic._instance.PlayMusic(GamingMusic._instance.findClip);
        // Each step moves sprites 1 and 3 left and sprite 2 right by 50 units, about one frame
        // apart. The x check runs after the move, so a sprite 2 starting at x = -500 stops after
        // 10 steps, and one starting at x = -20 stops after one step at x = 30. The count of 1280
        // only caps the loop.
        for (var i = 0; i < 1280; i++)
        {
            // Only x accumulates; y and z are rewritten from the cached start each step.
            boutAction[0].localPosition = new Vector3(boutAction[0].localPosition.x - 50, pos1.y, pos1.z);
            boutAction[1].localPosition = new Vector3(boutAction[1].localPosition.x + 50, pos2.y, pos2.z);
            boutAction[2].localPosition = new Vector3(boutAction[2].localPosition.x - 50, pos3.y, pos3.z);
            yield return new WaitForSeconds(Time.deltaTime);
            if (boutAction[1].localPosition.x >= 0)
            {
                break;
            }
        }



        // For the last question, label 3 carries the whole message and the others are blanked.
        // Otherwise labels 3 and 5 hold the framing text with gaps, and labels 4 and 6 fill them
        // with GlobalConst.localBout and GlobalConst.boutCount.
        boutAction[3].GetComponent<UILabel>().text = (isLastTitle == true) ? "最后一题，得分加倍" : "第         题";
        boutAction[4].GetComponent<UILabel>().text = (isLastTitle == true) ? string.Empty : GlobalConst.localBout.ToString();
        boutAction[5].GetComponent<UILabel>().text = (isLastTitle == true) ? string.Empty : "共       题";
        boutAction[6].GetComponent<UILabel>().text = (isLastTitle == true) ? string.Empty : GlobalConst.boutCount.ToString();

        // Twenty steps of 0.05 bring the labels from 0 to full opacity (1.0).
        for (var i = 0; i < 20; i++)
        {
            boutAction[3].GetComponent<UILabel>().alpha += 0.05f;
            boutAction[4].GetComponent<UILabel>().alpha += 0.05f;
            boutAction[5].GetComponent<UILabel>().alpha += 0.05f;
            boutAction[6].GetComponent<UILabel>().alpha += 0.05f;
            yield return new WaitForSeconds(Time.deltaTime);
        }

        yield return new WaitForSeconds(0.5f);

        // This is the same reset as InitIndex, so the banner is ready for the next call.
        boutAction[0].localPosition = pos1;
        boutAction[1].localPosition = pos2;
        boutAction[2].localPosition = pos3;
        boutAction[3].GetComponent<UILabel>().alpha = 0;
        boutAction[4].GetComponent<UILabel>().alpha = 0;
        boutAction[5].GetComponent<UILabel>().alpha = 0;
        boutAction[6].GetComponent<UILabel>().alpha = 0;
        yield return 0;
    }
}
