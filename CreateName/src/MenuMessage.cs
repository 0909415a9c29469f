/*
 * Shows a one-line message box that either hides itself after two seconds or stays until it is
 * explicitly hidden.
 */
using UnityEngine;
using System.Collections;

public class MenuMessage : MonoBehaviour {

    private UILabel label;
    private TweenAlpha tp;

    /// <summary>
    /// Fetched on first use, so Show works without a setup step.
    /// </summary>
    public TweenAlpha Tp
    {
        get 
        {
            if (tp == null)
            {
                tp = GetComponent<TweenAlpha>();
            }
            return tp; 
        }
        set { tp = value; }
    }
    private UILabel Label
    {
        get 
        {
            if (label == null)
            {
                label = transform.Find("Label").GetComponent<UILabel>();
            }
            return label; 
        }
        set { label = value; }
    }

    public void Show(string name)
    {
        gameObject.SetActive(true);
        Tp.PlayForward();
        Label.text = name;
        // Restarting Close by name gives each new message a fresh two-second window instead of
        // letting an older timer hide it.
        StopCoroutine("Close");
        StartCoroutine("Close");
    }

    public void Show(string name, bool isShow)
    {
        if (isShow)
        {
            // Stops a pending Close so an earlier timed message cannot hide this persistent one.
            StopCoroutine("Close");
            gameObject.SetActive(true);
            Tp.PlayForward();
            Label.text = name;
        }
        else
        {
            // Unlike Close, this deactivates at once, so the reverse fade is not seen.
            Tp.PlayReverse();
            gameObject.SetActive(false);
        }
    }

    IEnumerator Close()
    {
        yield return new WaitForSeconds(2f);
        Tp.PlayReverse();
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActive(false);
    }
}
