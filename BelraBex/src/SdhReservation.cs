/*
 * Holds one reservation row and its ordered guest contacts. SdlDB.LoadRow and SdlDB.SaveEntity
 * move the row between this object and SdReservations, while the contact list is handled
 * separately in SdReservationContacts. Load reads the row before the contacts, and Save writes the
 * row before the contacts, so the contact rows use the reservation's id as it stands after the row
 * is saved. Cancel updates the database row and hands the transactions to SdhTransaction to be
 * reversed. The static helpers read single values without building an object.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A reservation, one row of SdReservations, with its contacts (SdReservationContacts).</summary>
    public partial class SdhReservation
    {
        /// <summary>
        /// -1 is the "none" value for every id field here, while the counts, flags and amounts
        /// start at zero or false.
        /// </summary>
        public int ReservationID { get; set; } = -1;
        public int VenueID { get; set; } = -1;
        public int FromVenueID { get; set; } = -1;
        public int ContactID { get; set; } = -1;
        public int OtherAccID { get; set; } = -1;
        public int AgentID { get; set; } = -1;
        public int IntTourOperatorID { get; set; } = -1;
        public int BookedByContactID { get; set; } = -1;
        public int PaymentContactID { get; set; } = -1;
        public int GroupReservationFolio { get; set; } = -1;
        public int ProductID { get; set; } = -1;
        public int RateNameID { get; set; } = -1;
        public int CustomRateID { get; set; } = -1;
        public int CRSFolio { get; set; } = -1;
        public int CRS_GroupID { get; set; } = -1;
        public int ChannelID { get; set; } = -1;
        public int UserID { get; set; } = -1;
        public int CancelByUserID { get; set; } = -1;
        public int ReferalID { get; set; } = -1;
        public int MarketCatID { get; set; } = -1;
        public int ReservationText3ID { get; set; } = -1;
        public int ResReasonID { get; set; } = -1;
        public int ReservationStatusID { get; set; } = -1;
        public int CurrencyNumber { get; set; } = -1;
        public int Adults { get; set; }
        public int Child1 { get; set; }
        public int Child2 { get; set; }
        public int Child3 { get; set; }
        /// <summary>
        /// A new reservation defaults to one night: it arrives today at midnight and departs
        /// tomorrow, and DateCreated keeps the moment the object was built.
        /// </summary>
        public DateTime DateArrival { get; set; } = DateTime.Today;
        public DateTime DateDeparture { get; set; } = DateTime.Today.AddDays(1);
        public DateTime DateCreated { get; set; } = DateTime.Now;
        /// <summary>
        /// Dates with no initialiser stay DateTime.MinValue until they are loaded or set.
        /// </summary>
        public DateTime CancelDate { get; set; }
        public DateTime CurrencyDateTime { get; set; }
        public DateTime VCCChargeStartDate { get; set; }
        public DateTime VCCChargeEndDate { get; set; }
        public DateTime VCCExpireDate { get; set; }
        public string ETA { get; set; } = "";
        public string ETD { get; set; } = "";
        public string Voucher { get; set; } = "";
        public string Remarks { get; set; } = "";
        public string GroupName { get; set; } = "";
        public string CreatedBy { get; set; } = "";
        public string CancelReason { get; set; } = "";
        public string UserText1 { get; set; } = "";
        public string UserText3 { get; set; } = "";
        public string WebResNumber { get; set; } = "";
        public string VCCCardNumber { get; set; } = "";
        public string VCCSeriesCode { get; set; } = "";
        public bool IsActive { get; set; } = true;
        public bool IsConfirmed { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsConference { get; set; }
        public bool IsConfRoom { get; set; }
        public bool IsTempStorage { get; set; }
        public bool NoShow { get; set; }
        public bool NoMove { get; set; }
        public bool ChargeMaster { get; set; }
        public bool AgentAsked { get; set; }
        public bool CommissionRecalc { get; set; }
        public bool CRS_MustCancelBooking { get; set; }
        public bool FromOwnWebsite { get; set; }
        public bool VirtualCC { get; set; }
        public bool HasVirtualCardPayment { get; set; }
        public bool OnlineCommissionDeducted { get; set; }
        public bool NoChargeUnitPrice { get; set; }
        public bool NoChargeSingleAdult { get; set; }
        public bool NoChargeSharingAdult { get; set; }
        public bool NoChargeExtraAdult { get; set; }
        public bool NoChargeChild1 { get; set; }
        public bool NoChargeChild2 { get; set; }
        public bool NoChargeChild3 { get; set; }
        public decimal Balance { get; set; }
        public decimal AccommodationTotal { get; set; }
        public decimal RateTotal { get; set; }
        public decimal DepositAmount { get; set; }
        public decimal CurrencyRate { get; set; }
        public decimal OnlineCommissionAmount { get; set; }
        public float OnlineCommissionPerc { get; set; }
        public double OnlineDepositTotal { get; set; }
        public decimal VCCMaxAmount { get; set; }
        public decimal VCCChargedAmount { get; set; }
        public decimal PricePerDayUnit { get; set; }
        public decimal PricePerDaySingle { get; set; }
        public decimal PricePerDaySharing { get; set; }
        public decimal PricePerDayExtraAdult { get; set; }
        public decimal PricePerDayChild1 { get; set; }
        public decimal PricePerDayChild2 { get; set; }
        public decimal PricePerDayChild3 { get; set; }

        /// <summary>The departure date under its column's name.</summary>
        public DateTime DateDepart { get { return DateDeparture; } set { DateDeparture = value; } }

        /// <summary>Whether a save is to mark the product's availability for the CRS; the save's own instruction, not stored.</summary>
        public bool UpdateAvailability;

        /// <summary>
        /// The position in this list becomes SortOrder when the reservation is saved, starting at
        /// 0.
        /// </summary>
        public List<SdlContact> Contacts = new List<SdlContact>();

        /// <summary>
        /// When no row matches, false is returned and Contacts is left as it was. Otherwise the
        /// contacts replace the list in SortOrder order, so loading twice does not double them.
        /// </summary>
        public bool Load(int pReservationID)
        {
            if (!SdlDB.LoadRow(this, "SdReservations", "ReservationID=" + pReservationID.ToString())) return false;
            // Each contact is built from its id alone, in the order the query returns them.
            Contacts = SdlDB.Query("SELECT ContactID FROM SdReservationContacts WHERE ReservationID=" + pReservationID + " ORDER BY SortOrder", r => new SdlContact(r.GetInt32(0)));
            return true;
        }

        /// <summary>Saves the reservation (a new one gets its id) and its list of contacts.</summary>
        public bool Save()
        {
            // The row must be saved first, because the contact rows below are written with
            // ReservationID as it stands after this call.
            if (!SdlDB.SaveEntity(this, "SdReservations", "ReservationID")) return false;
            // Deleting and then re-inserting makes the stored rows match the list exactly, so
            // removed or reordered contacts leave no stale rows behind.
            SdlDB.Execute("DELETE FROM SdReservationContacts WHERE ReservationID=" + ReservationID);
            // SortOrder is the list index, so three contacts are stored as 0, 1 and 2. A null list
            // leaves the reservation with no contact rows at all.
            for (int i = 0; Contacts != null && i < Contacts.Count; i++)
                SdlDB.Execute("INSERT INTO SdReservationContacts (ReservationID, ContactID, SortOrder) VALUES (" + ReservationID + "," + Contacts[i].ContactID + "," + i + ")");
            return true;
        }

        public bool LoadByCRSFolio(int pCRSFolio, int pVenueID)
        {
            // The CRS folio is looked up only within the given venue. An id of zero or less
            // returns false without calling Load, so this object stays unchanged.
            int id = SdlDB.SQLGetId(SdlDB.Scalar("SELECT ReservationID FROM SdReservations WHERE CRSFolio=" + pCRSFolio.ToString() + " AND VenueID=" + pVenueID.ToString()));
            return id > 0 && Load(id);
        }

        /// <summary>Cancels the reservation and reverses its transactions.</summary>
        public void Cancel(int pUserID)
        {
            // Only the database row is updated, and this object's IsActive, IsCancelled,
            // CancelDate and CancelByUserID keep their old values. CancelDate takes the database's
            // own clock through NOW().
            SdlDB.Execute("UPDATE SdReservations SET IsActive=0, IsCancelled=1, CancelDate=NOW(), CancelByUserID=" + SdlDB.SQLSetIdStr(pUserID) +
                          " WHERE ReservationID=" + ReservationID.ToString());
            // The reason is passed as empty, and the defaults apply: every open transaction of the
            // reservation is reversed, not only accommodation, and the stored balance is
            // recomputed.
            SdhTransaction.CancelAllTransactions(ReservationID, pUserID, "");
        }

        public static int GetContactID(int pReservationID)
        {
            // When Scalar returns null, -1 is converted in its place.
            return Convert.ToInt32(SdlDB.Scalar("SELECT ContactID FROM SdReservations WHERE ReservationID=" + pReservationID.ToString()) ?? -1);
        }

        /// <summary>The first and last name of the reservation's guest.</summary>
        public static string GetGuestName(int pReservationID)
        {
            // SdlDB.FullNameSql builds the name expression over the contact alias c. When Scalar
            // returns null, Convert.ToString gives an empty string.
            return Convert.ToString(SdlDB.Scalar("SELECT " + SdlDB.FullNameSql("c") + " FROM SdReservations r" +
                                                 " JOIN SdContacts c ON c.ContactID=r.ContactID WHERE r.ReservationID=" + pReservationID.ToString()));
        }
    }
}
