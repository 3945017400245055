/*
 * Declares the contact and account records that SdlDB.LoadRow fills from SdContacts and SdAccounts
 * rows, matching column names to property names without regard to case. The -1 and empty-string
 * defaults match what LoadRow writes for NULL columns, so an object that was never loaded looks
 * like a row of NULLs. RetrieveBDCGuestReviews reads reviews from the CRS client, matches each one
 * to a local reservation by its CRS folio, and inserts only reviews not already stored.
 * GetContacts first reads an account's contact ids and then loads each contact in a separate
 * query.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A guest or a company's contact person, one row of SdContacts.</summary>
    public partial class SdlContact
    {
        /// <summary>
        /// An id of -1 means no row; SdlDB.SaveEntity treats any key of 0 or less as new and gives
        /// it the next value from SdlSequence.
        /// </summary>
        public int ContactID { get; set; } = -1;
        public int VenueID { get; set; } = -1;
        /// <summary>
        /// Lower-case names such as accountID still bind to their columns, because SdlDB matches
        /// member names to columns ignoring case.
        /// </summary>
        public int accountID { get; set; } = -1;
        public int ContactTypeID { get; set; } = -1;
        public int TitleID { get; set; } = -1;
        public int relationshipTypeID { get; set; } = -1;
        public int CountryID { get; set; } = -1;
        public int AddressPostalCntryID { get; set; } = -1;
        public int ContactText1ID { get; set; } = -1;
        public int ContactText2ID { get; set; } = -1;
        public int CCardTypeID { get; set; } = -1;
        public int CCardExpMonth { get; set; } = -1;
        public int CCardExpYear { get; set; } = -1;
        public string Firstname { get; set; } = "";
        public string Lastname { get; set; } = "";
        public string EmailAddress { get; set; } = "";
        public string TelNumberCell { get; set; } = "";
        public string TelNumberHome { get; set; } = "";
        public string TelNumberWork { get; set; } = "";
        public string FaxNumberHome { get; set; } = "";
        public string CarRegistration1 { get; set; } = "";
        public string Comment { get; set; } = "";
        public string IDNo { get; set; } = "";
        public string PassportNo { get; set; } = "";
        public string AddressPostalAddress { get; set; } = "";
        public string AddressPostalCity { get; set; } = "";
        public string AddressPostalProv { get; set; } = "";
        public string AddressPostalCode { get; set; } = "";
        public string CCardNumber { get; set; } = "";
        public string CCardHolderName { get; set; } = "";
        public string CCardCVVCode { get; set; } = "";
        /// <summary>
        /// Birthdate stays DateTime.MinValue until it is set, and SdlDB.SaveRow writes MinValue as
        /// NULL.
        /// </summary>
        public DateTime Birthdate { get; set; }
        public DateTime anniversary { get; set; }
        public bool birthDateKnown { get; set; }
        public bool anniversaryKnown { get; set; }
        public bool RedFlag { get; set; }
        public bool IsCRSContact { get; set; }

        public SdlContact() { }

        /// <summary>
        /// When no row has the id, LoadRow returns false without filling anything, and this
        /// constructor ignores that, so every property keeps its default.
        /// </summary>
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
                // When the interfaces name no CRS address, PMS2WEB is null, so this call throws
                // and the catch returns false with the exception's message.
                foreach (SPMS2CRS.BDCGuestReview review in SdlDB.PMS2WEB.GetBDCGuestReviews(SdlCache.ActiveVenueID))
                {
                    // Reviews whose ReviewID is already stored are skipped, so repeated runs
                    // insert each review only once.
                    if (SBase.Utils.CountRows("SdGuestReviews", "WHERE ReviewID=" + review.ReviewID) > 0) continue;
                    SdhReservation reservation = new SdhReservation();
                    reservation.LoadByCRSFolio(review.CRSFolio, review.VenueID);
                    // The date and the score are formatted with the invariant culture, so the SQL
                    // literals use a dot for decimals and the same date layout on any machine.
                    SdlDB.Execute("INSERT INTO SdGuestReviews (ReviewID, VenueID, ReservationID, ContactID, ReviewDate, Score, Comments) VALUES (" +
                                  review.ReviewID + "," + review.VenueID + "," + SdlDB.SQLSetIdStr(reservation.ReservationID) + "," + SdlDB.SQLSetIdStr(reservation.ContactID) + ",'" +
                                  review.ReviewDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'," + review.Score.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                                  SBase.Utils.SQLString(review.Comments, true) + ")");
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // An exception ends the loop; reviews inserted before it stay stored, because each
                // INSERT runs on its own.
                errorMsg = ex.Message;
                return false;
            }
        }
    }

    /// <summary>A company, agent or other account, one row of SdAccounts.</summary>
    public partial class SdlAccount
    {
        /// <summary>
        /// Names such as name and emailAddress bind to their columns case-insensitively, as in
        /// SdlContact.
        /// </summary>
        public int accountID { get; set; } = -1;
        public int accountTypeID { get; set; } = -1;
        public int AddressPostalCntryID { get; set; } = -1;
        public string name { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string AccountNumber { get; set; } = "";
        public string VATRegNumber { get; set; } = "";
        public string companyRegNumber { get; set; } = "";
        public string emailAddress { get; set; } = "";
        public string cellNo { get; set; } = "";
        public string telNo { get; set; } = "";
        public string faxNo { get; set; } = "";
        public string AddressPostalAddress { get; set; } = "";
        public string AddressPostalCity { get; set; } = "";
        public string AddressPostalProv { get; set; } = "";
        public string AddressPostalCode { get; set; } = "";
        public decimal DepositPercentage { get; set; }
        /// <summary>
        /// A new account is active unless this is set otherwise.
        /// </summary>
        public bool IsActive { get; set; } = true;

        public SdlAccount() { }

        public SdlAccount(int pAccountID)
        {
            SdlDB.LoadRow(this, "SdAccounts", "AccountID=" + pAccountID.ToString());
        }

        /// <summary>The contact people of the account.</summary>
        public static List<SdlContact> GetContacts(int pAccountID)
        {
            // Contacts come back in ContactID order, and each one is then loaded with its own
            // query.
            List<int> ids = SdlDB.Query("SELECT ContactID FROM SdContacts WHERE AccountID=" + pAccountID.ToString() + " ORDER BY ContactID", r => r.GetInt32(0));
            return ids.ConvertAll(id => new SdlContact(id));
        }
    }
}
