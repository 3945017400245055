/*
 * Declares plain records that mirror rows of the PMS tables, plus SdhTransactionGenerate, which
 * prices a reservation night by night. In most record classes ids default to -1, the code's value
 * for no row, strings default to empty and IsActive flags to true, so a new object reads as an
 * active record not yet saved. GetNights lists each night from arrival up to departure and asks
 * GetNightAmount to price each one. GetNightAmount uses the reservation's custom rate when it has
 * one, and otherwise the month's rate of its product type.
 */
using System;
using System.Collections.Generic;

namespace Structs
{
    public struct AccountsStruct
    {
        public int mAccountID;
        public string mName;
        public bool mIsActive;
        public int mAccountTypeID;
    }

    public struct AccountRatesInfo
    {
        public int mAgentRateID;
        public int mAccountID;
        public int mRateNameID;
        public double mCommission;
        public bool mCommDeducted;
        public bool mIsDefaultRate;
    }
}

namespace BelraBex
{
    // The PMS's small records, each a row of the table named beside it.

    /// <summary>SdUsers</summary>
    public class SdlUser
    {
        public int UserID { get; set; } = -1;
        public string Firstname { get; set; } = "";
        public string Lastname { get; set; } = "";
        public string LoginName { get; set; } = "";
        public string LoginPassword { get; set; } = "";
        public bool IsActive { get; set; } = true;
    }

    /// <summary>SdNotes</summary>
    public class SdlNote
    {
        public int NoteID { get; set; } = -1;
        public int ReservationID { get; set; } = -1;
        public int UserID { get; set; } = -1;
        public string Description { get; set; } = "";
        /// <summary>
        /// DueDate has no initialiser, so it stays DateTime.MinValue until it is set.
        /// </summary>
        public DateTime DueDate { get; set; }
        public bool IsReminded { get; set; }
    }

    /// <summary>SdExpenseTypes</summary>
    public class SdlExpenseType
    {
        public int ExpenseTypeID { get; set; } = -1;
        public int TaxID { get; set; } = -1;
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public bool IsActive { get; set; } = true;
        public bool IsTaxable { get; set; }
        public bool IsCredit { get; set; }
        public bool ShowAsRefund { get; set; }
    }

    /// <summary>SdContactText1s</summary>
    public class SdlContactText1
    {
        public int ContactText1ID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsActive { get; set; } = true;
    }

    /// <summary>SdContactText2s</summary>
    public class SdlContactText2
    {
        public int ContactText2ID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsActive { get; set; } = true;
    }

    /// <summary>SdReservationText3s</summary>
    public class SdlReservationTextThree
    {
        public int ReservationText3ID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsActive { get; set; } = true;
    }

    /// <summary>SdMarketCategories</summary>
    public class SdlMarketCategory
    {
        public int MarketCategoryID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsActive { get; set; } = true;
    }

    /// <summary>SdReferals</summary>
    public class SdlReferal
    {
        public int ReferalID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsActive { get; set; } = true;
    }

    /// <summary>SdCountries</summary>
    public class SdlCountry
    {
        public int ID { get; set; } = -1;
        public string Name { get; set; } = "";
    }

    /// <summary>SdLookups, one list per LookupType (Titles, RelationshipTypes)</summary>
    public class SdlLookupElement
    {
        public int ID { get; set; } = -1;
        public string name { get; set; } = "";
    }

    public class SdlLookup
    {
        /// <summary>
        /// list starts as null, so a caller must assign it before adding elements.
        /// </summary>
        public List<SdlLookupElement> list;
    }

    /// <summary>SdRateNames</summary>
    public class SdhRateName
    {
        public int RateNameID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsPackage { get; set; }
    }

    /// <summary>SdCustomRates: a reservation's own rate, per unit or per person per night.</summary>
    public class SdhCustomRate
    {
        /// <summary>
        /// RateType stores these values as a short. GetNightAmount tests only for Unit, so any
        /// other value, not just PerPerson, is priced per person.
        /// </summary>
        public enum RateTypes { Unit = 0, PerPerson = 1 }
        public int CustomRateID { get; set; } = -1;
        public short RateType { get; set; }
        public decimal Unit { get; set; }
        public decimal Adultpp { get; set; }
        public decimal Child1pp { get; set; }
        public decimal Child2pp { get; set; }
        public decimal Child3pp { get; set; }
        public bool IsPackage { get; set; }
    }

    /// <summary>An account's commission per rate (SdAccountRates).</summary>
    public class SdhAccountRates
    {
        public int AccountID = -1;
        /// <summary>
        /// AgentRates starts as null until it is assigned.
        /// </summary>
        public List<Structs.AccountRatesInfo> AgentRates;
    }

    /// <summary>SdCurrencies: a foreign currency and its exchange rate.</summary>
    public class SdhCurrency
    {
        public int CurrencyID { get; set; } = -1;
        public int CurrencyNumber { get; set; } = -1;
        public string Name { get; set; } = "";
        public double ExchangeRate { get; set; }
        public DateTime ExchangeRateDate { get; set; }
    }

    /// <summary>The amount of one night of a rate.</summary>
    public class RateInfo
    {
        public DateTime EffectiveDate;
        public decimal AmountAfterTax;
    }

    /// <summary>A CRS group seen during a download and the PMS folio it became.</summary>
    public class CRSGroupInfo
    {
        /// <summary>
        /// These fields default to 0, not -1 as the ids of the row records above do.
        /// </summary>
        public int CRSGroupID;
        public int PMSGroupID;
        public int VenueID;
    }

    /// <summary>Works out a reservation's rate on a terminal: the custom rate, else the month's rate of its product type.</summary>
    public class SdhTransactionGenerate
    {
        public string TerminalNo;

        public decimal GetNightAmount(SdhReservation pRes, DateTime pNight)
        {
            // A custom rate wins over the month's rates, and it is loaded again for each night
            // priced.
            if (pRes.CustomRateID > 0)
            {
                SdhCustomRate rate = SdlDB.DBServer.LoadCustomRates(pRes.CustomRateID);
                // Example: a per-person rate with Adultpp 500 and Child1pp 250, for 2 adults and 1
                // Child1, gives 500*2 + 250*1 = 1250 a night. A unit rate gives Unit whatever the
                // head count.
                return rate.RateType == (short)SdhCustomRate.RateTypes.Unit ? rate.Unit : rate.Adultpp * pRes.Adults + rate.Child1pp * pRes.Child1 + rate.Child2pp * pRes.Child2 + rate.Child3pp * pRes.Child3;
            }
            // The amount is looked up by the night's year and month, so a stay over a month end
            // takes each month's amount; with no row the amount is 0.
            return Convert.ToDecimal(SdlDB.Scalar("SELECT Amount FROM SdMonthRates WHERE RateNameID=" + pRes.RateNameID + " AND ProductTypeID=" + SdhProducts.GetProductTypeID(pRes.ProductID) +
                                                  " AND RateYear=" + pNight.Year + " AND RateMonth=" + pNight.Month) ?? 0m);
        }

        public List<RateInfo> GetNights(SdhReservation pRes)
        {
            List<RateInfo> nights = new List<RateInfo>();
            // Only dates count and times are dropped: arriving on the 10th and leaving on the 13th
            // gives the nights of the 10th, 11th and 12th. A departure on or before arrival gives
            // an empty list.
            for (DateTime night = pRes.DateArrival.Date; night < pRes.DateDeparture.Date; night = night.AddDays(1))
                nights.Add(new RateInfo { EffectiveDate = night, AmountAfterTax = GetNightAmount(pRes, night) });
            return nights;
        }
    }
}
