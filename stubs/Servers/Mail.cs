// Stands in for the PHP mailer that SendMail posts to (PhpMailer/sendmail.php): it takes the form
// {name, from, to, subject, message}, keeps the mail (nothing is delivered) and answers with a line
// naming the recipient; without a recipient address it answers 400.
using System.Collections.Generic;

namespace Servers
{
	public class Mail : IStandInModule
	{
		public class Message { public string Name, From, To, Subject, Text; }

		/// <summary>The mails sent so far, oldest first.</summary>
		public class Sent : List<Message> { }

		public void Register(StandInServer server)
		{
			server.OnHttp("PhpMailer/sendmail.php", call =>
			{
				string to = call["to"];
				if (string.IsNullOrEmpty(to) || !to.Contains("@"))
					return new HttpReply { Status = 400, Body = "Invalid address: " + to };
				call.State.Area<Sent>().Add(new Message {
					Name = call["name"], From = call["from"], To = to, Subject = call["subject"], Text = call["message"] });
				return new HttpReply { Body = "Message has been sent to " + to };
			});
		}
	}
}
