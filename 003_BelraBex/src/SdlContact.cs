using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A guest or a company's contact person, one row of SdContacts.</summary>
    public partial class SdlContact
    {
        public int ContactID { get; set; } = -1;
        public int VenueID { get; set; } = -1;
        public int accountID { get; set; } = -1;
        public string Firstname { get; set; } = "";
        public string Lastname { get; set; } = "";
        public string EmailAddress { get; set; } = "";
        public string TelNumberCell { get; set; } = "";

        public SdlContact() { }

        public SdlContact(int pContactID)
        {
            SdlDB.LoadRow(this, "SdContacts", "ContactID=" + pContactID.ToString());
        }

        /// <summary>
        /// Fetches the Booking.com reviews that the CRS holds for the venue and stores those not yet stored
        /// in SdGuestReviews, with the reservation and guest of their CRS folio.
        /// </summary>
        public static bool RetrieveBDCGuestReviews(out string errorMsg)
        {
            errorMsg = "";
            try
            {
                foreach (SPMS2CRS.BDCGuestReview review in SdlDB.PMS2WEB.GetBDCGuestReviews(SdlCache.ActiveVenueID))
                {
                    if (SBase.Utils.CountRows("SdGuestReviews", "WHERE ReviewID=" + review.ReviewID) > 0) continue;
                    SdhReservation reservation = new SdhReservation();
                    reservation.LoadByCRSFolio(review.CRSFolio, review.VenueID);
                    SdlDB.Execute("INSERT INTO SdGuestReviews (ReviewID, VenueID, ReservationID, ContactID, ReviewDate, Score, Comments) VALUES (" +
                                  review.ReviewID + "," + review.VenueID + "," + SdlDB.SQLSetIdStr(reservation.ReservationID) + "," + SdlDB.SQLSetIdStr(reservation.ContactID) + ",'" +
                                  review.ReviewDate.ToString("yyyy-MM-dd HH:mm:ss") + "'," + review.Score.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                                  SBase.Utils.SQLString(review.Comments, true) + ")");
                }
                return true;
            }
            catch (System.Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }
    }

    /// <summary>A company, agent or other account, one row of SdAccounts.</summary>
    public partial class SdlAccount
    {
        public int AccountID { get; set; } = -1;
        public string Name { get; set; } = "";
        public string AccountNumber { get; set; } = "";
        public string emailAddress { get; set; } = "";

        public SdlAccount() { }

        public SdlAccount(int pAccountID)
        {
            SdlDB.LoadRow(this, "SdAccounts", "AccountID=" + pAccountID.ToString());
        }

        /// <summary>The contact people of the account.</summary>
        public static List<SdlContact> GetContacts(int pAccountID)
        {
            List<int> ids = SdlDB.Query("SELECT ContactID FROM SdContacts WHERE AccountID=" + pAccountID.ToString() + " ORDER BY ContactID", r => r.GetInt32(0));
            return ids.ConvertAll(id => new SdlContact(id));
        }
    }
}
