namespace EVDELIN.Framework.Logging.Sql
{
    using System.Net.Mail;

    /// <summary>
    /// Sends one e-mail per message through the supplied SmtpClient; all properties must be set
    /// before SendMessage is called.
    /// </summary>
    public class EmailLogger
    {
        public string ToAddress { get; set; }
        public string FromAddress { get; set; }
        public SmtpClient SmtpClient { get; set; }
        public string Subject { get; set; }

        public void SendMessage(string message)
        {
            var email = new MailMessage();
            email.To.Add(ToAddress);
            email.From = new MailAddress(FromAddress);
            email.Body = message;
            email.Subject = Subject;
            // The client may be the one Mail shares, which sends one message at a time.
            lock (SmtpClient)
            {
                SmtpClient.Send(email);
            }
        }
    }
}
