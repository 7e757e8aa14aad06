/*
 * A lazily created component singleton that persists across scene loads and posts form data to an
 * endpoint, then hands the result to a callback. LogSomethingToServer fills a form and starts
 * MakeRequest as a coroutine on this component. Both request coroutines add platform, language and
 * version fields and copy non-null fields, headers and binary data. They then wait on WWW and
 * report failure as (false, null). MakeRequest parses the reply as JSON into CustomDBResponse,
 * while the manual variant passes the raw text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CustomDB : MonoBehaviour {
	private static CustomDB _instance;
	
	public static CustomDB Instance{
		get{
			// AddComponent runs Awake before _instance is assigned here, so Awake sees null,
			// claims the slot and marks the object persistent.
			if( _instance == null ){
				var go = new GameObject("CustomDB");
				_instance = go.AddComponent<CustomDB>();
			}
			return _instance;
		}
	}
	
	void Awake()
	{
        // Any later copy, such as one placed in a reloaded scene, destroys its whole GameObject
        // and keeps the first instance.
        if ((_instance == this) || (_instance == null))
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }else{
            Destroy( this.gameObject );
        }		
	}
	
	
	public void LogSomethingToServer( string time, string text, System.Action<bool, CustomDBResponse> OnComplete )
	{
		const string api = "/customdb/log_crash_report/";
		
		// The token is read at call time; if it is null, the request coroutine skips that field
		// rather than sending it.
		string authToken = SyncManager.instance.authToken;
		

		Dictionary<string, string> form = new Dictionary<string, string> ();
		form.Add ("auth_token", authToken);
		form.Add ("crash_time", time);
		form.Add ("crash_text", text);
		
		
		// The coroutine runs on this component, so destroying it stops the pending request and the
		// callback never fires.
		StartCoroutine ( MakeRequest(api, form, null, OnComplete) );
		
	}
	
	private IEnumerator MakeRequestManualInterpretation( string api, 
	                                          IDictionary<string,string> formData, 
	                                          IDictionary<string,string> headers, 
	                                          System.Action<bool, string> OnComplete, 
	                                          IDictionary<string,byte[]> binaryData = null)
	{
		string url = "file://" + api;
		
		WWWForm form = new WWWForm ();
		// These three fields go in first; a formData entry with the same key is added as an extra
		// field, not a replacement.
		form.AddField("platform", "android");
		form.AddField("lang", Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN");
		form.AddField("ver", SyncManager.appVersion);
		
		if(formData != null)
		foreach( var formDataField in formData )
		{
			if( formDataField.Value != null )
				form.AddField (formDataField.Key, formDataField.Value);
		}
		if(headers != null)
		foreach( var headerPair in headers )
		{
			if( headerPair.Value != null )
				form.headers.Add(headerPair.Key, headerPair.Value);
		}
		if( binaryData != null)
		foreach (var data in binaryData)
		{
			if( data.Value != null )
				form.AddBinaryData (data.Key, data.Value);
		}
		
		var www = new WWW (url, form);
		
		yield return www;
		
		// Any non-empty error string counts as failure; the callback is optional and receives null
		// data.
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.LogError ("Request Error: " + www.error + " in api: " + api);
			if( OnComplete != null)
				OnComplete (false, null);
			yield break;
		}
		if( OnComplete != null)
			OnComplete (true, www.text);
	}
	
	private IEnumerator MakeRequest( string api, 
	                                          IDictionary<string,string> formData, 
	                                          IDictionary<string,string> headers, 
	                                          System.Action<bool, CustomDBResponse> OnComplete, 
	                                          IDictionary<string,byte[]> binaryData = null)
	{
		string url = "file://" + api;
		
		WWWForm form = new WWWForm ();
		form.AddField("platform", "android");
		form.AddField("lang", Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN");
		form.AddField("ver", SyncManager.appVersion);
		
		if(formData != null)
		foreach( var formDataField in formData )
		{
			if( formDataField.Value != null )
				form.AddField (formDataField.Key, formDataField.Value);
		}
		if(headers != null)
		foreach( var headerPair in headers )
		{
			if( headerPair.Value != null )
				form.headers.Add(headerPair.Key, headerPair.Value);
		}
		if( binaryData != null)
		foreach (var data in binaryData)
		{
			if( data.Value != null )
				form.AddBinaryData (data.Key, data.Value);
		}
		
		var www = new WWW (url, form);
		
		yield return www;
		
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.LogError ("Request Error: " + www.error + " in api: " + api);
			if( OnComplete != null)
				OnComplete (false, null);
			yield break;
		}
		// Parse failures are logged with the raw text and reported as failure, so a true result
		// always comes with a parsed object.
		try{
			var interpreted = JsonMapper.ToObject<CustomDBResponse> (www.text, true);
			
			if( OnComplete != null)
				OnComplete (true, interpreted);
		}catch(System.Exception ex)
		{
			Debug.LogError("Error: " + ex.Message + ". Request: " + api + ". Stack: " + ex.StackTrace + System.Environment.NewLine + ". www.text: " + www.text);
			if( OnComplete != null)
				OnComplete (false, null);
		}
	}
	
}

/// <summary>
/// Shape of the JSON reply; LitJson fills these fields by matching member names.
/// </summary>
public class CustomDBResponse{
	public string error;
	public string return_value;
}
