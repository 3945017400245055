/*
 * Sends a reservation's confirmation document as an HTML email when the active venue's settings
 * call for it, and returns whether it was sent. It loads the reservation, works out the contact
 * and billing account, picks one of four document ids from the venue, fills the document's
 * variables and sends its body through SdlMapiEmail. A failure returns false after it is logged,
 * unless the caller asks for errors to be thrown.
 */
using System;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Sends the venue's confirmation document when its settings ask for it (DoAutoSendDocs with AutoSendAccomConfirmation):
    /// on a reservation's confirmation, and on a payment saved to a reservation.
    /// </summary>
    public static class AutomateWebCorrespondence
    {
        public static bool DoAutomatedCorrespondence(Enums.AutomatedCorrespondenceType pType, int pContactID, int pReservationID, SdhTransaction pTransaction, bool pShowErrors)
        {
            try
            {
                SdlVenueInfo venue = SdlCache.ActiveVenue;
                if (!venue.DoAutoSendDocs || !venue.AutoSendAccomConfirmation || pReservationID <= 0)
                    return false;
                // A transaction call sends only for a payment: a missing transaction, or one with
                // no payment type, sends nothing.
                if (pType == Enums.AutomatedCorrespondenceType.Transactions && (pTransaction == null || pTransaction.PaymentTypeID <= 0))
                    return false;

                SdhReservation reservation = new SdhReservation();
                if (!reservation.Load(pReservationID))
                    return false;
                int contactID = pContactID > 0 ? pContactID : reservation.ContactID;
                // An agent takes precedence over the other account; with neither, the email goes
                // to the guest's own address.
                int accountID = reservation.AgentID > 0 ? reservation.AgentID : reservation.OtherAccID;
                bool isGroup = reservation.GroupReservationFolio > 0;
                // Example: an agent booking in a group folio uses ConfirmGroupCompanyDocumentID,
                // and a guest booking outside a group uses ConfirmGuestDocumentID; an unset id
                // stops the send.
                int docID = accountID > 0 ? (isGroup ? venue.ConfirmGroupCompanyDocumentID : venue.ConfirmCompanyDocumentID)
                                          : (isGroup ? venue.ConfirmGroupGuestDocumentID : venue.ConfirmGuestDocumentID);
                if (docID <= 0)
                    return false;

                SdhHTMLDoc doc = new SdhHTMLDoc(docID);
                doc.AddVariables(docID, pReservationID, contactID, accountID, -1, venue.InterfaceUserID, Enums.HTMLDocType.Custom, Enums.InvoiceType.Custom);
                string to = accountID > 0 ? new SdlAccount(accountID).emailAddress : new SdlContact(contactID).EmailAddress;
                List<string> cc = new List<string>();
                if (!string.IsNullOrEmpty(venue.AutomatedNotifyEmail1)) cc.Add(venue.AutomatedNotifyEmail1);
                if (!string.IsNullOrEmpty(venue.AutomatedNotifyEmail2)) cc.Add(venue.AutomatedNotifyEmail2);
                Email email = new Email
                {
                    Body = doc.HTMLBody,
                    Subject = venue.Name + " - " + doc.Name,
                    TO = new List<string> { to },
                    CC = cc,
                    BCC = new List<string>(),
                    AttachFile = new List<string>(),
                    AttachHTML = new List<SdhHTMLDoc>()
                };
                return new SdlMapiEmail().SendDirectEmail(email, string.IsNullOrEmpty(venue.EmailManager) ? "no-reply@mail.example" : venue.EmailManager);
            }
            catch (Exception ex)
            {
                // With pShowErrors the exception reaches the caller unlogged; otherwise it is
                // logged as an error and false is returned.
                if (pShowErrors) throw;
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }
        }
    }
}
