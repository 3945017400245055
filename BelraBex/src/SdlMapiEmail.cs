/*
 * Sends one HTML email over SMTP, built from an Email value object. SendDirectEmail turns the
 * three recipient lists into message addresses through addAddresses, attaches files and in-memory
 * HTML documents, and then sends with a client that takes its host from the application
 * configuration.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Net.Configuration;
using System.IO;
using System.Net.Mail;
using System.Text;

namespace BelraBex
{
    /// <summary>
    /// Plain carrier for one message; any of its lists may be null, and the sender treats a null
    /// list as empty.
    /// </summary>
    public class Email
    {
        public string Body { get; set; }
        public string Subject { get; set; }
        public List<string> TO { get; set; }
        public List<string> CC { get; set; }
        public List<string> BCC { get; set; }
        public List<string> AttachFile { get; set; }
        public List<SdhHTMLDoc> AttachHTML { get; set; }
    }

    /// <summary>Sends mail through the SMTP settings of App.config (system.net/mailSettings).</summary>
    public class SdlMapiEmail
    {
        /// <summary>
        /// Returns false without contacting the SMTP server when no To address survives parsing,
        /// even if CC or BCC have some. Otherwise it returns true once Send returns, and any
        /// failure in building or sending surfaces as an exception.
        /// </summary>
        public bool SendDirectEmail(Email pEmail, string pFrom)
        {
            using (MailMessage message = new MailMessage { From = new MailAddress(pFrom), Subject = pEmail.Subject, Body = pEmail.Body, IsBodyHtml = true })
            {
                addAddresses(message.To, pEmail.TO);
                addAddresses(message.CC, pEmail.CC);
                addAddresses(message.Bcc, pEmail.BCC);
                if (message.To.Count == 0) return false;
                foreach (string file in pEmail.AttachFile ?? new List<string>())
                    message.Attachments.Add(new Attachment(file));
                foreach (SdhHTMLDoc doc in pEmail.AttachHTML ?? new List<SdhHTMLDoc>())
                    message.Attachments.Add(new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(doc.HTMLBody)), doc.Name + ".html", "text/html"));
                using (SmtpClient client = new SmtpClient())
                {
                    // Mono's SmtpClient reads the host from App.config but not the delivery method and pickup folder.
                    SmtpSection settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    // Only the pickup-directory case is copied over; for any other delivery method
                    // the client keeps its own defaults.
                    if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.DeliveryMethod = settings.DeliveryMethod;
                        client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    client.Send(message);
                }
                return true;
            }
        }

        private static void addAddresses(MailAddressCollection pCollection, List<string> pAddresses)
        {
            foreach (string address in pAddresses ?? new List<string>())
                foreach (string part in address.Split(';'))
                    if (!string.IsNullOrWhiteSpace(part)) pCollection.Add(part.Trim());
        }
    }
}
