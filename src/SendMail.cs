using UnityEngine;
using System.Collections;

public class SendMail : MonoBehaviour {
	
	/// <summary>
	/// Receives the server's response text on success, or the WWW error text on failure.
	/// </summary>
	public delegate void SendMailResponse(string response);
	
	public SendMailResponse sendMailResponse;
	
	
	public string PHPUrl ="http://www.gameserver.example/PhpMailer/sendmail.php";
	public string MailName = "DesertStorm";
	public string MailTo = "recipient@mail.example";
	public string MailFrom = "info@gameserver.example";
	public string MailSubject = "Subject !";
	public string MailMessage = "Test Message !";
	public bool SendTestOnStart = false;
	
	public int SendError = 0;
	public string nmSendError = string.Empty;
	
	public UIInput InputBox = null;
	
	void Start () {
		
		// Sends once at start only when the inspector flag is set.
		if(SendTestOnStart)
		{
		 Send();
		}
	    
	}
	public void Send() {
		
	    // The form fields are read from the public fields at the moment of the call.
	    WWWForm form = new WWWForm();
		form.AddField("name", MailName);
		form.AddField("from", MailFrom);
	    form.AddField("to", MailTo);
	    form.AddField("subject", MailSubject);
	    form.AddField("message", MailMessage);
		
	    WWW w = new WWW(PHPUrl, form);
	    Debug.Log("sending to " + MailTo);
	    StartCoroutine(WaitForRequest(w));
	}
	
	IEnumerator WaitForRequest(WWW www)
	{
	    // Resumes once the request completes; a null error means the request succeeded.
	    yield return www;
	    // check for errors
	    if (www.error == null)
	    {
	        Debug.Log("WWW Ok!: " + www.text);
	        
	        if(sendMailResponse != null)
	        {
	         sendMailResponse(www.text);
	        }
	        
	    } else {
	        Debug.Log("WWW Error: "+ www.error);
	        
	        if(sendMailResponse != null)
	        {
	         // Failures go to the same delegate as successes, so callers must tell the two apart
	         // from the text itself.
	         sendMailResponse(www.error);
	        }
	        
	        
	    }    
	}
}
