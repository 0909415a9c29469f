/*
 * Plays a one-shot unlock animation each time the object is enabled. OnEnable resets the lock
 * sprite and background. LockAnim then flickers the lock's alpha for ten 0.1 s steps and holds it
 * opaque for half a second. Finally it fades the background while moving the lock left and up and
 * shrinking it.
 */
using UnityEngine;
using System.Collections;

public class Unlock : MonoBehaviour {
    UISprite lockSprite, lockBG;

    void Awake () {
        lockBG = transform.Find("LockBG").GetComponent<UISprite>();
        lockSprite = transform.Find("LockSprite").GetComponent<UISprite>();
    }

    void OnEnable()
    {
        lockBG.alpha = 1;
        lockSprite.transform.localPosition = Vector3.zero;
        lockSprite.transform.localScale = Vector3.one; 
        // Started by name so the string form of StopCoroutine in OnDisable can stop it.
        StartCoroutine("LockAnim");
    }

    void OnDisable()
    {
        StopCoroutine("LockAnim");
    }
	
    IEnumerator LockAnim() {
        for (int i = 0; i < 10; i++)
        {
            lockSprite.alpha=Mathf.PingPong(Time.time*2,1.1f);
            yield return new WaitForSeconds(.1f);
        }
        lockSprite.alpha = 1;
        yield return new WaitForSeconds(.5f);
        // After 50 steps the background alpha is 0, the lock has moved by (-190, +50) and its
        // scale is 0.5.
        for (int i = 0; i < 50; i++)
        {
            lockBG.alpha -= .02f;
            lockSprite.transform.localPosition -= new Vector3 (3.8f,-1,0);
            lockSprite.transform.localScale -= new Vector3(.01f, .01f, .01f);
            yield return new WaitForSeconds(.01f);
        }
        yield return 0;
    }
}
