/*
 * Keeps process-wide static copies of the active venue and its lookup tables, each filled from the
 * database on first read and held until it is replaced, reset or, for products, cleared. Most
 * lists go through lazy, which loads only while the field is null. The values that come from
 * appSettings, such as ActiveVenueID, ActiveUserID and ActiveTerminal, are read afresh on every
 * access. The search helpers return "", null, or a new empty object when nothing matches. The
 * create helpers find an existing product type or product, or insert a new one, and ResetAll
 * clears every cached field at once.
 */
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
        /// <summary>
        /// A null field means the item has not been loaded yet.
        /// </summary>
        private static SdlVenueInfo mActiveVenue;
        private static List<SdhProduct> mProducts;
        private static List<SdlPaymentType> mPaymentTypes;
        private static List<Structs.TaxInfo> mTaxes;
        private static SdlInterfaces mInterfaces;
        private static SdlCurrencyCodes mCurrencyCodes;
        private static List<Structs.AccountsStruct> mAccounts;
        private static List<SdlContactText1> mContactText1s;
        private static List<SdlContactText2> mContactText2s;
        private static List<SdlReservationTextThree> mReservationText3s;
        private static List<SdlMarketCategory> mMarketCategories;
        private static List<SdlReferal> mReferals;
        private static List<SdlExpenseType> mExpenseTypes;
        private static List<SdlCountry> mCountries;
        private static List<SdhRateName> mRateNames;
        private static List<SdlUser> mUsers;
        private static SdlLookup mLuLookupTitles;
        private static SdlLookup mLuLookupRelationshipTypes;

        /// <summary>
        /// Loads only while the field is null, and the ref writes the loaded value back into the
        /// static field. If a loader returns null, the field stays null and the load is tried again
        /// on the next read.
        /// </summary>
        private static T lazy<T>(ref T pField, Func<T> pLoad) where T : class
        {
            return pField ?? (pField = pLoad());
        }

        /// <summary>
        /// The setters let callers replace a cached list, and setting null forces a reload on the
        /// next read.
        /// </summary>
        public static List<Structs.AccountsStruct> Accounts { get { return lazy(ref mAccounts, SdlDB.DBServer.LoadAllAccounts); } set { mAccounts = value; } }
        public static List<SdlContactText1> ContactText1s { get { return lazy(ref mContactText1s, SdlDB.DBServer.LoadAllContactText1s); } set { mContactText1s = value; } }
        public static List<SdlContactText2> ContactText2s { get { return lazy(ref mContactText2s, SdlDB.DBServer.LoadAllContactText2s); } set { mContactText2s = value; } }
        public static List<SdlReservationTextThree> ReservationText3s { get { return lazy(ref mReservationText3s, SdlDB.DBServer.LoadAllReservationText3s); } set { mReservationText3s = value; } }
        public static List<SdlMarketCategory> MarketCategories { get { return lazy(ref mMarketCategories, SdlDB.DBServer.LoadAllMarketCategories); } set { mMarketCategories = value; } }
        public static List<SdlReferal> Referals { get { return lazy(ref mReferals, SdlDB.DBServer.LoadAllReferals1); } set { mReferals = value; } }
        public static List<SdlExpenseType> ExpenseTypes { get { return lazy(ref mExpenseTypes, SdlDB.DBServer.LoadAllExpenseTypes); } set { mExpenseTypes = value; } }
        /// <summary>
        /// Countries, Users and the two lookups have no setter, so ResetAll is the only way to
        /// reload them.
        /// </summary>
        public static List<SdlCountry> Countries { get { return lazy(ref mCountries, () => SdlDB.LoadRows<SdlCountry>("SELECT * FROM SdCountries ORDER BY Name")); } }
        public static List<SdhRateName> RateNames { get { return lazy(ref mRateNames, () => SdlDB.LoadRows<SdhRateName>("SELECT * FROM SdRateNames ORDER BY RateNameID")); } set { mRateNames = value; } }
        /// <summary>
        /// This is private and is read only by GetUserFirstLastName.
        /// </summary>
        private static List<SdlUser> Users { get { return lazy(ref mUsers, () => SdlDB.LoadRows<SdlUser>("SELECT * FROM SdUsers")); } }
        public static SdlLookup LuLookupTitles { get { return lazy(ref mLuLookupTitles, () => loadLookup("Titles")); } }
        public static SdlLookup LuLookupRelationshipTypes { get { return lazy(ref mLuLookupRelationshipTypes, () => loadLookup("RelationshipTypes")); } }

        private static SdlLookup loadLookup(string pType)
        {
            // The lookup type is placed inside quotes in the query; only the literal names
            // "Titles" and "RelationshipTypes" are passed in here.
            return new SdlLookup { list = SdlDB.LoadRows<SdlLookupElement>("SELECT ID, Name FROM SdLookups WHERE LookupType='" + pType + "' ORDER BY ID") };
        }

        /// <summary>The user working in this program: appSetting UserID, else the venue's interface user.</summary>
        public static int ActiveUserID { get { return int.Parse(Utils.GetSetting("UserID", ActiveVenueInterfaceUserID.ToString())); } }
        /// <summary>
        /// Both of these read through ActiveVenue, so the first call loads the venue.
        /// </summary>
        public static int ActiveVenueInterfaceUserID { get { return ActiveVenue.InterfaceUserID; } }
        public static int ActiveVenueCurrencyNumber { get { return ActiveVenue.CurrencyNumber; } }

        /// <summary>Whether this is a developer's machine (appSetting IsLordaliaDevelopmentPC).</summary>
        public static bool IsLordaliaDevelopmentPC() { return Utils.GetSetting("IsLordaliaDevelopmentPC", "false").ToLower() == "true"; }

        /// <summary>Whether this installation is a replication slave (appSetting IsSymDSSlave), which leaves the CRS to its master.</summary>
        public static bool IsSymDSSlave() { return Utils.GetSetting("IsSymDSSlave", "false").ToLower() == "true"; }

        /// <summary>
        /// Returns the name of the first element with the id, or "" when there is none.
        /// </summary>
        public static string Search(int pID, List<SdlLookupElement> pList) { return pList.Where(e => e.ID == pID).Select(e => e.name).FirstOrDefault() ?? ""; }
        /// <summary>
        /// An unknown country gives a new, empty SdlCountry rather than null.
        /// </summary>
        public static SdlCountry CountryGet(int pID) { return Countries.FirstOrDefault(c => c.ID == pID) ?? new SdlCountry(); }
        public static string GetContactText1Name(int pID) { return ContactText1s.Where(t => t.ContactText1ID == pID).Select(t => t.Name).FirstOrDefault() ?? ""; }
        public static string GetContactText2Name(int pID) { return ContactText2s.Where(t => t.ContactText2ID == pID).Select(t => t.Name).FirstOrDefault() ?? ""; }
        public static string GetReservationText3Name(int pID) { return ReservationText3s.Where(t => t.ReservationText3ID == pID).Select(t => t.Name).FirstOrDefault() ?? ""; }
        public static string GetMarketCategoryName(int pID) { return MarketCategories.Where(t => t.MarketCategoryID == pID).Select(t => t.Name).FirstOrDefault() ?? ""; }
        public static string GetReferalName(int pID) { return Referals.Where(t => t.ReferalID == pID).Select(t => t.Name).FirstOrDefault() ?? ""; }
        public static string GetRateName(int pID) { return RateNames.Where(t => t.RateNameID == pID).Select(t => t.Name).FirstOrDefault() ?? ""; }
        /// <summary>
        /// Returns false both for an unknown rate and for a rate that is not a package.
        /// </summary>
        public static bool GetRateIsPackage(int pID) { return RateNames.Any(t => t.RateNameID == pID && t.IsPackage); }
        public static int GetProductTypeID(int pProductID) { return SdhProducts.GetProductTypeID(pProductID); }
        public static int GetDefaultTaxID() { return ActiveVenue.PrimaryTaxCode; }
        /// <summary>
        /// An unknown currency number gives a new CurrencyCode that holds only that number.
        /// </summary>
        public static CurrencyCode GetCurrencyCode(int pNumber) { return CurrencyCodes.FirstOrDefault(c => c.Number == pNumber) ?? new CurrencyCode { Number = pNumber }; }

        /// <summary>The day the exchange rates were last set.</summary>
        public static DateTime GetForexDate() { return Convert.ToDateTime(SdlDB.Scalar("SELECT MAX(ExchangeRateDate) FROM SdCurrencies") ?? DateTime.MinValue); }

        public static bool IsOnlineChannel(int pChannelID)
        {
            // A channel counts only if it is online and belongs to the active venue.
            return Utils.CountRows("SdChannels", "WHERE IsOnline=1 AND ChannelID=" + pChannelID + " AND VenueID=" + ActiveVenueID) > 0;
        }

        public static string GetUserFirstLastName(int pUserID)
        {
            SdlUser user = Users.FirstOrDefault(u => u.UserID == pUserID);
            // Returns null for an unknown user, so callers can tell a missing user from an empty
            // name. The two names are joined with a space and then trimmed, so a missing first
            // name leaves no leading space.
            return user == null ? null : (user.Firstname + " " + user.Lastname).Trim();
        }

        /// <summary>
        /// This overload turns the null for an unknown user into "".
        /// </summary>
        public static string DisplayName(int pUserID) { return GetUserFirstLastName(pUserID) ?? ""; }
        public static string DisplayName(SdlContact pContact) { return (pContact.Firstname + " " + pContact.Lastname).Trim(); }

        /// <summary>The product type of the name, made when there is none yet.</summary>
        public static int CreateProductTypeID(string pName)
        {
            // The type is found by exact name, and an existing id is returned without inserting
            // anything.
            int id = SdlDB.SQLGetId(SdlDB.Scalar("SELECT ProductTypeID FROM SdProductTypes WHERE Name=" + Utils.SQLString(pName, false)));
            if (id > 0) return id;
            // A new type takes its id from the sequence before its row is inserted.
            id = SdlSequence.GetNextValue("SdProductTypes");
            SdlDB.Execute("INSERT INTO SdProductTypes (ProductTypeID, Name) VALUES (" + id + "," + Utils.SQLString(pName, false) + ")");
            return id;
        }

        /// <summary>The product of the name and type, made when there is none yet.</summary>
        public static int CreateProductID(string pName, string pDescription, int pProductTypeID)
        {
            // The same name under a different product type counts as a different product.
            int id = SdlDB.SQLGetId(SdlDB.Scalar("SELECT ProductID FROM SdProducts WHERE ProductTypeID=" + pProductTypeID + " AND Name=" + Utils.SQLString(pName, false)));
            if (id > 0) return id;
            id = SdlSequence.GetNextValue("SdProducts");
            SdlDB.Execute("INSERT INTO SdProducts (ProductID, ProductTypeID, Name, Description) VALUES (" + id + "," + pProductTypeID + "," + Utils.SQLString(pName, false) + "," + Utils.SQLString(pDescription, true) + ")");
            // The cached product list is cleared, so the next read of Products reloads it and
            // includes the new product. A product that was found already needs no reload.
            mProducts = null;
            return id;
        }

        /// <summary>The venue this program runs for: appSetting VenueID.</summary>
        public static int ActiveVenueID
        {
            // The id defaults to 1 when the setting is absent, and it is parsed again on every
            // read.
            get { return int.Parse(Utils.GetSetting("VenueID", "1")); }
        }

        public static SdlVenueInfo ActiveVenue
        {
            // The venue is built once, for the id in effect at first access. Changing the
            // appSetting later has no effect until this is set again or ResetAll runs.
            get { return mActiveVenue ?? (mActiveVenue = new SdlVenueInfo(ActiveVenueID)); }
            set { mActiveVenue = value; }
        }

        /// <summary>This workstation: appSetting TerminalNo, else the machine's name.</summary>
        public static SdlTerminal ActiveTerminal
        {
            // A new object is created on every read; nothing is cached.
            get { return new SdlTerminal { TerminalNo = Utils.GetSetting("TerminalNo", Environment.MachineName) }; }
        }

        public static List<SdhProduct> Products
        {
            get
            {
                // The LEFT JOIN keeps products that have no matching type, and the column
                // Tax1_TaxID supplies Tax1ID.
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
                // There is no setter, so only ResetAll reloads the payment types.
                return mPaymentTypes ?? (mPaymentTypes = SdlDB.Query("SELECT * FROM SdPaymentTypes",
                    r => new SdlPaymentType { PaymentTypeID = SdlDB.GetInt(r, "PaymentTypeID"), Name = SdlDB.GetString(r, "Name"), Description = SdlDB.GetString(r, "Description") }));
            }
        }

        public static List<Structs.TaxInfo> Taxes
        {
            get
            {
                // Each decimal percentage is stored as a float in TaxInfo, and only ResetAll
                // reloads the list.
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
            // The interfaces are loaded once, for the venue id in effect at first access.
            get { return mInterfaces ?? (mInterfaces = SdlInterfaces.Load(ActiveVenueID)); }
        }

        public static SdlCurrencyCodes CurrencyCodes
        {
            get
            {
                // The collection is created and then filled once, and later reads return the same
                // object.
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
            // Every private static field that is not readonly is set to null, including
            // mActiveVenue. The venue is therefore rebuilt from the current VenueID setting on the
            // next read.
            foreach (System.Reflection.FieldInfo field in typeof(SdlCache).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
                if (!field.IsInitOnly) field.SetValue(null, null);
        }

        public static Structs.TaxInfo GetTaxInfo(int pTaxID)
        {
            // For an id that is not in the list, FirstOrDefault returns the type's default value,
            // which CalcTax treats as no tax when that value's id is not positive.
            return Taxes.FirstOrDefault(t => t.mTaxID == pTaxID);
        }

        /// <summary>The name of a table that venues may share: in the shared contact database when the venue names one.</summary>
        public static string GetSharedTableName(string pTableName)
        {
            string database = ActiveVenue.ContactDatabaseName;
            // For example, a venue whose contact database is named shared turns SdContacts into
            // shared.SdContacts. An empty or null name leaves the table name as it is.
            return string.IsNullOrEmpty(database) ? pTableName : database + "." + pTableName;
        }

        public static bool ListIsNullOrEmpty<T>(IList<T> pList)
        {
            // A null list and an empty list both count as empty.
            return pList == null || pList.Count == 0;
        }
    }

    public class SdlTerminal
    {
        public string TerminalNo;
    }
}
