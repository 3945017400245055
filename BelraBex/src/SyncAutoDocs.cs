/*
 * Sends automated correspondence for reservations as one step of a data sync, then optionally runs
 * auto-cancellation. Sync loads the automation entries. When any entry past index 0 is active, it
 * selects reservations by an arrival or departure date offset from today. For each reservation
 * that loads, it sends an SMS, or renders a document to PDF and emails it, or both. Email
 * recipients come from the agent's or other account's contacts, falling back to the account itself
 * or to the guest contact, and failures are logged and turned into a false result rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SPMS2CRS;
using Structs;
using System.Windows.Forms;
using BelraBex;
using System.Data;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Holds only the static Sync entry point and its helper; no state is kept between calls.
    /// </summary>
    public class SyncAutoDocs
    {
        /// <summary>
        /// Returns true once the correspondence pass and the optional auto-cancel finish without an
        /// exception. Everything runs inside one try, so an exception while sending for one
        /// reservation stops all later entries and also skips auto-cancel for that run.
        /// </summary>
        public static bool Sync()
        {
            try
            {
                List<AutomateEntry> automateDocs = AutomateCorrespondence.LoadAutomateEntries();
                // A null or empty list, or one whose entries after index 0 are all inactive, skips
                // every query.
                if (automateCorrespondenceActive(automateDocs))
                {
                    // One reservation object is reused for every ID, and Load refills it before
                    // each send, so its fields describe the current reservation only after a
                    // successful Load.
                    SdhReservation reservation = new SdhReservation();
                    // The entry's position picks the query: indices 1 and 2 match the arrival
                    // date, 3 and 4 a past departure date, and 5 and up a future departure date.
                    for (int i = 1; i < automateDocs.Count; i++)
                    {
                        if (automateDocs[i].Active)
                        {
                            int resID;
                            List<int> resIds = new List<int>();
                            if (i <= 2)
                            {
                                // Only active reservations that are not conferences, not
                                // conference rooms and not no-shows qualify. The boolean literals
                                // come from SQLBoolean, while the date goes in as a parameter.
                                string sqlSelect = "SELECT ReservationID FROM SdReservations WHERE DateArrival=@Date" +
                                " AND IsActive=" + DatabaseHandler.SQLBoolean(true) +
                                " AND IsConference=" + DatabaseHandler.SQLBoolean(false) +
                                " AND IsConfRoom=" + DatabaseHandler.SQLBoolean(false) +
                                " AND NoShow=" + DatabaseHandler.SQLBoolean(false) + "";
                                using (var sdlCommand = DatabaseHandler.GetDatabaseHandler())
                                {
                                    sdlCommand.CreateCommand(sqlSelect);
                                    // RuleValue counts days ahead of today, and .Date drops the
                                    // time so the match is on the calendar day. With RuleValue 2
                                    // run on the 10th, reservations arriving on the 12th are
                                    // picked.
                                    sdlCommand.AddParameter("@Date", DbType.Date, DateTime.Now.AddDays(automateDocs[i].RuleValue).Date, ParameterDirection.Input);
                                    using (var dataReader = sdlCommand.ExecuteReader())
                                        while (dataReader.Read())
                                        {
                                            // IDs of zero or less are dropped, so only positive
                                            // IDs reach the send loop.
                                            resID = sdlCommand.SQLGetId(dataReader, 0);
                                            if (resID > 0)
                                                resIds.Add(resID);
                                        }
                                }
                            }
                            else if (i >= 5)
                            {
                                string sqlSelect = "SELECT ReservationID FROM SdReservations WHERE DateDepart=@Date" +
                                " AND IsActive=" + DatabaseHandler.SQLBoolean(true) +
                                " AND IsConference=" + DatabaseHandler.SQLBoolean(false) +
                                " AND IsConfRoom=" + DatabaseHandler.SQLBoolean(false) +
                                " AND NoShow=" + DatabaseHandler.SQLBoolean(false) + "";
                                using (var sdlCommand = DatabaseHandler.GetDatabaseHandler())
                                {
                                    sdlCommand.CreateCommand(sqlSelect);
                                    // The departure date is RuleValue days ahead: with RuleValue 1
                                    // run on the 10th, guests leaving on the 11th are picked.
                                    sdlCommand.AddParameter("@Date", DbType.Date, DateTime.Now.AddDays(automateDocs[i].RuleValue).Date, ParameterDirection.Input);
                                    using (var dataReader = sdlCommand.ExecuteReader())
                                        while (dataReader.Read())
                                        {
                                            resID = sdlCommand.SQLGetId(dataReader, 0);
                                            if (resID > 0)
                                                resIds.Add(resID);
                                        }
                                }
                            }
                            else
                            {
                                string sqlSelect = "SELECT ReservationID FROM SdReservations WHERE DateDepart=@Date" +
                                " AND IsActive=" + DatabaseHandler.SQLBoolean(true) +
                                " AND IsConference=" + DatabaseHandler.SQLBoolean(false) +
                                " AND IsConfRoom=" + DatabaseHandler.SQLBoolean(false) +
                                " AND NoShow=" + DatabaseHandler.SQLBoolean(false) + "";
                                using (var sdlCommand = DatabaseHandler.GetDatabaseHandler())
                                {
                                    sdlCommand.CreateCommand(sqlSelect);
                                    // RuleValue is negated here, so this branch looks back: with
                                    // RuleValue 3 run on the 10th, it picks guests who departed on
                                    // the 7th.
                                    sdlCommand.AddParameter("@Date", DbType.Date, DateTime.Now.AddDays(automateDocs[i].RuleValue * -1).Date, ParameterDirection.Input);
                                    using (var dataReader = sdlCommand.ExecuteReader())
                                        while (dataReader.Read())
                                        {
                                            resID = sdlCommand.SQLGetId(dataReader, 0);
                                            if (resID > 0)
                                                resIds.Add(resID);
                                        }
                                }
                            }

                            foreach (int res in resIds)
                            {
                                // Reservations that fail to load are skipped silently.
                                if (reservation.Load(res))
                                {
                                    // SMS needs both the venue's webservice setting and the
                                    // entry's own flag. It is independent of the document branch
                                    // below, so one entry can send both.
                                    if (SdlCache.ActiveVenue.AllowSMSWebservice && automateDocs[i].SendSMS)
                                        GuestOnlineAccount.SendSMS(reservation, automateDocs[i].SMSText, SdlCache.ActiveVenue.InterfaceUserID);

                                    // A document goes out only when the entry has a positive
                                    // template ID.
                                    if (automateDocs[i].SendDOC && automateDocs[i].DOCID > 0)
                                    {
                                        SdhHTMLDoc doc = new SdhHTMLDoc(automateDocs[i].DOCID);
                                        // The template's variables are filled from this
                                        // reservation before the PDF is saved, and the same filled
                                        // HTML body becomes the email body below.
                                        doc.AddVariables(automateDocs[i].DOCID, reservation.ReservationID, reservation.ContactID, reservation.OtherAccID, -1, SdlCache.ActiveVenue.InterfaceUserID, Enums.HTMLDocType.Custom, Enums.InvoiceType.Custom);
                                        SdhHTMLDoc.SaveToPDF(doc, reservation.ContactID, reservation.OtherAccID, reservation.ReservationID, false, false, false);
                                        List<string> to = new List<string>();
                                        // An agent takes priority over the other account; with
                                        // neither, the reservation's own contact is the recipient.
                                        if (reservation.OtherAccID > 0 || reservation.AgentID > 0)
                                        {
                                            List<SdlContact> AccConts = new List<SdlContact>();
                                            if (reservation.AgentID > 0)
                                                AccConts = SdlAccount.GetContacts(reservation.AgentID);
                                            else if (reservation.OtherAccID > 0)
                                                AccConts = SdlAccount.GetContacts(reservation.OtherAccID);

                                            if (AccConts != null)
                                            {
                                                // Each account contact address gets a trailing
                                                // semicolon; the account and guest fallbacks add
                                                // theirs without one.
                                                foreach (SdlContact cont in AccConts)
                                                    if (!String.IsNullOrEmpty(cont.EmailAddress))
                                                        to.Add(cont.EmailAddress + ";");
                                                // When no account contact has an address, the
                                                // account's own email is used instead. If
                                                // GetContacts returns null, this fallback is skipped
                                                // and the list stays empty.
                                                if (to == null || to.Count == 0)
                                                {
                                                    SdlAccount acc = new SdlAccount(reservation.AgentID > 0 ? reservation.AgentID : reservation.OtherAccID);
                                                    if (!String.IsNullOrEmpty(acc.emailAddress))
                                                        to.Add(acc.emailAddress);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            SdlContact cont = new SdlContact(reservation.ContactID);
                                            if (!String.IsNullOrEmpty(cont.EmailAddress))
                                                to.Add(cont.EmailAddress);
                                        }
                                        string CCEmail = "";
                                        if (!String.IsNullOrEmpty(SdlCache.ActiveVenue.EmailManager))
                                            CCEmail = SdlCache.ActiveVenue.EmailManager;

                                        // CCEmails always holds exactly one entry. The initializer
                                        // below uses it only when the manager address is set, and
                                        // otherwise passes an empty CC list.
                                        List<string> CCEmails = new List<string>();
                                        CCEmails.Add(CCEmail);

                                        Email email = new Email
                                        {
                                            Body = doc.HTMLBody,
                                            Subject = SdlCache.ActiveVenue.Name + " - " + doc.Name,
                                            TO = to,
                                            CC = String.IsNullOrEmpty(CCEmail) ? new List<string>(): CCEmails,
                                            BCC = new List<string>(),
                                            AttachFile = new List<string>(),
                                            AttachHTML = new List<SdhHTMLDoc>()
                                        };
                                        // The sender is the venue manager address, or a fixed
                                        // no-reply address when none is set.
                                        string from = !string.IsNullOrEmpty(SdlCache.ActiveVenue.EmailManager) ? SdlCache.ActiveVenue.EmailManager : "no-reply@mail.example";
                                        SdlMapiEmail mapiEmail = new SdlMapiEmail();
                                        // One email is sent per reservation, even when several
                                        // reservations share the same account recipients.
                                        mapiEmail.SendDirectEmail(email, from);
                                    }
                                }
                            }
                        }
                    }
                }

                // Auto-cancellation runs whether or not any correspondence rule was active, but
                // only when the venue enables it.
                if (SdlCache.ActiveVenue.AutoCancelReservations)
                    AutoCancelReservations.DoAutoCancelReservations();

                return true;
            }
            catch (Exception ex)
            {
                SdlDB.APIWriteLog(SdlCache.ActiveVenue.VenueID, ex, SdlDB.LogType.DataSync);
            }

            // This point is reached only after a logged exception. Aborting the current thread
            // raises ThreadAbortException, and the handler cancels it with ResetAbort, so the
            // thread goes on to return false. Any other exception from the abort is logged like
            // the first one.
            try
            {
                Thread.CurrentThread.Abort();
            }
            catch (ThreadAbortException)
            {
                Debug.Print("Thread Aborted!");
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                SdlDB.APIWriteLog(SdlCache.ActiveVenue.VenueID, ex, SdlDB.LogType.DataSync);
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as any entry after index 0 is active. Null, empty and single-entry
        /// lists return false.
        /// </summary>
        static bool automateCorrespondenceActive(List<AutomateEntry> automateDocs)
        {
            if (automateDocs != null && automateDocs.Count > 0)
            { // start at index 1 because 0 never uses automation rules
                for (int i = 1; i < automateDocs.Count; i++)
                {
                    if (automateDocs[i].Active)
                        return true;
                }
            }
            return false;
        }
    }
}
