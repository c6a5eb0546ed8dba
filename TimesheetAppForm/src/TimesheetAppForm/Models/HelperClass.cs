using System;
using System.Net.Mail;
using System.Web;
using ValsaVex.Net;
using ValsaVex.Tool.GlobalAppSettings;

namespace TimesheetAppForm.Models
{
    public static class HelperClass
    {
        /// <summary>True when the text is one well-formed e-mail address and nothing else.</summary>
        public static bool IsValidEmail(string email)
        {
            try
            {
                return new MailAddress(email).Address == email;
            }
            catch
            {
                // null, empty and malformed input
                return false;
            }
        }

        /// <summary>The address of the client of the current request ("" outside a request).</summary>
        public static string GetClientIP()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return "";
            }
            return context.Request.UserHostAddress ?? "";
        }

        /// <summary>
        /// Sends an HTML e-mail through the library's Net.Email: the SMTP host is the ExchangeServer
        /// setting, the sender GlobalSenderEmail, delivery as the config's mailSettings say.
        /// </summary>
        public static void SendEmail(string to, string subject, string htmlBody, string cc = null)
        {
            using (Email mail = new Email(GlobalAppSettings.SmtpEmailServerAddress))
            {
                mail.Subject = subject;
                mail.IsBodyHtml = true;
                mail.Body = htmlBody;
                mail.Send(to, cc);
            }
        }
    }
}
