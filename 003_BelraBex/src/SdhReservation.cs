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
        public DateTime DateArrival { get; set; } = DateTime.Today;
        public DateTime DateDepart { get; set; } = DateTime.Today.AddDays(1);
        public DateTime DateCreated { get; set; } = DateTime.Now;
        public bool IsActive { get; set; } = true;
        public bool IsConfirmed { get; set; }
        public bool IsCancelled { get; set; }
        public decimal Balance { get; set; }

        public bool Load(int pReservationID)
        {
            return SdlDB.LoadRow(this, "SdReservations", "ReservationID=" + pReservationID.ToString());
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
