/*
 * Sends HTTP requests as Unity coroutines and hands each non-empty response body to a caller's
 * GameObject through SendMessage("Request", text). One instance registers itself as a
 * scene-persistent singleton in Awake. POST and GET must be started with StartCoroutine. On POST
 * failure the menu loading state and the socket connection are torn down. GET failures are only
 * logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HttpConnect : MonoBehaviour {
	
	public float progress;
	/// <summary>
	/// The host comes from the environment at construction and falls back to a built-in host when
	/// unset.
	/// </summary>
	public readonly string SERVERHTTP= Environment.GetEnvironmentVariable("QUIZ_HTTP_SERVER") ?? "203.0.113.10:8080";
	private GameObject m_CallBackTarget = null;
	private string result = string.Empty;
    private static HttpConnect _instance = null;
	public static HttpConnect GetInstance {
		get {
			return _instance;
		}
	}
	
	void Awake () {
		_instance = this;
		DontDestroyOnLoad (this);
	}
	

	/// <summary>
	/// Values travel in the form body. The query part of the URL only appears in the log.
	/// </summary>
	public IEnumerator POST(GameObject obj,string url,Dictionary<string, string> post) {		//传参的时候用POST继续get
		string http = "http://"+SERVERHTTP+"/"+url+"?";
		WWWForm form = new WWWForm();
		string str = string.Empty;
		foreach (KeyValuePair<string, string> post_arg in post){
			// Only keys are collected for logging, so values are not written to the console.
			str += post_arg.Key+"&";
			form.AddField(post_arg.Key, post_arg.Value);
		}
		Debug.Log(http+str.TrimEnd('&'));
		
		
		WWW www = new WWW(http,form);
        yield return www;

		progress = www.progress;
		if (www.error != null) {
			Debug.Log("Error is :"+www.error);
            // On a transport error, the connection is reset only when the Menu scene is loaded; in
            // other scenes the coroutine just ends.
            if (Application.loadedLevelName =="Menu")
            {
                Menu._instance.StopLoading();
                GlobalConst.isPostError = true;
                NetIO.Instance.Quit();
                PhotonConnect.GetInstance.isConnected = false;
            }
			yield break;
		}
		
		// An empty body counts as a failure too, and it resets the connection with no scene check.
		if (string.IsNullOrEmpty (www.text)) {
			Debug.Log("Error:NULL");
            Menu._instance.StopLoading();
            GlobalConst.isPostError = true;
            NetIO.Instance.Quit();
            PhotonConnect.GetInstance.isConnected = false;
			yield break;
		}
        GlobalConst.isPostError = false;
		// The target must have a method named "Request" taking a string.
		obj.SendMessage("Request",www.text);
        yield return www.text;
	}
	
	public IEnumerator GET(GameObject obj,string url, Dictionary<string,string> get){   
		
		string http = "http://"+SERVERHTTP+"/"+url+"?";//http://127.0.0.1:8080/login?account=ccccc&password=123456
		string Parameters = string.Empty;
		if (get.Count > 0) {
			bool first = true;
			foreach (KeyValuePair<string, string> post_arg in get){
				if(first){
					first =false;
				}else{
					Parameters+="&";
				}
				// Values are percent-escaped, so {account: "a b"} gives "account=a%20b". Pairs are
				// joined with "&" and no separator comes before the first.
				Parameters += post_arg.Key+"="+Uri.EscapeDataString(post_arg.Value);
			}
		} else {
			Parameters = string.Empty;
		}
		
		WWW www = new WWW(http+Parameters);
		yield return www;
		Debug.Log(http);
		progress = www.progress;
		if (www.error != null) {
			Debug.Log("Error is :"+www.error);
			yield break;
		}
		
		if (string.IsNullOrEmpty (www.text)) {
			Debug.Log("Error:NULL");
			yield break;
		}
		obj.SendMessage("Request",www.text);			//这边的方法需要和用协同程序的调用方法的方法名一样
	    yield return www.text;
	}
}
