using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// An HTML document of the venue (a row of SdHTMLDocs) whose variables, written [Table.Column]
    /// (e.g. [Reservation.DateArrival], [Contact.Firstname], [Account.Name], [Venue.Name], [User.Lastname]),
    /// are filled from the rows they name.
    /// </summary>
    public class SdhHTMLDoc
    {
        public int HTMLDocID { get; set; } = -1;
        public string Name { get; set; } = "";
        public string HTMLBody { get; set; } = "";

        public SdhHTMLDoc(int pHTMLDocID)
        {
            SdlDB.LoadRow(this, "SdHTMLDocs", "HTMLDocID=" + pHTMLDocID.ToString());
        }

        public void AddVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pUserID,
                                 Enums.HTMLDocType pDocType, Enums.InvoiceType pInvoiceType)
        {
            fill("Reservation", "SdReservations", "ReservationID", pReservationID);
            fill("Contact", "SdContacts", "ContactID", pContactID);
            fill("Account", "SdAccounts", "AccountID", pAccountID);
            // The venue always comes from the active venue, never from a parameter.
            fill("Venue", "SdVenues", "VenueID", SdlCache.ActiveVenueID);
            fill("User", "SdUsers", "UserID", pUserID);
        }

        private void fill(string pPrefix, string pTable, string pKey, int pID)
        {
            // No query runs when the id is 0 or below or the body names no variable with this
            // prefix. Unmatched variables stay in the text as written.
            if (pID <= 0 || HTMLBody.IndexOf("[" + pPrefix + ".", StringComparison.Ordinal) < 0) return;
            DataTable table = SdlDB.GetTable("SELECT * FROM " + pTable + " WHERE " + pKey + "=" + pID.ToString());
            if (table.Rows.Count == 0) return;
            foreach (DataColumn column in table.Columns)
            {
                object value = table.Rows[0][column];
                // Dates use the current culture's month names. A NULL becomes empty text.
                string text = value is DateTime ? ((DateTime)value).ToString("dd MMM yyyy") : Convert.ToString(value);
                // Values are HTML-encoded so an & or < in data cannot break the markup. The match
                // is case-sensitive and must name the column exactly.
                HTMLBody = HTMLBody.Replace("[" + pPrefix + "." + column.ColumnName + "]", System.Net.WebUtility.HtmlEncode(text));
            }
        }

        /// <summary>The folder documents are saved in: appSetting DocumentFolder, else Documents beside the program.</summary>
        public static string DocumentFolder
        {
            get { return Utils.GetSetting("DocumentFolder", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documents")); }
        }

        /// <summary>
        /// Renders the document to a PDF file in the document folder, named by its reservation (else contact or account)
        /// and its name, with wkhtmltopdf, and returns its path (the open, print and email flags are the desktop's: this saves only).
        /// </summary>
        public static string SaveToPDF(SdhHTMLDoc pDoc, int pContactID, int pAccountID, int pReservationID, bool pOpen, bool pPrint, bool pEmail)
        {
            string owner = pReservationID > 0 ? "Res" + pReservationID : pContactID > 0 ? "Contact" + pContactID : "Account" + pAccountID;
            Directory.CreateDirectory(DocumentFolder);
            // Characters not allowed in file names are replaced by underscores. Reservation 12
            // with document "a/b" gives Res12_a_b.pdf.
            string pdf = Path.Combine(DocumentFolder, owner + "_" + string.Join("_", pDoc.Name.Split(Path.GetInvalidFileNameChars())) + ".pdf");
            // GetTempFileName creates an empty file. The HTML is written beside it under a name
            // with .html added, and finally removes both.
            string temp = Path.GetTempFileName();
            string html = temp + ".html";
            File.WriteAllText(html, pDoc.HTMLBody);
            try
            {
                ProcessStartInfo start = new ProcessStartInfo(Utils.GetSetting("WkHtmlToPdf", "wkhtmltopdf"), "--quiet \"" + html + "\" \"" + pdf + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                // Offscreen lets wkhtmltopdf's Qt run with no display.
                start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (Process process = Process.Start(start))
                {
                    // Standard error is read to the end before WaitForExit. Waiting first can
                    // block once the pipe's buffer fills.
                    string errors = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    // The exit code is not checked. Only the PDF's existence decides.
                    if (!File.Exists(pdf)) throw new Exception("wkhtmltopdf made no PDF: " + errors);
                }
            }
            finally
            {
                File.Delete(html);
                File.Delete(temp);
            }
            return pdf;
        }
    }
}
