// Stand-in for the CRS (central reservation system) web service: its contract classes and its PMS2WEB client.
// It talks to no server. Its data lives in the folder that the CRS address names (SdInterfaces.CRSAddress),
// in files a tester writes and reads:
//   pending/*.json   reservations waiting for the PMS, one DownloadInfo each; DownloadInfoToPMS hands them out one at
//                    a time (as BinaryFormatter bytes, as the service sends them), SetWebUpdated2 moves one to taken/
//   uploads/<id>.json  each reservation the PMS uploads, under the id it is given
//   rates.json       the venues' rates (a JSON array of CRSRate)
//   venues.json      venue names by id, for GetVenueNamesFromSHD (a JSON object)
//   ratenames.json   rate names by channel (a JSON array of ChannelRate), for GetRateNameID
//   reviews.json     the Booking.com guest reviews that the CRS holds (a JSON array of BDCGuestReview)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace SPMS2CRS
{
    [Serializable]
    public class SdlReservation
    {
        public int ReservationID, Row_ReservationID, VenueID, FromVenueID, ProductID, ProductTypeID, RateNameID, AccountID, ChannelID,
                   CRSContactID, PMSContactID, CRS_GroupID, CRS_GlobalGroupID, GroupFolio, ReservationStatusID, Adults, Child1, Child2, Child3;
        public DateTime DateArrival, DateDeparture, CreatedOn, CancelAmendedDate, VCCChargeStartDate, VCCChargeEndDate, VCCExpireDate;
        public string TimeArive = "", TimeDepart = "", Voucher = "", Remarks = "", GroupName = "", RateName = "", CreatedBy = "", CancelReason = "", CancelUser = "", Referral = "", ReservationText1 = "", ReservationText2 = "", ReservationText3 = "", ReservationText4 = "", BookingComMarketCode = "", BookedByName = "", BookedByContactPerson = "", BookedByTell = "", BookedByEmail = "", PayByName = "", InternationalGroundHandler = "", WebResNumber = "", VCCCardNumber = "", VCCSeriesCode = "";
        public bool IsActive, IsTempStorage, IsInvoiced, NoShow, NoMove, ChargeMasterRoom, CRS_MustBeCanceled, FromOwnWebsite, WebUpdated,
                    VirtualCC, HasVirtualCardPayment, CommissionDeducted, NoChargeUnitPrice, NoChargeSingleAdult, NoChargeSharingAdult,
                    NoChargeExtraAdult, NoChargeChild1, NoChargeChild2, NoChargeChild3;
        public decimal AccommodationTotal, CommissionAmount, DepositDue, VCCMaxAmount, VCCChargedAmount, PricePerDayUnit, PricePerDaySingle,
                       PricePerDaySharing, PricePerDayExtraAdult, PricePerDayChild1, PricePerDayChild2, PricePerDayChild3;
        public float CommissionPerc;
        public double DepositTotal;
        public SdlContact[] Contacts;
        public List<SdlAccount.AccountInfo> AccountInfos = new List<SdlAccount.AccountInfo>();
        public List<rateInfo> RateDetails = new List<rateInfo>();
    }

    [Serializable]
    public class SdlContact
    {
        public int ContactID, Row_ContactID, CompanyID, VenueID, CCardExpMonth, CCardExpYear;
        public string Title = "", FirstName = "", LastName = "", Email = "", Cell = "", TellHome = "", TellWork = "", FaxHome = "", CarReg = "", SpecialRequirements = "", Position = "", IdentityNumber = "", PassPortNumber = "", Nationality = "", Address = "", AddressCity = "", AddressProvince = "", AddressCode = "", AddressCountry = "", UserText1 = "", UserText2 = "", CCardType = "", CCardNumber = "", CCardHolderName = "", CCardCVVCode = "";
        public DateTime BirthDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value, AnniversaryDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
        public bool IsBlackListed, IsCRSContact;
    }

    [Serializable]
    public class SdlAccount
    {
        [Serializable]
        public class AccountInfo
        {
            public string CompanyName = "", TaxNumber = "", CellNo = "", TelNo = "", FaxNo = "", EmailAddress = "", AddressAddress = "", AddressCity = "", AddressCode = "", AddressProv = "", EresCompanyNum = "";
            public int AddressCntryID;
            public decimal DepositPercentage;
        }
    }

    [Serializable]
    public class SdlTransaction
    {
        public int TransactionID, Row_ReservationID, Original_Row_ReservationID, ProductID, PaymentTypeID, ExpenseTypeID, RateNameID,
                   Nights, Quantity, Adults, Child1, Child2, Child3, LevyRule;
        public DateTime DateCreated, DateEffective, BankDate;
        public decimal Amount, UnitPrice, Tax, LevyTotal;
        public float TaxPerc;
        public string Comments = "", CreditCardReference = "", ExtraProductTypeName = "", ExtraProductName = "", ExtraProductDescription = "";
        public bool IsAccommodation, IsProduct, OnAccount;

        /// <summary>The CRS's name of a payment type.</summary>
        public static string GetPaymentTypeText(int pPaymentTypeID)
        {
            return pPaymentTypeID == (int)SBase.Enums.PaymentTypes.OnlineCommission ? "Online Commission" : "Payment";
        }
    }

    [Serializable]
    public class rateInfo
    {
        public DateTime EffectiveDate;
        public decimal AmountAfterTax;
    }

    [Serializable]
    public class DownloadInfo
    {
        public SdlReservation Reservation;
        public SdlTransaction[] Transactions;
        public int RateNameID;
    }

    /// <summary>A rate of a venue for one month and product type.</summary>
    public class CRSRate
    {
        public int VenueID, RateNameID, ProductTypeID, Year, Month, RateType;
        public string RateName = "";
        public bool IsPackage;
        public decimal Amount;
    }

    public class ChannelRate
    {
        public int ChannelID, VenueID, RateNameID;
        public bool IsGuest;
    }

    [Serializable]
    public class BDCGuestReview
    {
        public int ReviewID;
        public int VenueID;
        public int CRSFolio;
        public DateTime ReviewDate;
        public decimal Score;
        public string Comments = "";
    }

    public class PMS2WEB
    {
        private readonly string mFolder;
        private readonly HashSet<string> mHandedOut = new HashSet<string>();

        public PMS2WEB(string pAddress)
        {
            if (!Directory.Exists(pAddress)) throw new Exception("The CRS at " + pAddress + " cannot be reached");
            mFolder = pAddress;
        }

        private List<T> readList<T>(string pFile)
        {
            string path = Path.Combine(mFolder, pFile);
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) : new List<T>();
        }

        private IEnumerable<string> pendingFiles(int pVenueID)
        {
            string pending = Path.Combine(mFolder, "pending");
            if (!Directory.Exists(pending)) return new string[0];
            return Directory.GetFiles(pending, "*.json").OrderBy(f => f)
                            .Where(f => JsonConvert.DeserializeObject<DownloadInfo>(File.ReadAllText(f)).Reservation.VenueID == pVenueID);
        }

        /// <summary>
        /// Hands out the venue's next pending reservation, each once a pass: when every one has been handed out the pass ends
        /// (false) and the next pass starts again with those still pending. pDateChanged is when the reservation last changed.
        /// </summary>
        public bool DownloadInfoToPMS(int pVenueID, ref byte[] pBytes, ref DateTime pDateChanged)
        {
            string file = pendingFiles(pVenueID).FirstOrDefault(f => !mHandedOut.Contains(f));
            if (file == null)
            {
                mHandedOut.Clear();
                return false;
            }
            mHandedOut.Add(file);
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, JsonConvert.DeserializeObject<DownloadInfo>(File.ReadAllText(file)));
                pBytes = stream.ToArray();
            }
            pDateChanged = File.GetLastWriteTime(file);
            return true;
        }

        /// <summary>Marks the reservation taken by the PMS (moved to taken/, with the PMS's ids), unless it changed since it was handed out.</summary>
        public bool SetWebUpdated2(int pRowReservationID, int pReservationID, int pGroupFolio, int pVenueID, DateTime pDateChanged)
        {
            foreach (string file in pendingFiles(pVenueID))
            {
                DownloadInfo info = JsonConvert.DeserializeObject<DownloadInfo>(File.ReadAllText(file));
                if (info.Reservation.Row_ReservationID != pRowReservationID || File.GetLastWriteTime(file) > pDateChanged) continue;
                string taken = Path.Combine(mFolder, "taken");
                Directory.CreateDirectory(taken);
                File.WriteAllText(Path.Combine(taken, Path.GetFileName(file)),
                                  JsonConvert.SerializeObject(new { ReservationID = pReservationID, GroupFolio = pGroupFolio, Info = info }, Formatting.Indented));
                File.Delete(file);
                return true;
            }
            return false;
        }

        /// <summary>Stores an uploaded reservation under a new id (its CRS folio when it has one).</summary>
        public bool UploadReservationInfo(byte[] pBytes, ref int pSrsID)
        {
            SdlReservation reservation = (SdlReservation)new BinaryFormatter().Deserialize(new MemoryStream(pBytes));
            string uploads = Path.Combine(mFolder, "uploads");
            Directory.CreateDirectory(uploads);
            pSrsID = reservation.Row_ReservationID > 0 ? reservation.Row_ReservationID : Directory.GetFiles(uploads).Length + 1;
            while (reservation.Row_ReservationID <= 0 && File.Exists(Path.Combine(uploads, pSrsID + ".json"))) pSrsID++;
            File.WriteAllText(Path.Combine(uploads, pSrsID + ".json"), JsonConvert.SerializeObject(reservation, Formatting.Indented));
            return true;
        }

        /// <summary>"id,name" of each of the venues that venues.json names.</summary>
        public bool GetVenueNamesFromSHD(int[] pVenueIDs, ref string[] pVenueData)
        {
            string path = Path.Combine(mFolder, "venues.json");
            if (!File.Exists(path)) return false;
            Dictionary<int, string> names = JsonConvert.DeserializeObject<Dictionary<int, string>>(File.ReadAllText(path));
            pVenueData = pVenueIDs.Where(names.ContainsKey).Select(id => id + "," + names[id]).ToArray();
            return true;
        }

        public int GetRateNameID(int pChannelID, int pVenueID, bool pIsGuest)
        {
            ChannelRate rate = readList<ChannelRate>("ratenames.json").FirstOrDefault(r => r.ChannelID == pChannelID && r.VenueID == pVenueID && r.IsGuest == pIsGuest);
            return rate == null ? -1 : rate.RateNameID;
        }

        /// <summary>The rates that the CRS holds for the venue.</summary>
        public CRSRate[] GetVenueRates(int pVenueID)
        {
            return readList<CRSRate>("rates.json").Where(r => r.VenueID == pVenueID).ToArray();
        }

        /// <summary>The Booking.com reviews that the CRS holds for the venue.</summary>
        public BDCGuestReview[] GetBDCGuestReviews(int pVenueID)
        {
            return readList<BDCGuestReview>("reviews.json").Where(r => r.VenueID == pVenueID).ToArray();
        }
    }
}
