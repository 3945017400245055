/*
 * Extends SdlDB with its startup constructor, which records the program type in static state and
 * resets the shared SdlCache, plus small SQL and logging helpers. SdlDBServer is a stateless
 * facade: its instance methods turn the PMS's record operations into calls on SdhReservation,
 * SdhTransaction and related classes, or into SQL run through SdlDB.Query, Scalar, Execute,
 * LoadRow, LoadRows and SaveEntity. Several methods read process-wide state from SdlCache, such as
 * the active venue, the terminal, the taxes and the rate flags. That state is the same state that
 * the SdlDB constructor and ResetCache clear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SBase;

namespace BelraBex
{
    public partial class SdlDB
    {
        /// <summary>The data server: the PMS's reads and writes of its records.</summary>
        public static readonly SdlDBServer DBServer = new SdlDBServer();

        /// <summary>Whether this program's database side has been started.</summary>
        public static bool Active { get; set; }

        /// <summary>The program that started the database side.</summary>
        public static ShAppTypes AppType { get; private set; }

        /// <summary>Starts the database side for the program: the connection, and the cache of the configured venue.</summary>
        public SdlDB(ShAppTypes pAppType)
        {
            // AppType is static, so every SdlDB construction overwrites it for the whole process.
            AppType = pAppType;
            // A handler is fetched and disposed at once before the cache reset, so the database
            // layer is touched before the cache is used.
            using (DatabaseHandlers.DatabaseHandler.GetDatabaseHandler()) { }
            // The log line below reads ActiveVenue after this reset, so it names the venue that
            // the freshly reset cache reports.
            SdlCache.ResetAll();
            WriteLog(pAppType + " started for venue " + SdlCache.ActiveVenue.VenueID + " (" + SdlCache.ActiveVenue.Name + ")", LogType.Aurora);
        }

        /// <summary>
        /// Only the first table is returned, which matches GetDataSet1's sets of one table; a
        /// DataSet with no tables throws here.
        /// </summary>
        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            return pDataSet.Tables[0];
        }

        /// <summary>
        /// Both null and DBNull give -1, the same as Fill's value for NULL integers. Scalar returns
        /// null when no row matches, so a failed id lookup also gives -1.
        /// </summary>
        public static int SQLGetId(object pValue)
        {
            return pValue == null || pValue == DBNull.Value ? -1 : Convert.ToInt32(pValue);
        }

        public static string SQLBoolean(bool pValue)
        {
            return DatabaseHandlers.DatabaseHandler.SQLBoolean(pValue);
        }

        public static void WriteLog(string pMessage, Exception pException, LogType pType)
        {
            // Joining the exception to a string uses Exception.ToString, which adds its type,
            // message and stack trace to the message.
            WriteLog(pException == null ? pMessage : pMessage + " " + pException, pType);
        }

        /// <summary>Whether this machine has a network to reach the CRS through.</summary>
        public static bool IsConnectedToInternet()
        {
            // GetIsNetworkAvailable only reports that some network interface is up; it does not
            // contact the CRS.
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
    }

    /// <summary>
    /// Holds no instance state; each method works through SdlDB's static methods and SdlCache.
    /// </summary>
    public class SdlDBServer
    {
        /// <summary>Clears the server's cache: the data server and its programs share SdlCache in this process.</summary>
        public void ResetCache()
        {
            SdlCache.ResetAll();
        }

        /// <summary>
        /// An id of 0 or less returns a new T without any query. A missing row also returns the
        /// defaults, because LoadRow fills nothing then.
        /// </summary>
        private static T load<T>(string pTable, string pKey, int pID) where T : new()
        {
            T item = new T();
            if (pID > 0) SdlDB.LoadRow(item, pTable, pKey + "=" + pID);
            return item;
        }

        #region Reservations
        public SdhReservation LoadReservation() { return new SdhReservation(); }

        public SdhReservation LoadReservation1(int pReservationID)
        {
            SdhReservation reservation = new SdhReservation();
            reservation.Load(pReservationID);
            return reservation;
        }

        /// <summary>
        /// UserID and VenueID are filled in only when unset (0 or less), so a reservation keeps the
        /// user and venue it already has; e.g. UserID -1 becomes pUserID.
        /// </summary>
        public bool SaveReservation(ref SdhReservation pReservation, int pUserID)
        {
            if (pReservation.UserID <= 0) pReservation.UserID = pUserID;
            if (pReservation.VenueID <= 0) pReservation.VenueID = SdlCache.ActiveVenueID;
            return pReservation.Save();
        }

        public void AddContact(ref SdhReservation pReservation, int pContactID)
        {
            // The contact list is created on first use, and a ContactID already in it is not added
            // again; each new contact is loaded from SdContacts.
            if (pReservation.Contacts == null) pReservation.Contacts = new List<SdlContact>();
            if (!pReservation.Contacts.Any(c => c.ContactID == pContactID)) pReservation.Contacts.Add(new SdlContact(pContactID));
        }

        public void ChangeGroupFolio(int pReservationID, int pGroupFolio)
        {
            SdlDB.Execute("UPDATE SdReservations SET GroupReservationFolio=" + SdlDB.SQLSetIdStr(pGroupFolio) + " WHERE ReservationID=" + pReservationID);
        }

        /// <summary>Active reservations other than the given one on the product over any night of the dates (times are not booked by the night).</summary>
        public int CountReservationsOnProduct1(DateTime pArrival, DateTime pDeparture, string pTimeArrive, string pTimeDepart, int pProductID, int pReservationID)
        {
            // Two stays overlap when the other's arrival is before this departure and its
            // departure is after this arrival. Stays of the 10th–12th and the 12th–14th do not
            // overlap, because 12 > 12 is false. Temp-storage reservations and the reservation
            // itself are not counted.
            return Utils.CountRows("SdReservations", "WHERE IsActive=1 AND IsTempStorage=0 AND ProductID=" + pProductID + " AND ReservationID<>" + pReservationID +
                                   " AND DateArrival<'" + pDeparture.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "' AND DateDepart>'" + pArrival.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "'");
        }

        /// <summary>Reservations in temp storage whose room has become free leave temp storage.</summary>
        public int DoAutoMoveTempBookings(int pUserID)
        {
            int moved = 0;
            // Reservations are handled in ReservationID order, and each one that moves out counts
            // against those after it. If two temp reservations want the same product for the same
            // nights, the lower id gets it and the other stays in temp storage.
            foreach (SdhReservation reservation in SdlDB.LoadRows<SdhReservation>("SELECT * FROM SdReservations WHERE IsActive=1 AND IsTempStorage=1 ORDER BY ReservationID"))
            {
                // The reservation's own id is passed so that its own row does not count as a
                // clash.
                if (CountReservationsOnProduct1(reservation.DateArrival, reservation.DateDeparture, "", "", reservation.ProductID, reservation.ReservationID) > 0) continue;
                SdlDB.Execute("UPDATE SdReservations SET IsTempStorage=0 WHERE ReservationID=" + reservation.ReservationID);
                // Each move is logged as an activity, under the ModSetup category, on that
                // reservation.
                AddActivity("Reservation " + reservation.ReservationID + " moved out of temp storage", Enums.ActivityCategory.ModSetup, reservation.ReservationID, pUserID);
                moved++;
            }
            return moved;
        }

        public bool IsReservationTransactionInvoiced(SdhReservation pReservation)
        {
            // A reservation counts as invoiced when any transaction on it that has no
            // Cancel_TransactionID carries a non-empty InvRecp.
            return Utils.CountRows("SdTransactions", "WHERE ReservationID=" + pReservation.ReservationID + " AND Cancel_TransactionID IS NULL AND InvRecp IS NOT NULL AND InvRecp<>''") > 0;
        }

        /// <summary>The register of reservations open for editing: whether another user has it open; with pAdd the user opens it.</summary>
        public bool ReservationExist(SdhReservation pReservation, int pSessionID, bool pAdd, int pUserID)
        {
            // The check runs before the insert and leaves out the user's own rows, so the user's
            // own entry never counts as open elsewhere.
            bool openElsewhere = Utils.CountRows("SdOpenReservations", "WHERE ReservationID=" + pReservation.ReservationID + " AND UserID<>" + pUserID) > 0;
            if (pAdd) SdlDB.Execute("INSERT INTO SdOpenReservations (ReservationID, UserID, SessionID, DateOpened) VALUES (" + pReservation.ReservationID + "," + pUserID + "," + pSessionID + ",NOW())");
            return openElsewhere;
        }

        /// <summary>The user closes the reservation in the register (the reservation itself stays).</summary>
        public void RemoveReservation(int pReservationID, int pUserID)
        {
            // Deletes every row of this user for the reservation, so repeated opens by the same
            // user are cleared in one call.
            SdlDB.Execute("DELETE FROM SdOpenReservations WHERE ReservationID=" + pReservationID + " AND UserID=" + pUserID);
        }

        public List<int> GetSRSReservations() { return SdlDB.Query("SELECT ReservationID FROM SdSRSAvailability ORDER BY ReservationID", r => r.GetInt32(0)); }

        public void AddSRSAvailability(int pReservationID)
        {
            // INSERT IGNORE makes MySQL skip a row that would break a unique key instead of
            // failing.
            SdlDB.Execute("INSERT IGNORE INTO SdSRSAvailability (ReservationID) VALUES (" + pReservationID + ")");
        }

        public void RemoveSRSAvailability(int pReservationID) { SdlDB.Execute("DELETE FROM SdSRSAvailability WHERE ReservationID=" + pReservationID); }

        /// <summary>The CRS's id of the reservation, its CRS folio.</summary>
        public void SetSRSID(int pReservationID, int pSrsID) { SdlDB.Execute("UPDATE SdReservations SET CRSFolio=" + pSrsID + " WHERE ReservationID=" + pReservationID); }

        public void DoAutomatedCorrespondence(Enums.AutomatedCorrespondenceType pType, SdlContact pContact, SdhReservation pReservation, SdhTransaction pTransaction)
        {
            // A null contact is passed on as contact id -1.
            AutomateWebCorrespondence.DoAutomatedCorrespondence(pType, pContact == null ? -1 : pContact.ContactID, pReservation.ReservationID, pTransaction, false);
        }

        public int GetResReasonID(string pBookingComMarketCode)
        {
            // Returns -1 when no reason has the market code, because Scalar gives null then.
            return SdlDB.SQLGetId(SdlDB.Scalar("SELECT ResReasonID FROM SdResReasons WHERE BookingComMarketCode=" + Utils.SQLString(pBookingComMarketCode, false)));
        }

        public string GetResReasonDescription(int pReasonID)
        {
            // Convert.ToString turns a missing row's null into an empty string.
            return Convert.ToString(SdlDB.Scalar("SELECT Description FROM SdResReasons WHERE ResReasonID=" + pReasonID));
        }
        #endregion

        #region Transactions
        public SdhTransaction LoadTransaction(Enums.TransactionTypes pType) { return new SdhTransaction(pType); }

        public void InitialiseTransaction(ref SdhTransaction pTransaction, Enums.TransactionTypes pType) { pTransaction.Initialise(pType); }

        public bool LoadTransaction1(ref SdhTransaction pTransaction, int pTransactionID)
        {
            // With pPrivateFields true, a column that has no public member fills the private field
            // "m" plus the column name.
            return SdlDB.LoadRow(pTransaction, "SdTransactions", "TransactionID=" + pTransactionID, true);
        }

        /// <summary>Saves a transaction that the CRS sent, on the reservation it came for.</summary>
        public bool SaveCRSInterface(ref SdhTransaction pTransaction, int pReservationID)
        {
            // The transaction keeps an OriginalReservationID it already has; only an unset one (0
            // or less) is set to this reservation.
            if (pTransaction.OriginalReservationID <= 0) pTransaction.OriginalReservationID = pReservationID;
            return pTransaction.SaveResTran(pTransaction.UserID);
        }

        /// <summary>Removes the reservation's transactions that came from the CRS (and their levies), before the CRS's are saved again.</summary>
        public void DeleteCRSTransactions(int pReservationID, int pUserID)
        {
            // The inner SELECT is wrapped in a derived table because MySQL does not allow a DELETE
            // to select directly from the table it deletes from.
            string crs = "SELECT TransactionID FROM (SELECT TransactionID FROM SdTransactions WHERE CRS_TransactionID IS NOT NULL AND Cancel_TransactionID IS NULL AND ReservationID=" + pReservationID + ") t";
            // Levies go first, while their source CRS transactions still exist; in the other order
            // the levy subquery would find no sources and the levies would stay.
            SdlDB.Execute("DELETE FROM SdTransactions WHERE LevySource_TransactionID IN (" + crs + "); DELETE FROM SdTransactions WHERE TransactionID IN (" + crs + ")");
            // Balances are recomputed after the deletes, so they leave out the removed rows.
            UpdateBalances(pReservationID);
        }

        public void CancelAllTransactions1(int pReservationID, bool pOnlyAccommodation, string pReason, bool pUpdateBalances, int pUserID, bool pFromInterface)
        {
            SdhTransaction.CancelAllTransactions(pReservationID, pUserID, pReason, pOnlyAccommodation, pUpdateBalances);
        }

        public void UpdateBalances(int pReservationID) { SdhTransaction.UpdateBalances(pReservationID); }

        public bool ChangeTransactionResposible(int pOldAccountID, int pNewAccountID, SdhReservation pReservation, int pUserID)
        {
            // The result is true whenever the UPDATE runs, even if no row matched. Cancelled
            // transactions are not moved to the new account.
            return SdlDB.Execute("UPDATE SdTransactions SET AccountID=" + SdlDB.SQLSetIdStr(pNewAccountID) + ", Change_UserID=" + SdlDB.SQLSetIdStr(pUserID) +
                                 " WHERE ReservationID=" + pReservation.ReservationID + " AND AccountID=" + pOldAccountID + " AND Cancel_TransactionID IS NULL") >= 0;
        }

        public int GetProductTaxID(int pProductID) { return SdhProducts.GetProductTaxID(pProductID); }

        /// <summary>The tax of the expense type, when it is taxable.</summary>
        public List<Structs.TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            SdlExpenseType type = load<SdlExpenseType>("SdExpenseTypes", "ExpenseTypeID", pExpenseTypeID);
            // The list is empty when the expense type is not taxable; otherwise it holds the
            // cached taxes whose mTaxID equals the type's TaxID.
            return SdlCache.Taxes.Where(t => type.IsTaxable && t.mTaxID == type.TaxID).ToList();
        }

        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pReservationID, int pUserID)
        {
            // The category is stored as its integer value; ids of 0 or less go through
            // SQLSetIdStr.
            SdlDB.Execute("INSERT INTO SdActivities (Description, Category, ReservationID, UserID, DateCreated) VALUES (" + Utils.SQLString(pDescription, false) + "," +
                          (int)pCategory + "," + SdlDB.SQLSetIdStr(pReservationID) + "," + SdlDB.SQLSetIdStr(pUserID) + ",NOW())");
        }
        #endregion

        #region Rates
        public SdhTransactionGenerate LoadTransactionGenerate(string pTerminalNo) { return new SdhTransactionGenerate { TerminalNo = pTerminalNo }; }

        public decimal GetReservationRateAmount(ref SdhTransactionGenerate pGenerate, SdhReservation pReservation)
        {
            // The rate amount is the sum of AmountAfterTax over the nights that GetNights returns
            // for the reservation.
            return pGenerate.GetNights(pReservation).Sum(n => n.AmountAfterTax);
        }

        public List<RateInfo> SetCRSRateDetails(ref SdhReservation pReservation)
        {
            // The nights are worked out with a generator for the active terminal's number.
            return LoadTransactionGenerate(SdlCache.ActiveTerminal.TerminalNo).GetNights(pReservation);
        }

        public bool IsPackage1(int pRateNameID, int pCustomRateID)
        {
            // A custom rate id above 0 takes precedence; only without one does the cached
            // rate-name flag decide.
            if (pCustomRateID > 0) return LoadCustomRates(pCustomRateID).IsPackage;
            return SdlCache.GetRateIsPackage(pRateNameID);
        }

        public SdhCustomRate LoadCustomRates(int pCustomRateID) { return load<SdhCustomRate>("SdCustomRates", "CustomRateID", pCustomRateID); }

        /// <summary>
        /// SaveEntity assigns a new CustomRateID when the rate has none (0 or less).
        /// </summary>
        public bool SaveCustomRates(ref SdhCustomRate pRate) { return SdlDB.SaveEntity(pRate, "SdCustomRates", "CustomRateID"); }

        public SdhAccountRates LoadAllAccountRates(int pAccountID)
        {
            // A NULL commission reads as 0 and a NULL flag as false; the decimal commission is
            // converted to double.
            List<Structs.AccountRatesInfo> rates = SdlDB.Query("SELECT * FROM SdAccountRates WHERE AccountID=" + pAccountID, r => new Structs.AccountRatesInfo
            {
                mAgentRateID = SdlDB.GetInt(r, "AgentRateID"), mAccountID = pAccountID, mRateNameID = SdlDB.GetInt(r, "RateNameID"),
                mCommission = (double)SdlDB.GetDecimal(r, "Commission"), mCommDeducted = SdlDB.GetBool(r, "CommDeducted"), mIsDefaultRate = SdlDB.GetBool(r, "IsDefaultRate")
            });
            // An account with no rates gets null rather than an empty list; InsertAccountRates and
            // SaveAccountRates both accept null.
            return new SdhAccountRates { AccountID = pAccountID, AgentRates = rates.Count > 0 ? rates : null };
        }

        /// <summary>Puts the rate's commission into the account's list, in place of the rate's earlier one.</summary>
        public bool InsertAccountRates(ref SdhAccountRates pRates, Structs.AccountRatesInfo pRate)
        {
            // Any entry with the same rate name is dropped before the new one is added. For
            // example, [rate 3 at 10, rate 5] plus rate 3 at 12 becomes [rate 5, rate 3 at 12].
            // This changes only the list in memory; SaveAccountRates writes it.
            pRates.AgentRates = (pRates.AgentRates ?? new List<Structs.AccountRatesInfo>()).Where(r => r.mRateNameID != pRate.mRateNameID).ToList();
            pRates.AgentRates.Add(pRate);
            return true;
        }

        public bool SaveAccountRates(ref SdhAccountRates pRates)
        {
            // The stored rates of the account are replaced by the list; an empty or null list
            // leaves the account with no rates.
            SdlDB.Execute("DELETE FROM SdAccountRates WHERE AccountID=" + pRates.AccountID);
            foreach (Structs.AccountRatesInfo rate in pRates.AgentRates ?? new List<Structs.AccountRatesInfo>())
                SdlDB.Execute("INSERT INTO SdAccountRates (AccountID, RateNameID, Commission, CommDeducted, IsDefaultRate) VALUES (" + pRates.AccountID + "," + rate.mRateNameID + "," +
                              rate.mCommission.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + SdlDB.SQLBoolean(rate.mCommDeducted) + "," + SdlDB.SQLBoolean(rate.mIsDefaultRate) + ")");
            return true;
        }

        public double GetCommissionPercentage(int pAccountID, int pRateNameID)
        {
            // Both a missing row and a NULL commission come back as null, which gives 0.
            return Convert.ToDouble(SdlDB.Scalar("SELECT Commission FROM SdAccountRates WHERE AccountID=" + pAccountID + " AND RateNameID=" + pRateNameID) ?? 0);
        }

        public bool GetCommissionDeducted(int pAccountID, int pRateNameID)
        {
            // A missing row or NULL value gives false.
            return Convert.ToBoolean(SdlDB.Scalar("SELECT CommDeducted FROM SdAccountRates WHERE AccountID=" + pAccountID + " AND RateNameID=" + pRateNameID) ?? false);
        }

        public int GetVenueChannelCurrencyNumber(int pChannelID, int pVenueID)
        {
            return SdlDB.SQLGetId(SdlDB.Scalar("SELECT CurrencyNumber FROM SdChannels WHERE ChannelID=" + pChannelID + " AND VenueID=" + pVenueID));
        }

        /// <summary>Stores a rate from the CRS: its rate name and its amount and rate type for the month and product type.</summary>
        public bool SaveCRSRate(SPMS2CRS.CRSRate pRate)
        {
            // MySQL's REPLACE deletes any row with the same unique key and inserts the new one, so
            // both the rate name and the month's rate end up overwritten.
            return SdlDB.Execute("REPLACE INTO SdRateNames (RateNameID, Name, IsPackage) VALUES (" + pRate.RateNameID + "," + Utils.SQLString(pRate.RateName, false) + "," + SdlDB.SQLBoolean(pRate.IsPackage) + ");" +
                                 "REPLACE INTO SdMonthRates (RateNameID, ProductTypeID, RateYear, RateMonth, RateType, Amount) VALUES (" + pRate.RateNameID + "," + pRate.ProductTypeID + "," +
                                 pRate.Year + "," + pRate.Month + "," + pRate.RateType + "," + pRate.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")") > 0;
        }

        public List<SdhCurrency> LoadAllCurrencies() { return SdlDB.LoadRows<SdhCurrency>("SELECT * FROM SdCurrencies ORDER BY CurrencyID"); }
        #endregion

        #region Contacts, accounts and users
        /// <summary>
        /// An id of 0 or less gives an empty contact without any query.
        /// </summary>
        public SdlContact LoadContact(int pContactID) { return pContactID > 0 ? new SdlContact(pContactID) : new SdlContact(); }

        public bool SaveContact(ref SdlContact pContact, int pUserID) { return SdlDB.SaveEntity(pContact, "SdContacts", "ContactID"); }

        /// <summary>The guest of the same names and e-mail address, or a new contact.</summary>
        public SdlContact GuestExists(int pRowContactID, string pFirstname, string pLastname, string pEmail)
        {
            SdlContact contact = new SdlContact();
            // A NULL e-mail address compares as an empty string, so a stored guest with no address
            // matches an empty pEmail. The ORDER BY and LIMIT pick the lowest ContactID, and with
            // no match the contact keeps ContactID -1.
            SdlDB.LoadRow(contact, "SdContacts", "Firstname=" + Utils.SQLString(pFirstname, false) + " AND Lastname=" + Utils.SQLString(pLastname, false) +
                                                 " AND COALESCE(EmailAddress,'')=" + Utils.SQLString(pEmail, false) + " ORDER BY ContactID LIMIT 1");
            return contact;
        }

        public SdlContact GetAccountContact(int pAccountID, string pDisplayName)
        {
            // Every contact of the account is loaded and compared by its cached display name; with
            // no match a new empty contact is returned.
            return SdlAccount.GetContacts(pAccountID).FirstOrDefault(c => SdlCache.DisplayName(c) == pDisplayName) ?? new SdlContact();
        }

        public List<int> GetAccountContactIDs(int pAccountID) { return SdlAccount.GetContacts(pAccountID).Select(c => c.ContactID).ToList(); }

        public SdlAccount LoadAccount(int pAccountID) { return pAccountID > 0 ? new SdlAccount(pAccountID) : new SdlAccount(); }

        public bool SaveAccount(ref SdlAccount pAccount, int pUserID) { return SdlDB.SaveEntity(pAccount, "SdAccounts", "AccountID"); }

        public List<Structs.AccountsStruct> LoadAllAccounts()
        {
            // A NULL IsActive reads as false and a NULL AccountTypeID as -1.
            return SdlDB.Query("SELECT AccountID, Name, IsActive, AccountTypeID FROM SdAccounts ORDER BY AccountID", r => new Structs.AccountsStruct
            {
                mAccountID = SdlDB.GetInt(r, "AccountID"), mName = SdlDB.GetString(r, "Name"), mIsActive = SdlDB.GetBool(r, "IsActive"), mAccountTypeID = SdlDB.GetInt(r, "AccountTypeID")
            });
        }

        /// <summary>
        /// Returns an empty string when no account has the id.
        /// </summary>
        public string GetAccountName(int pAccountID) { return Convert.ToString(SdlDB.Scalar("SELECT Name FROM SdAccounts WHERE AccountID=" + pAccountID)); }

        public SdlUser LoadUser(int pUserID) { return load<SdlUser>("SdUsers", "UserID", pUserID); }

        public bool SaveUser(ref SdlUser pUser) { return SdlDB.SaveEntity(pUser, "SdUsers", "UserID"); }

        /// <summary>The user the CRS made under the name (its last name) and password.</summary>
        public int CRSUserExist(string pName, string pPassword)
        {
            // Returns -1 when no user matches both the last name and the password.
            return SdlDB.SQLGetId(SdlDB.Scalar("SELECT UserID FROM SdUsers WHERE Lastname=" + Utils.SQLString(pName, false) + " AND LoginPassword=" + Utils.SQLString(pPassword, false)));
        }

        public SdlNote LoadNote(int pNoteID) { return load<SdlNote>("SdNotes", "NoteID", pNoteID); }

        public bool SaveNote(ref SdlNote pNote, int pUserID)
        {
            // The note keeps a user it already has; only an unset UserID (0 or less) is set to
            // pUserID.
            if (pNote.UserID <= 0) pNote.UserID = pUserID;
            return SdlDB.SaveEntity(pNote, "SdNotes", "NoteID");
        }
        #endregion

        #region Lookups
        /// <summary>
        /// Each lookup has three methods: a new empty item, a save keyed by its ID column (which
        /// gives a new key when the ID is 0 or less), and a list of all rows sorted by Name.
        /// Expense types are the exception and are sorted by ExpenseTypeID.
        /// </summary>
        public SdlContactText1 LoadContactText1() { return new SdlContactText1(); }
        public bool SaveContactText1(ref SdlContactText1 pItem) { return SdlDB.SaveEntity(pItem, "SdContactText1s", "ContactText1ID"); }
        public List<SdlContactText1> LoadAllContactText1s() { return SdlDB.LoadRows<SdlContactText1>("SELECT * FROM SdContactText1s ORDER BY Name"); }
        public SdlContactText2 LoadContactText2() { return new SdlContactText2(); }
        public bool SaveContactText2(ref SdlContactText2 pItem) { return SdlDB.SaveEntity(pItem, "SdContactText2s", "ContactText2ID"); }
        public List<SdlContactText2> LoadAllContactText2s() { return SdlDB.LoadRows<SdlContactText2>("SELECT * FROM SdContactText2s ORDER BY Name"); }
        public SdlReservationTextThree LoadReservationText3() { return new SdlReservationTextThree(); }
        public bool SaveReservationText3(ref SdlReservationTextThree pItem) { return SdlDB.SaveEntity(pItem, "SdReservationText3s", "ReservationText3ID"); }
        public List<SdlReservationTextThree> LoadAllReservationText3s() { return SdlDB.LoadRows<SdlReservationTextThree>("SELECT * FROM SdReservationText3s ORDER BY Name"); }
        public SdlMarketCategory LoadMarketCategory() { return new SdlMarketCategory(); }
        public bool SaveMarketCategory(ref SdlMarketCategory pItem) { return SdlDB.SaveEntity(pItem, "SdMarketCategories", "MarketCategoryID"); }
        public List<SdlMarketCategory> LoadAllMarketCategories() { return SdlDB.LoadRows<SdlMarketCategory>("SELECT * FROM SdMarketCategories ORDER BY Name"); }
        public SdlReferal LoadReferal() { return new SdlReferal(); }
        public bool SaveReferal(ref SdlReferal pItem) { return SdlDB.SaveEntity(pItem, "SdReferals", "ReferalID"); }
        public List<SdlReferal> LoadAllReferals1() { return SdlDB.LoadRows<SdlReferal>("SELECT * FROM SdReferals ORDER BY Name"); }
        public SdlExpenseType LoadExpenseType() { return new SdlExpenseType(); }
        public bool SaveExpenseType(ref SdlExpenseType pItem) { return SdlDB.SaveEntity(pItem, "SdExpenseTypes", "ExpenseTypeID"); }
        public List<SdlExpenseType> LoadAllExpenseTypes() { return SdlDB.LoadRows<SdlExpenseType>("SELECT * FROM SdExpenseTypes ORDER BY ExpenseTypeID"); }
        #endregion

        #region Queries
        /// <summary>
        /// Builds a new venue info for the cached active venue on each call.
        /// </summary>
        public SdlVenueInfo GetActiveVenue() { return new SdlVenueInfo(SdlCache.ActiveVenueID); }

        public int CountRows(string pTable, string pWhere) { return Utils.CountRows(pTable, pWhere); }

        public DataSet GetDataSet1(string pSql)
        {
            // The single table sits at index 0, where GetDataSetTable reads it.
            DataSet set = new DataSet();
            set.Tables.Add(SdlDB.GetTable(pSql));
            return set;
        }

        /// <summary>
        /// Runs the statement as it is and discards the count of affected rows.
        /// </summary>
        public void SetDataSet1(string pSql) { SdlDB.Execute(pSql); }
        #endregion
    }
}
