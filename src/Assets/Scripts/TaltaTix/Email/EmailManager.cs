/*
 * Sends an HTML email through Gmail's SMTP server on port 587 with SSL enabled, and reports the
 * result as a bool. The plain-text message has each newline turned into a line break and is
 * wrapped in html and body tags. The sender address is also the SMTP login user name. The config
 * overload only unpacks an EmailSenderConfig asset into the string overload, and every call builds
 * a new SmtpClient through SetupGmailSmtpClient.
 */
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using System;
using TaltaTix.Log;

namespace TaltaTix.Email
{
    public static class EmailManager
    {
        /// <summary>
        /// Send email return true if send email successful.
        /// </summary>
        public static bool SendEmail(string senderEmail, string senderPassword, string subject, string message, params string[] receivers)
        {
            // Create a message and set up the recipients.
            MailMessage mailMessage = new MailMessage();

            //send email from
            mailMessage.From = new MailAddress(senderEmail);

            //send email to 
            foreach (string receiver in receivers)
            {
                // Each receiver string is added as a To address; an empty receivers array adds
                // none.
                mailMessage.To.Add(receiver);
            }

            //title
            mailMessage.Subject = subject;

            //set true if html formatting
            mailMessage.IsBodyHtml = true;

            //content
            message = message.Replace("\n", "<br />");
            // Example: the message "Hi\nThere" becomes the body "<html><body>Hi<br
            // />There</body></html>". A null message throws in the Replace call above, before any
            // sending.
            mailMessage.Body = "<html><body>" + message + "</body></html>";

            NetworkCredential emailSenderCredential = new NetworkCredential(senderEmail, senderPassword);

            //send email via gmail smpt
            var smtpClient = SetupGmailSmtpClient(emailSenderCredential);
            // Only the Send call is guarded. The addresses, credential and client above are built
            // outside the try, so an exception there reaches the caller instead of becoming a
            // false return. Only SmtpException is caught; any other exception type from Send also
            // propagates.
            try
            {
                smtpClient.Send(mailMessage);
                return true;
            }
            catch (SmtpException e)
            {
                string output = string.Empty;

                //Gmail requires access to "less secure app" for outer gmail to send email.
                switch ((int)e.StatusCode)
                {
                    case 535: //incorrect pass
                        output = "Incorrect email address or password!\n";
                        break;
                    case 534:
                        output = "Please check your email. Check for security mail and allow less secure apps\n";
                        break;
                    default:
                        output = "Unhandle exception CODE SmtpException:" + (int)e.StatusCode + "\n";
                        break;
                }

                output += e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the address and password from the asset and forwards them unchanged; a null
        /// senderConfig throws before any mail is built.
        /// </summary>
        public static bool SendEmail(EmailSenderConfig senderConfig, string subject, string message, params string[] receivers)
        {
            return SendEmail(senderConfig.EmailAddress, senderConfig.Password, subject, message, receivers);
        }

        /// <summary>
        /// Creates a fresh client for each send, using the given credential instead of the default
        /// credentials. Timeout is in milliseconds, so 20000 allows 20 seconds for the synchronous
        /// Send.
        /// </summary>
        static SmtpClient SetupGmailSmtpClient(NetworkCredential userEmailPassword)
        {
            //send via gmail
            var client = new SmtpClient("smtp.gmail.com", 587)
            {
                UseDefaultCredentials = false,
                Credentials = userEmailPassword,
                EnableSsl = true,
                Timeout = 20000
            };
            return client;

        }
    }
}
