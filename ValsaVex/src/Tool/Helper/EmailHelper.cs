/*
 * Extends Net.Email with server and sender properties backed by settings, and a high-priority send
 * that reports nothing on failure.
 */
using ValsaVex.Tool.GlobalAppSettings;
using System;
using System.Net.Mail;

namespace ValsaVex.Tool.Helper
{    
    public class EmailHelper : Net.Email
    {
        private Net.Email EmailHolder { get; set; }

        /// <summary>
        /// Reads the configured server on each access. The constructor's host argument, not this
        /// property, is what reaches the base class.
        /// </summary>
        public string SmtpServerAddress
        {
            get
            {
                return GlobalAppSettings.GlobalAppSettings.SmtpEmailServerAddress;
            }
        }
        public string GlobalSender
        {
            get
            {
                return GlobalAppSettings.GlobalAppSettings.GlobalSenderEmailAddress;
            }
        }

        //Constructor for the Email Class - The Server Address is needed for sending mail

        public EmailHelper(string host)
            : base(host)
        { }

        /// <summary>
        /// Sets Priority to High before sending and swallows every exception, so the caller cannot
        /// tell whether the message went out.
        /// </summary>
        public void SendTyroActivities(string senderemailaddress)
        {
            try
            {
                // Set email priority 
                Priority = MailPriority.High;

                // Send the Email 
                this.Send(senderemailaddress, null);
            }
            catch (Exception)
            { }
        }
    }
}
