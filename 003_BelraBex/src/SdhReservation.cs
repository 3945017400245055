using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A reservation, one row of SdReservations.</summary>
    public partial class SdhReservation
    {
        public int ReservationID { get; set; } = -1;
        public int VenueID { get; set; } = -1;
        public int ContactID { get; set; } = -1;
        public int OtherAccID { get; set; } = -1;
        public int AgentID { get; set; } = -1;
        public int GroupReservationFolio { get; set; } = -1;
        public int RateNameID { get; set; } = -1;
        public int CRSFolio { get; set; } = -1;
        public int CancelByUserID { get; set; } = -1;
        public DateTime DateArrival { get; set; } = DateTime.Today;
        public DateTime DateDepart { get; set; } = DateTime.Today.AddDays(1);
        public DateTime DateCreated { get; set; } = DateTime.Now;
        public bool IsActive { get; set; } = true;
        public bool IsConfirmed { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsConference { get; set; }
        public bool IsConfRoom { get; set; }
        public bool NoShow { get; set; }
        public DateTime CancelDate { get; set; }
        public decimal Balance { get; set; }

        public bool Load(int pReservationID)
        {
            return SdlDB.LoadRow(this, "SdReservations", "ReservationID=" + pReservationID.ToString());
        }

        public bool LoadByCRSFolio(int pCRSFolio, int pVenueID)
        {
            return SdlDB.LoadRow(this, "SdReservations", "CRSFolio=" + pCRSFolio.ToString() + " AND VenueID=" + pVenueID.ToString());
        }

        /// <summary>Cancels the reservation and reverses its transactions.</summary>
        public void Cancel(int pUserID)
        {
            SdlDB.Execute("UPDATE SdReservations SET IsActive=0, IsCancelled=1, CancelDate=NOW(), CancelByUserID=" + SdlDB.SQLSetIdStr(pUserID) +
                          " WHERE ReservationID=" + ReservationID.ToString());
            SdhTransaction.CancelAllTransactions(ReservationID, pUserID);
        }

        public static int GetContactID(int pReservationID)
        {
            return Convert.ToInt32(SdlDB.Scalar("SELECT ContactID FROM SdReservations WHERE ReservationID=" + pReservationID.ToString()) ?? -1);
        }

        /// <summary>The first and last name of the reservation's guest.</summary>
        public static string GetGuestName(int pReservationID)
        {
            return Convert.ToString(SdlDB.Scalar("SELECT TRIM(CONCAT(COALESCE(c.Firstname,''),' ',COALESCE(c.Lastname,''))) FROM SdReservations r" +
                                                 " JOIN SdContacts c ON c.ContactID=r.ContactID WHERE r.ReservationID=" + pReservationID.ToString()));
        }
    }
}
