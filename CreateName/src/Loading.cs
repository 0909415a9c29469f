/*
 * Spins the loading icon by stepping its z rotation 20 degrees every 0.05 s. The coroutine is
 * started and stopped by its string name, which is what lets StopCoroutine("Frame") find it, and
 * LoadingFrame stops any running spin first so that two never overlap. AsyncLoad loads the Menu
 * scene in the background.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {
    public void LoadingFrame()
    {
        StopCoroutine("Frame");
        StartCoroutine("Frame");
    }
    public void StopFrame()
    {
        StopCoroutine("Frame");
    }

    public IEnumerator Frame()
    {
        yield return new WaitForSeconds(0.1f);
        // Resetting i at 18 keeps the spin going until StopFrame is called or the object is
        // deactivated.
        for (int i = 0; i < 19;i++ )
        {
            transform.localRotation = Quaternion.Euler(0, 0, transform.localRotation.eulerAngles.z + 20);
            if (i == 18)
            {
                i = 0;
            }
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(0.05f);
        gameObject.SetActive(false);
        yield return 0;
    }

    public void LoadingScene()
    {
        StartCoroutine(AsyncLoad());
    }
    public IEnumerator AsyncLoad()
    {
        AsyncOperation async = Application.LoadLevelAsync("Menu");
        yield return async;
    }
}
