/*
 * Posts a tweet by sending the consumer and token credentials plus the message as form fields to
 * PHPUrl. It optionally sends once on Start and only logs the result.
 */
using UnityEngine;
using System.Collections;

public class SendTweet : MonoBehaviour {

	
	public string PHPUrl ="";
	
	
	public string TweetMessage = "Test Message !";
	public string ConsumerKey = "";
	public string ConsumerSecret = "";
	public string Token = "";
	public string Secret = "";
	
	public bool SendTestOnStart = false;

	
	public UIInput InputBox = null;
	
	void Start () {
		
		if(SendTestOnStart)
		{
		 Send();
		}
	    
	}
	
	public void Send() {
		
		
		
		// Non-empty input box text replaces TweetMessage; otherwise the stored message is sent.
		if(InputBox.value.Length > 0)
		{
		  TweetMessage = InputBox.value;
		}
		
	    WWWForm form = new WWWForm();
		
		form.AddField("consumer_key",ConsumerKey);
		form.AddField("consumer_secret",ConsumerSecret); 
		form.AddField("token",Token); 
		form.AddField("secret",Secret); 
	    form.AddField("message", TweetMessage);
		
		
		
	    WWW w = new WWW(PHPUrl, form);
	    
	    StartCoroutine(WaitForRequest(w));
	}
	
	IEnumerator WaitForRequest(WWW www)
	{
	    // Resumes once the request completes; the result is only logged, with no callback to
	    // callers.
	    yield return www;
	    
	    // check for errors
	    if (www.error == null)
	    {
	        Debug.Log("WWW Ok!: " + www.text);
	        
	        
	        
	    } else {
	        Debug.Log("WWW Error: "+ www.error);
	    }    
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
