/*
 * Shows a bleed sprite and pulses its alpha with PingPong over Time.time: it rises from 0 to 1 and
 * falls back every two seconds, without end.
 */
using UnityEngine;
using System.Collections;

public class BattleAnim : MonoBehaviour
{
    public void BleedAnim(UISprite bleed)
    {
        bleed.gameObject.SetActive(true);
        StartCoroutine(BleedAlpha(bleed));
    }

    IEnumerator BleedAlpha(UISprite bleed)
    {
        while (true)
        {
            float alpha = Mathf.PingPong(Time.time, 1);
            bleed.alpha = alpha;
            yield return new WaitForSeconds(0.01f);
        }
    }

}
