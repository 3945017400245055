/*
 * Holds small lookup records and helpers that read single values through SdlDB: the next value of
 * a named sequence, an expense type's description and a month's rate type. SdhReceipts takes its
 * id from the sequence before it inserts. The helpers build SQL from ints, and GetSymbol and
 * GetRateType return a fallback, an empty string or -1, when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBase;

namespace Structs
{
    public struct TaxInfo
    {
        public int mTaxID;
        public string mName;
        public float mPercentage;
        public string mTaxLabel;
        public bool mIsActive;
    }
}

namespace BelraBex
{
    public class SdlPaymentType
    {
        public int PaymentTypeID;
        public string Name;
        public string Description;
    }

    public class CurrencyCode
    {
        public int Number;
        public string Code;
        public string Symbol;
        public string Name;
    }

    public class SdlCurrencyCodes : List<CurrencyCode>
    {
        public string GetSymbol(int pNumber)
        {
            // When several currencies share a number, the first in list order wins.
            CurrencyCode code = this.FirstOrDefault(c => c.Number == pNumber);
            return code == null ? "" : code.Symbol;
        }
    }

    /// <summary>The venue's interface settings, its row of SdInterfaces.</summary>
    public class SdlInterfaces
    {
        public int ESDDeviceID;
        public string CRSAddress = "";
        public bool GuestRevuActive;
        public bool MajesticActive;
        public bool AutoMoveTempBookings;

        public static SdlInterfaces Load(int pVenueID)
        {
            SdlInterfaces interfaces = new SdlInterfaces();
            SdlDB.LoadRow(interfaces, "SdInterfaces", "VenueID=" + pVenueID.ToString());
            return interfaces;
        }
    }

    /// <summary>Named counters that hand out the next id of a table.</summary>
    public static class SdlSequence
    {
        public static int GetNextValue(string pName)
        {
            // One atomic upsert: the first call for a name inserts 1 and returns 1, and later
            // calls add one and return the new value, so 2, 3 and so on. LAST_INSERT_ID(expr)
            // remembers the value on this connection, and the trailing SELECT reads it back.
            return Convert.ToInt32(SdlDB.Scalar("INSERT INTO SdSequences (Name, Value) VALUES (" + Utils.SQLString(pName, false) + ", LAST_INSERT_ID(1))" +
                                                " ON DUPLICATE KEY UPDATE Value=LAST_INSERT_ID(Value+1); SELECT LAST_INSERT_ID()"));
        }
    }

    /// <summary>A receipt for a payment, a row of SdReceipts.</summary>
    public class SdhReceipts
    {
        public int ReceiptID = -1;
        public int TransactionID = -1;
        public string Comments = "";

        public bool Save(int pUserID)
        {
            if (ReceiptID <= 0) ReceiptID = SdlSequence.GetNextValue("SdReceipts");
            return SdlDB.Execute("INSERT INTO SdReceipts (ReceiptID, TransactionID, Comments, UserID, DateCreated) VALUES (" + ReceiptID.ToString() + "," +
                                 Utils.SQLSetIdStr(TransactionID) + "," + Utils.SQLString(Comments, true) + "," + Utils.SQLSetIdStr(pUserID) + ",NOW())") == 1;
        }
    }

    public static class SdlExpenseTypes
    {
        public static string GetExpenseTypeDescription(int pExpenseTypeID)
        {
            // Name stands in when Description is empty or NULL.
            return Convert.ToString(SdlDB.Scalar("SELECT COALESCE(NULLIF(Description,''), Name) FROM SdExpenseTypes WHERE ExpenseTypeID=" + pExpenseTypeID.ToString()));
        }
    }

    public static class SdhMonthRates
    {
        /// <summary>The rate type that the month's rates give the product type, for the rate (the reservation's when none is given).</summary>
        public static int GetRateType(DateTime pDate, int pRateNameID, int pProductTypeID, int pReservationID)
        {
            // The reservation is read only when no rate is given but a reservation is; a NULL rate
            // name or a missing reservation gives -1.
            if (pRateNameID <= 0 && pReservationID > 0)
                pRateNameID = Convert.ToInt32(SdlDB.Scalar("SELECT COALESCE(RateNameID,-1) FROM SdReservations WHERE ReservationID=" + pReservationID.ToString()) ?? -1);
            object rateType = SdlDB.Scalar("SELECT RateType FROM SdMonthRates WHERE RateNameID=" + pRateNameID.ToString() + " AND ProductTypeID=" + pProductTypeID.ToString() +
                                           " AND RateYear=" + pDate.Year.ToString() + " AND RateMonth=" + pDate.Month.ToString());
            return rateType == null ? -1 : Convert.ToInt32(rateType);
        }
    }
}
