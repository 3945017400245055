using System;
using System.Collections.Generic;
using System.Linq;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The program's cache of the active venue and its lookups, each loaded from the database when first asked for.
    /// </summary>
    public static class SdlCache
    {
        private static SdlVenueInfo mActiveVenue;
        private static List<SdhProduct> mProducts;
        private static List<SdlPaymentType> mPaymentTypes;
        private static List<Structs.TaxInfo> mTaxes;
        private static SdlInterfaces mInterfaces;
        private static SdlCurrencyCodes mCurrencyCodes;

        /// <summary>The venue this program runs for: appSetting VenueID.</summary>
        public static int ActiveVenueID
        {
            get { return int.Parse(Utils.GetSetting("VenueID", "1")); }
        }

        public static SdlVenueInfo ActiveVenue
        {
            get { return mActiveVenue ?? (mActiveVenue = new SdlVenueInfo(ActiveVenueID)); }
            set { mActiveVenue = value; }
        }

        /// <summary>This workstation: appSetting TerminalNo, else the machine's name.</summary>
        public static SdlTerminal ActiveTerminal
        {
            get { return new SdlTerminal { TerminalNo = Utils.GetSetting("TerminalNo", Environment.MachineName) }; }
        }

        public static List<SdhProduct> Products
        {
            get
            {
                return mProducts ?? (mProducts = SdlDB.Query("SELECT p.*, t.IsAccommodation FROM SdProducts p LEFT JOIN SdProductTypes t ON t.ProductTypeID=p.ProductTypeID",
                    r => new SdhProduct
                    {
                        ProductID = SdlDB.GetInt(r, "ProductID"),
                        ProductTypeID = SdlDB.GetInt(r, "ProductTypeID"),
                        Name = SdlDB.GetString(r, "Name"),
                        Description = SdlDB.GetString(r, "Description"),
                        RRP = SdlDB.GetDecimal(r, "RRP"),
                        Tax1ID = SdlDB.GetInt(r, "Tax1_TaxID"),
                        IsAccommodation = SdlDB.GetBool(r, "IsAccommodation")
                    }));
            }
            set { mProducts = value; }
        }

        public static List<SdlPaymentType> PaymentTypes
        {
            get
            {
                return mPaymentTypes ?? (mPaymentTypes = SdlDB.Query("SELECT * FROM SdPaymentTypes",
                    r => new SdlPaymentType { PaymentTypeID = SdlDB.GetInt(r, "PaymentTypeID"), Name = SdlDB.GetString(r, "Name"), Description = SdlDB.GetString(r, "Description") }));
            }
        }

        public static List<Structs.TaxInfo> Taxes
        {
            get
            {
                return mTaxes ?? (mTaxes = SdlDB.Query("SELECT * FROM SdTaxes",
                    r => new Structs.TaxInfo
                    {
                        mTaxID = SdlDB.GetInt(r, "TaxID"),
                        mName = SdlDB.GetString(r, "Name"),
                        mPercentage = (float)SdlDB.GetDecimal(r, "Percentage"),
                        mTaxLabel = SdlDB.GetString(r, "TaxLabel"),
                        mIsActive = SdlDB.GetBool(r, "IsActive")
                    }));
            }
        }

        /// <summary>The venue's interface settings: its row of SdInterfaces (none set when it has none).</summary>
        public static SdlInterfaces Interfaces
        {
            get { return mInterfaces ?? (mInterfaces = SdlInterfaces.Load(ActiveVenueID)); }
        }

        public static SdlCurrencyCodes CurrencyCodes
        {
            get
            {
                if (mCurrencyCodes == null)
                {
                    mCurrencyCodes = new SdlCurrencyCodes();
                    mCurrencyCodes.AddRange(SdlDB.Query("SELECT * FROM SdCurrencyCodes",
                        r => new CurrencyCode { Number = SdlDB.GetInt(r, "Number"), Code = SdlDB.GetString(r, "Code"), Symbol = SdlDB.GetString(r, "Symbol"), Name = SdlDB.GetString(r, "Name") }));
                }
                return mCurrencyCodes;
            }
        }

        /// <summary>Forgets everything cached, so that each item is loaded afresh when next asked for.</summary>
        public static void ResetAll()
        {
            foreach (System.Reflection.FieldInfo field in typeof(SdlCache).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
                if (!field.IsInitOnly) field.SetValue(null, null);
        }

        public static Structs.TaxInfo GetTaxInfo(int pTaxID)
        {
            return Taxes.FirstOrDefault(t => t.mTaxID == pTaxID);
        }

        /// <summary>The name of a table that venues may share: in the shared contact database when the venue names one.</summary>
        public static string GetSharedTableName(string pTableName)
        {
            string database = ActiveVenue.ContactDatabaseName;
            return string.IsNullOrEmpty(database) ? pTableName : database + "." + pTableName;
        }

        public static bool ListIsNullOrEmpty<T>(IList<T> pList)
        {
            return pList == null || pList.Count == 0;
        }
    }

    public class SdlTerminal
    {
        public string TerminalNo;
    }
}
