/*
 * Plays UI sound effects through one AudioSource on this object. Start exposes the component as a
 * static _instance so any code can trigger focus, back, click or purchase sounds.
 */
using UnityEngine;

public class Music : MonoBehaviour {

    public AudioSource audio;
	public AudioClip focus;
	public AudioClip select;
	public AudioClip back;
    public AudioClip buyOk;
	public static bool isFirstSelect;
    private void Start () {
		_instance = this;
		audio = GetComponent <AudioSource>();
    }
	
	public void OnSelect () {
		// When isFirstSelect is true, one focus sound is skipped and the flag is cleared, so only
		// the next select stays silent.
		if (! isFirstSelect) {
			audio.PlayOneShot (focus);
		} else {
			isFirstSelect = false;
		}
	}

	public void OnBack () {
		audio.PlayOneShot (back);
	}
	public void OnClick () {
		audio.PlayOneShot (select);
	}
    public void OnBuyOk () {
        audio.PlayOneShot(buyOk);
    }
	public static Music _instance = null;
}
