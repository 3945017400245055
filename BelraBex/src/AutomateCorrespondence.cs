using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>One automated correspondence rule: its SMS and document, sent RuleValue days from the date its place picks.</summary>
    public class AutomateEntry
    {
        public int RuleNo { get; set; }
        public bool Active { get; set; }
        public int RuleValue { get; set; }
        public bool SendSMS { get; set; }
        public string SMSText { get; set; } = "";
        public bool SendDOC { get; set; }
        public int DOCID { get; set; } = -1;
    }

    public static class AutomateCorrespondence
    {
        /// <summary>The venue's automation rules (SdAutomateCorrespondence) in the order of their rule number.</summary>
        public static List<AutomateEntry> LoadAutomateEntries()
        {
            // Only the rule numbers are read here. Each entry is then loaded with its own query,
            // in RuleNo order. No rows give an empty list.
            List<int> rules = SdlDB.Query("SELECT RuleNo FROM SdAutomateCorrespondence ORDER BY RuleNo", r => r.GetInt32(0));
            return rules.ConvertAll(rule =>
            {
                AutomateEntry entry = new AutomateEntry();
                SdlDB.LoadRow(entry, "SdAutomateCorrespondence", "RuleNo=" + rule);
                return entry;
            });
        }
    }

    public static class AutoCancelReservations
    {
        /// <summary>
        /// Rule: an active, unconfirmed reservation that has not paid the venue's deposit (DepositPercentage of its charges)
        /// DepositDays after it was made is cancelled.
        /// </summary>
        public static int DoAutoCancelReservations()
        {
            SdlVenueInfo venue = SdlCache.ActiveVenue;
            // Worked example: charges of 1000 with DepositPercentage 25 give a deposit of 250.
            // Payments are stored as negative amounts, so -SUM gives what was paid, and 200 paid
            // is under 250, so the reservation is overdue. With no charges the test is 0 < 0, so
            // that reservation is never picked. A negative DepositDue counts as 0 days.
            List<int> overdue = SdlDB.Query(
                "SELECT r.ReservationID FROM SdReservations r WHERE r.IsActive=1 AND r.IsConfirmed=0 AND r.IsCancelled=0" +
                " AND r.DateCreated < NOW() - INTERVAL " + Math.Max(venue.DepositDue, 0) + " DAY" +
                " AND COALESCE((SELECT -SUM(t.Amount) FROM SdTransactions t WHERE t.ReservationID=r.ReservationID AND t.PaymentTypeID IS NOT NULL AND t.Cancel_TransactionID IS NULL),0)" +
                " < COALESCE((SELECT SUM(t.Amount) FROM SdTransactions t WHERE t.ReservationID=r.ReservationID AND t.PaymentTypeID IS NULL AND t.Cancel_TransactionID IS NULL),0) * " +
                venue.DepositPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture) + " / 100",
                r => r.GetInt32(0));
            foreach (int id in overdue)
            {
                SdhReservation reservation = new SdhReservation { ReservationID = id };
                // There is no catch here, so an exception from Cancel ends the loop and the
                // reservations already cancelled stay cancelled.
                reservation.Cancel(venue.InterfaceUserID);
                SdlDB.WriteLog("Reservation " + id + " cancelled: its deposit is overdue", SdlDB.LogType.DataSync);
            }
            // This counts the reservations found, not the cancellations confirmed.
            return overdue.Count;
        }
    }
}
