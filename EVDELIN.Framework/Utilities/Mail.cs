using System;
using System.Net.Mail;
using Spring.Context.Support;

namespace EVDELIN.Framework.Utilities
{
    /// <summary>
    /// Sends mail through the SmtpClient configured as "SmtpClient" in the Spring context.
    /// </summary>
    public class Mail
    {
        private static SmtpClient smtpClient;

        static Mail()
        {
            // Resolved once on first use; one client instance is shared by all senders, which take
            // turns on it, as it sends one message at a time.
            smtpClient = (SmtpClient)ContextRegistry.GetContext().GetObject("SmtpClient");
        }

        public static void Send(MailMessage mailMessage)
        {
            try
            {
                lock (smtpClient)
                {
                    smtpClient.Send(mailMessage);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    }
}
