/*
 * Keeps the local PMS database and a remote CRS web service in step, on a background thread.
 * doInterface starts doCRSSync unless a pass is already running. Each pass downloads pending CRS
 * packets, uploads local reservations, refreshes rates and moves temp-storage bookings. Downloaded
 * packets are binary-deserialized through CRSContractBinder, mapped onto local reservations by
 * assignValues (which also creates missing lookups, users and accounts), then turned into
 * per-night transactions by saveTransactions. Uploads build an SdlReservation through the same
 * assignValues with the direction flag set, serialize it, and store the id the service returns.
 * The busy flags and the stream/formatter fields are instance state shared by these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using BelraBex;
using SBase;
using SPMS2CRS;

namespace DallaRio
{
    public partial class DallaRio
    {
        /// <summary>
        /// Set before the sync thread starts and cleared on each return path of doCRSSync: the
        /// slave early return, the normal end and the catch. While it is true, doInterface starts
        /// nothing, so only one pass runs per instance at a time.
        /// </summary>
        private bool mCRSIsBusy = false;
        /// <summary>
        /// Set just before downloadRates and cleared just after it, so the rate download is skipped
        /// in a pass that finds the flag still set.
        /// </summary>
        private bool mRatesBusy = false;

        /// <summary>
        /// Subscribers receive (products, bookings); the download code raises it with (false, true)
        /// after a reservation's transactions and balances are handled.
        /// </summary>
        public delegate bool delReservationsCalendarRedraw(bool products, bool bookings);
        /// <summary>
        /// Static, so every instance raises it to the same subscribers; it is checked for null
        /// before each raise.
        /// </summary>
        public static event delReservationsCalendarRedraw evReservationsCalendarRedraw = null;

        /// <summary>
        /// Receives every log line writeLog produces. For an exception that is the exception's
        /// Message rather than the (usually empty) text passed in.
        /// </summary>
        public delegate void delShowTextMessage(string message);
        public static event delShowTextMessage evShowTextMessage = null;

        /// <summary>
        /// Replaced with a new stream for every uploaded or downloaded message and closed after
        /// use; it only lives across methods as a field.
        /// </summary>
        MemoryStream memStream = null;
        /// <summary>
        /// Replaced per message as well. On download it carries a CRSContractBinder so only
        /// contract types can be created from the incoming bytes.
        /// </summary>
        BinaryFormatter binFormatter = null;

        public DallaRio() { }

        /// <summary>
        /// Entry point for one sync pass. It returns at once when a pass is running or when
        /// SdlDB.PMS2WEB is null, so the service object must exist before any work is scheduled.
        /// </summary>
        public void doInterface()
        {
            if (!mCRSIsBusy)
            {
                if (SdlDB.PMS2WEB != null)
                {
                    // The flag is raised on the calling thread before Start, so a second
                    // doInterface call made before the new thread runs still sees the pass as
                    // busy.
                    mCRSIsBusy = true;

                    Thread CRSThread = new Thread(new ThreadStart(doCRSSync));
                    CRSThread.Priority = ThreadPriority.Normal;
                    // A background thread does not keep the process alive, so a pass can be cut
                    // off when the application exits.
                    CRSThread.IsBackground = true;
                    CRSThread.Start();
                }
            }
        }

        /// <summary>
        /// Runs one pass: download first, then upload, then rates, then temp-storage moves. The
        /// venue and currency list are read once and passed down. Download, upload and temp-storage
        /// moves each catch and log their own exceptions, so a failure in one of them does not stop
        /// the later steps.
        /// </summary>
        private void doCRSSync()
        {
            try
            {
                // A node for which IsSymDSSlave reports true does no CRS work at all; the flag is
                // cleared here because this return skips the line at the end of the try.
                if (SdlCache.IsSymDSSlave())
                {
                    mCRSIsBusy = false;
                    return;
                }

                // When the connectivity check fails, nothing is polled and only the failure is
                // logged; the next doInterface call tries again.
                bool online = SdlDB.IsConnectedToInternet();
                if (online)
                {
                    writeLog("Polling Webserver", null);

                    SdlVenueInfo vActiveVenue = SdlDB.DBServer.GetActiveVenue();
                    // Only the download step uses the currencies, to convert transaction amounts
                    // for reservations from a channel whose currency differs from the venue's.
                    List<SdhCurrency> vCurrencies = SdlDB.DBServer.LoadAllCurrencies();

                    // Download runs before upload, so reservations just created or changed from
                    // CRS packets are already in the database when the upload list is read.
                    downloadReservationsNew(vActiveVenue, vCurrencies);

                    uploadReservations(vActiveVenue);

                    // downloadRates is skipped while the flag is still set; it is lowered again
                    // right after the call returns.
                    if (!mRatesBusy)
                    {
                        mRatesBusy = true;
                        downloadRates(vActiveVenue);
                        mRatesBusy = false;
                    }

                    // Runs last, after the reservations of this pass have been downloaded and
                    // uploaded.
                    doAutoMoveTempStorageBookings(vActiveVenue);
                }
                else
                    writeLog("Internet Connection Failed", null);

                mCRSIsBusy = false;
            }
            catch (Exception ex)
            {
                // Clearing the flag here lets the next doInterface call start a fresh pass after
                // an unexpected error.
                mCRSIsBusy = false;
                writeLog("", ex);
            }
        }

        #region Move Reservations From Temp Storage

        /// <summary>
        /// Only acts when the AutoMoveTempBookings interface setting is on. The move runs under the
        /// active user's id, and any error is logged, not thrown.
        /// </summary>
        private void doAutoMoveTempStorageBookings(SdlVenueInfo pActiveVenue)
        {
            try
            {
                if (SdlCache.Interfaces.AutoMoveTempBookings)
                {
                    writeLog("Checking TempStorage", null);
                    SdlDB.DBServer.DoAutoMoveTempBookings(SdlCache.ActiveUserID);
                }
            }
            catch (Exception ex)
            {
                writeLog("", ex);
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when both message and exception are empty. Otherwise it notifies
        /// subscribers (with the exception's Message when there is one) and always writes both
        /// values to the database log under the CRS log type.
        /// </summary>
        private void writeLog(string pMessage, Exception pException)
        {
            // writeLog("", null) is a no-op, but writeLog("", ex) still logs, with the text taken
            // from ex.
            if (string.IsNullOrEmpty(pMessage) && pException == null)
                return;

            if (evShowTextMessage != null)
            {
                if (pException == null)
                    evShowTextMessage(pMessage);
                else
                    evShowTextMessage(pException.Message);
            }

            SdlDB.WriteLog(pMessage, pException, SdlDB.LogType.CRS);
        }

        #region Upload
        /// <summary>
        /// For each id from GetSRSReservations, loads the reservation, and skips it if its id is
        /// not positive or it has no contacts. It then builds an SdlReservation (fields through
        /// assignValues, contacts below, invoiced flag), serializes it, and uploads it. On success
        /// it stores the returned id and removes the availability entry. One try covers the whole
        /// loop, so an exception on one reservation ends the rest of this pass's uploads.
        /// </summary>
        private void uploadReservations(SdlVenueInfo pActiveVenue)
        {
            // Filled by reference by UploadReservationInfo and written back with SetSRSID; it is
            // declared once outside the loop.
            int vSrsId = 0;

            string vDataUsed;

            try
            {
                writeLog("Uploading Reservations", null);

                SdlReservation CRSRes;
                // A null or empty list means there is nothing to upload this pass.
                List<int> PMSReservationIDs = SdlDB.DBServer.GetSRSReservations();

                if (PMSReservationIDs != null && PMSReservationIDs.Count > 0)
                {
                    foreach (int PMSRes in PMSReservationIDs)
                    {
                        SdhReservation PMSReservation = SdlDB.DBServer.LoadReservation1(PMSRes);
                        
                        //Reservation Sanity Check, Needs to have Reservation ID greater than 0 and contains at least one Contact
                        if (PMSReservation.ReservationID > 0 && PMSReservation.Contacts != null && PMSReservation.Contacts.Count > 0)
                        {
                            writeLog("Uploading Reservation - (" + PMSReservation.ReservationID + " - " + PMSReservation.CRSFolio + ")", null);

                            CRSRes = new SdlReservation();

                            // With pIsUpload true every mapping copies from the PMS reservation
                            // into CRSRes; the -1 website rate is only read on the download
                            // branch.
                            assignValues(true, CRSRes, PMSReservation, pActiveVenue, -1);

                            #region Contact Details

                            // The array is created on the first loop pass, sized to the PMS
                            // contact count, and reused for the remaining passes. The sanity check
                            // above guarantees at least one contact, so it is always allocated.
                            CRSRes.Contacts = null;
                            for (int vCnt = 0; vCnt < PMSReservation.Contacts.Count; vCnt++)
                            {
                                if (CRSRes.Contacts == null || CRSRes.Contacts.Length == 0)
                                    CRSRes.Contacts = new SPMS2CRS.SdlContact[PMSReservation.Contacts.Count];

                                CRSRes.Contacts[vCnt] = new SPMS2CRS.SdlContact();
                                // Unknown anniversary and birth dates are sent as
                                // SqlDateTime.MinValue. The download side treats that exact value
                                // as unknown and clears the matching known flag.
                                if (PMSReservation.Contacts[vCnt].anniversaryKnown)
                                {
                                    CRSRes.Contacts[vCnt].AnniversaryDate = PMSReservation.Contacts[vCnt].anniversary;
                                }
                                else
                                    CRSRes.Contacts[vCnt].AnniversaryDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                                if (PMSReservation.Contacts[vCnt].birthDateKnown)
                                {
                                    CRSRes.Contacts[vCnt].BirthDate = PMSReservation.Contacts[vCnt].Birthdate;
                                }
                                else
                                    CRSRes.Contacts[vCnt].BirthDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                                CRSRes.Contacts[vCnt].CarReg = PMSReservation.Contacts[vCnt].CarRegistration1;
                                CRSRes.Contacts[vCnt].Cell = PMSReservation.Contacts[vCnt].TelNumberCell;
                                CRSRes.Contacts[vCnt].CompanyID = PMSReservation.Contacts[vCnt].accountID;
                                CRSRes.Contacts[vCnt].ContactID = PMSReservation.Contacts[vCnt].ContactID;
                                CRSRes.Contacts[vCnt].Email = PMSReservation.Contacts[vCnt].EmailAddress;
                                CRSRes.Contacts[vCnt].FirstName = PMSReservation.Contacts[vCnt].Firstname;
                                CRSRes.Contacts[vCnt].LastName = PMSReservation.Contacts[vCnt].Lastname;
                                CRSRes.Contacts[vCnt].SpecialRequirements = PMSReservation.Contacts[vCnt].Comment;
                                CRSRes.Contacts[vCnt].TellHome = PMSReservation.Contacts[vCnt].TelNumberHome;
                                CRSRes.Contacts[vCnt].TellWork = PMSReservation.Contacts[vCnt].TelNumberWork;
                                // Title and position are sent as text looked up from their ids.
                                // The download code matches titles back by name,
                                // case-insensitively and trimmed.
                                CRSRes.Contacts[vCnt].Title = SdlCache.Search(PMSReservation.Contacts[vCnt].TitleID, SdlCache.LuLookupTitles.list);
                                CRSRes.Contacts[vCnt].Position = SdlCache.Search(PMSReservation.Contacts[vCnt].relationshipTypeID, SdlCache.LuLookupRelationshipTypes.list);
                                CRSRes.Contacts[vCnt].CCardCVVCode = PMSReservation.Contacts[vCnt].CCardCVVCode;
                                CRSRes.Contacts[vCnt].CCardExpMonth = PMSReservation.Contacts[vCnt].CCardExpMonth;
                                CRSRes.Contacts[vCnt].CCardExpYear = PMSReservation.Contacts[vCnt].CCardExpYear;
                                CRSRes.Contacts[vCnt].CCardHolderName = PMSReservation.Contacts[vCnt].CCardHolderName;
                                CRSRes.Contacts[vCnt].CCardNumber = PMSReservation.Contacts[vCnt].CCardNumber;

                                // Card type ids become text. The download code matches MASTERCARD,
                                // VISA, AMERICAN EXPRESS and DINERS back to ids. An id not listed
                                // in these checks leaves CCardType at whatever a new SdlContact
                                // holds.
                                if (PMSReservation.Contacts[vCnt].CCardTypeID == (int)Enums.CreditCardTypes.Unknown)
                                    CRSRes.Contacts[vCnt].CCardType = "Unknown";

                                if (PMSReservation.Contacts[vCnt].CCardTypeID == (int)Enums.CreditCardTypes.MasterCard)
                                    CRSRes.Contacts[vCnt].CCardType = "MASTERCARD";

                                if (PMSReservation.Contacts[vCnt].CCardTypeID == (int)Enums.CreditCardTypes.Visa)
                                    CRSRes.Contacts[vCnt].CCardType = "VISA";

                                if (PMSReservation.Contacts[vCnt].CCardTypeID == (int)Enums.CreditCardTypes.Amex)
                                    CRSRes.Contacts[vCnt].CCardType = "AMERICAN EXPRESS";

                                if (PMSReservation.Contacts[vCnt].CCardTypeID == (int)Enums.CreditCardTypes.Diners)
                                    CRSRes.Contacts[vCnt].CCardType = "DINERS";

                                // This second Unknown check runs after the first, so Unknown ends
                                // up as an empty string rather than the text set above.
                                if (PMSReservation.Contacts[vCnt].CCardTypeID == (int)Enums.CreditCardTypes.Unknown)
                                    CRSRes.Contacts[vCnt].CCardType = "";

                                CRSRes.Contacts[vCnt].Address = PMSReservation.Contacts[vCnt].AddressPostalAddress;
                                CRSRes.Contacts[vCnt].AddressCity = PMSReservation.Contacts[vCnt].AddressPostalCity;
                                CRSRes.Contacts[vCnt].AddressCode = PMSReservation.Contacts[vCnt].AddressPostalCode;
                                // Country ids are sent as country names, and the download code
                                // resolves names back to ids by a case-insensitive match.
                                CRSRes.Contacts[vCnt].AddressCountry = SdlCache.CountryGet(PMSReservation.Contacts[vCnt].AddressPostalCntryID).Name;
                                // Contact text ids are sent as their names, and the download code
                                // matches or creates them by name.
                                CRSRes.Contacts[vCnt].UserText1 = SdlCache.GetContactText1Name(PMSReservation.Contacts[vCnt].ContactText1ID);
                                CRSRes.Contacts[vCnt].UserText2 = SdlCache.GetContactText2Name(PMSReservation.Contacts[vCnt].ContactText2ID);
                                CRSRes.Contacts[vCnt].Nationality = SdlCache.CountryGet(PMSReservation.Contacts[vCnt].CountryID).Name;
                                CRSRes.Contacts[vCnt].IsBlackListed = PMSReservation.Contacts[vCnt].RedFlag;
                                CRSRes.Contacts[vCnt].VenueID = PMSReservation.Contacts[vCnt].VenueID;
                                CRSRes.Contacts[vCnt].IsCRSContact = PMSReservation.Contacts[vCnt].IsCRSContact;
                            }
                            #endregion

                            // Computed separately from assignValues, from the database's invoicing
                            // state for this reservation.
                            CRSRes.IsInvoiced = SdlDB.DBServer.IsReservationTransactionInvoiced(PMSReservation);

                            // The reservation is serialized with BinaryFormatter into a fresh
                            // stream. ToArray still returns the written bytes after Close, so the
                            // order of these two calls works.
                            memStream = new MemoryStream();
                            binFormatter = new BinaryFormatter();
                            binFormatter.Serialize(memStream, CRSRes);
                            memStream.Close();
                            byte[] m_bytes = memStream.ToArray();

                            // When the service returns false, nothing is written locally and
                            // nothing is logged, so the reservation is not linked to an id this
                            // pass.
                            if (SdlDB.PMS2WEB.UploadReservationInfo(m_bytes, ref vSrsId))
                            {
                                //Do not Synchronise, we now have one to One PMS to Web
                                SdlDB.DBServer.SetSRSID(PMSReservation.ReservationID, vSrsId);
                                // Runs only after the returned id is stored, so availability is
                                // only cleared for reservations the service accepted.
                                SdlDB.DBServer.RemoveSRSAvailability(PMSReservation.ReservationID);
                                
                                // Size is logged in whole kilobytes from the serialized byte
                                // count.
                                vDataUsed = getDataUsed(m_bytes.Length);
                                writeLog("Uploaded Reservation" + vDataUsed, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                writeLog("", ex);
            }
        }

        /// <summary>
        /// Uses integer division. For example, 3000 bytes gives " - 2KB", and anything under 1024
        /// bytes gives " - 0KB".
        /// </summary>
        private string getDataUsed(int pArrayLength)
        {
            return " - " + (pArrayLength / 1024).ToString() + "KB";
        }

        #endregion

        #region Download Sync
        /// <summary>
        /// Maps a CRS folio at a venue to the local ReservationID, or returns -1 when no row
        /// matches. Database errors are rethrown wrapped in a new exception that keeps the original
        /// as inner exception. The download loop uses it when a packet names a folio but no local
        /// id.
        /// </summary>
        private int getReservationID(int pCRSFolio, int pVenueID)
        {
            int retVal = -1;

            string qry;
            System.Data.DataTable dTbl;

            try
            {
                qry = "SELECT ReservationID FROM SdReservations " +
                      "WHERE CRSFolio=" + pCRSFolio + " " +
                      "AND VenueID=" + pVenueID;
                dTbl = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(qry));

                // Only the first row's first column is read; SQLGetId converts the raw database
                // value to an int.
                if (dTbl.Rows.Count > 0)
                    retVal = SdlDB.SQLGetId(dTbl.Rows[0].ItemArray[0]);
            }
            catch (Exception e)
            {
                throw new Exception("SdlReservation : Error in Reservations table, could not load Reservation details...", e);
            }
            return retVal;
        }

        /// <summary>
        /// Replaces a reservation's CRS-sourced transactions with the packet's rows. It returns
        /// true when the work is skipped (past arrival on an update not from the own website,
        /// already invoiced, null or empty list) and when every row saves. It returns false when a
        /// product type, product or transaction cannot be saved, or on any exception. The caller
        /// marks the packet updated on the web only after a true result. Rows saved before a
        /// failure are not rolled back here.
        /// </summary>
        private bool saveTransactions(SdhReservation pRes
                                     ,SdlReservation pCRSRes
                                     ,SdhReservation UnChangedRes
                                     ,SdlTransaction[] pTrans
                                     ,List<SdhCurrency> pCurrencies
                                     ,bool pDoForeignCurrency)
        {
            // Set when the online-commission offset row is written inside the loop;
            // chargeChannelPayments is then skipped at the end.
            bool saveAccommOnly = false;

            // IsPackage1 is asked at most once per call. The answer is cached here for later
            // transactions that also carry rate 1 on a reservation with rate 1.
            bool resIsPackage = false;
            bool firstPackageCalc = true;

            try
            {

                string qry;
                // One transaction object is loaded once and re-initialised by reference for every
                // night row, so nothing carries over between rows except what
                // InitialiseTransaction keeps.
                SdhTransaction newTran = SdlDB.DBServer.LoadTransaction(Enums.TransactionTypes.Normal);

                #region Contact + Account change
                // Contact + Account change
                if (UnChangedRes != null)
                {
                    // When the main contact changed on an existing reservation, only the
                    // non-cancelled rows still on the old contact move. For example, old contact
                    // 12 and new contact 40 move rows with ContactID=12 to 40.
                    if ((UnChangedRes.ContactID > 0) && (UnChangedRes.ContactID != pRes.ContactID))
                    {
                        qry = "UPDATE SdTransactions SET ContactID=" + SdlDB.SQLSetIdStr(pRes.ContactID)
                            + " WHERE ReservationID=" + pRes.ReservationID
                            + " AND ContactID=" + UnChangedRes.ContactID
                            + " AND Cancel_TransactionID IS NULL";
                        SdlDB.DBServer.SetDataSet1(qry);
                    }
                    // The same move is done for the paying account: non-cancelled rows on the old
                    // agent account are re-pointed to the new agent.
                    if ((UnChangedRes.AgentID > 0) && (UnChangedRes.AgentID != pRes.AgentID))
                    {
                        qry = "UPDATE SdTransactions SET AccountID=" + SdlDB.SQLSetIdStr(pRes.AgentID)
                            + " WHERE ReservationID=" + pRes.ReservationID
                            + " AND AccountID=" + UnChangedRes.AgentID
                            + " AND Cancel_TransactionID IS NULL";
                        SdlDB.DBServer.SetDataSet1(qry);
                    }
                }
                #endregion

                #region Past Date checks
                // Only an update (the unchanged copy exists) that did not come from the own
                // website is checked. An arrival before today returns true, so the packet still
                // counts as handled, but its transactions are left alone.
                if (UnChangedRes != null && !pCRSRes.FromOwnWebsite)
                {
                    if (pRes.DateArrival.Date < DateTime.Today.Date)
                    {
                        writeLog("Arrival date is in the past, transactions will be skipped", null);
                        return true;
                    }
                }
                #endregion

                #region Invoiced checks
                // Invoiced reservations keep their existing transactions. This check runs before
                // the delete below, so nothing is removed for them.
                if (SdlDB.DBServer.IsReservationTransactionInvoiced(pRes))
                {
                    writeLog("Reservation transactions invoiced, transactions will be skipped", null);

                    return true;
                }
                #endregion

                #region Delete All PMS_ApiSource Tran
                // The delete runs before the null and empty checks. A packet with no transactions
                // therefore leaves the reservation with none of its previous CRS rows.
                SdlDB.DBServer.DeleteCRSTransactions(pRes.ReservationID, pRes.UserID);
                #endregion

                #region If nothing - return
                // A null list is logged and an empty one is not; both count as success.
                if (pTrans == null)
                {
                    writeLog("No transactions received, transactions will be skipped", null);

                    return true;
                }
                if (pTrans.Length == 0)
                {
                    return true;
                }
                #endregion

                #region Setup Package
                bool intlPayments = false;

                SdhCurrency currency = null;

                // Currency conversion is only set up for new reservations (no unchanged copy)
                // whose caller reported a foreign channel currency. Updates keep amounts as sent.
                if (UnChangedRes == null)
                {
                    if (pDoForeignCurrency)
                    {
                        // This can return true with currency still null when the currency is
                        // missing from the list. doTranCurrencyExchange then zeroes each row's
                        // amounts.
                        intlPayments = doCurrencyExchangeChecks(pCurrencies, pRes, out currency);
                        this.writeForeignExchangeDebugLog(string.Format("2   doCurrencyExchangeChecks: {0}, {1}, {2}",
                                                           intlPayments, currency?.Name??string.Empty, currency?.ExchangeRate??0));
                    }
                }
                #endregion

                #region Save each one
                foreach (SdlTransaction T in pTrans)
                {
                    this.writeForeignExchangeDebugLog(string.Format("Transaction {0}, {1}, {2}",
                                                       T.ProductID, T.Comments, intlPayments));

                    bool isPackage = false;
                    #region Determine Package or Non-Package
                    // Rate 1 on a transaction counts as a package only when the reservation's rate
                    // is also 1, using the cached IsPackage1 result. Rate 1 on a reservation with
                    // another rate stays non-package. Any other rate id is looked up through
                    // GetRateIsPackage for each transaction.
                    if (T.RateNameID == 1)
                    {
                        if (pRes.RateNameID == 1)
                        {
                            if (firstPackageCalc)
                            {
                                isPackage = resIsPackage = SdlDB.DBServer.IsPackage1(pRes.RateNameID, pRes.CustomRateID);
                                firstPackageCalc = false;
                            }
                            else
                                isPackage = resIsPackage;
                        }
                    }
                    else
                        isPackage = SdlCache.GetRateIsPackage(T.RateNameID);
                    #endregion

                    // Starts as the CRS product id and is replaced by a local id for extra
                    // products, which are found or created by type name and product name.
                    int productID = T.ProductID;
                    #region ProductType Autocreate
                    //If selecting an extra product from transactions
                    if (T.IsProduct && !T.IsAccommodation)
                    {
                        // A "?" type name is renamed to "Unknown" before the product type is found
                        // or created.
                        if (T.ExtraProductTypeName == "?")
                            T.ExtraProductTypeName = "Unknown";

                        // A non-positive id means the type could not be saved. The whole method
                        // returns false at once, so later transactions in the packet are not
                        // processed.
                        int productTypeID = SdlCache.CreateProductTypeID(T.ExtraProductTypeName);
                        if (productTypeID <= 0)
                        {
                            this.writeForeignExchangeDebugLog("Could not save product type (" + T.ExtraProductTypeName + ")");
                            this.writeLog("Could not save product type (" + T.ExtraProductTypeName + "), will try again later", null);
                            return false;
                        }

                        // The product is found or created under that type from the CRS name and
                        // description; failure also ends the method with false.
                        productID = SdlCache.CreateProductID(T.ExtraProductName, T.ExtraProductDescription, productTypeID);
                        if (productID <= 0)
                        {
                            this.writeForeignExchangeDebugLog("Could not save product (" + T.ExtraProductName + " - " + T.ExtraProductDescription + ")");
                            this.writeLog("Could not save product (" + T.ExtraProductName + " - " + T.ExtraProductDescription + "), will try again later", null);
                            return false;
                        }
                    }
                    #endregion

                    #region Amounts per night
                    // One local transaction is written per night, each dated one day later than
                    // the last. For example, three nights starting on day D give rows on D, D+1
                    // and D+2. Zero or negative Nights writes no row for this transaction.
                    for (int vCnt = 0; vCnt < T.Nights; vCnt++)
                    {
                        // A positive expense type makes the row an Expense transaction; otherwise
                        // it is Normal.
                        if (T.ExpenseTypeID > 0)
                            SdlDB.DBServer.InitialiseTransaction(ref newTran, Enums.TransactionTypes.Expense);
                        else
                            SdlDB.DBServer.InitialiseTransaction(ref newTran, Enums.TransactionTypes.Normal);

                        newTran.CRS_DateCreated = T.DateCreated;
                        newTran.CRS_TransactionID = T.TransactionID;

                        newTran.ProductID = productID;

                        // Runs after initialisation, so the mapped expense type is not
                        // overwritten. It may create a new expense type in the database.
                        synchExpense(ref newTran, T);

                        newTran.PaymentTypeID = T.PaymentTypeID;
                        newTran.CreditCardReference = T.CreditCardReference;

                        newTran.OriginalReservationID = pRes.ReservationID;
                        // When the CRS row belongs to another reservation than it started on and
                        // this reservation has a group folio, the row is placed on the group
                        // folio. OriginalReservationID still records this reservation.
                        if (T.Row_ReservationID != T.Original_Row_ReservationID && pRes.GroupReservationFolio > 0)
                            newTran.ReservationID = pRes.GroupReservationFolio;
                        else
                            newTran.ReservationID = pRes.ReservationID;

                        // On-account rows go to the agent when there is one, otherwise to the
                        // booked-by account (OtherAccID). Rows not on account get -1.
                        if (T.OnAccount)
                        {
                            if (pRes.AgentID > 0)
                                newTran.AccountID = pRes.AgentID;
                            else
                                newTran.AccountID = pRes.OtherAccID;
                        }
                        else
                            newTran.AccountID = -1;

                        newTran.UserID = pRes.UserID;
                        newTran.Comments = T.Comments;
                        // Shifts the CRS effective date by the night index, so each row lands on
                        // its own night.
                        newTran.DateEffective = T.DateEffective.AddDays(vCnt);

                        newTran.Adults = T.Adults;
                        newTran.Child1 = T.Child1;
                        newTran.Child2 = T.Child2;
                        newTran.Child3 = T.Child3;

                        newTran.UnitPrice = T.UnitPrice;

                        // Accommodation amounts are split evenly across nights, after removing
                        // levies when LevyRule is 2. For example, Amount 300, LevyTotal 30 and 3
                        // nights give 90 per row under rule 2 and 100 otherwise. Quantity is the
                        // guest count.
                        if (T.IsAccommodation)
                        {
                            if (T.LevyRule == 2)
                                newTran.Amount = (T.Amount - T.LevyTotal) / T.Nights;
                            else
                                newTran.Amount = T.Amount / T.Nights;

                            // Convert.ToInt16 throws OverflowException if the guest total exceeds
                            // 32767; that exception is caught by the method's catch and returns
                            // false.
                            newTran.Quantity = Convert.ToInt16(T.Adults + T.Child1 + T.Child2 + T.Child3);
                        }
                        else
                        {
                            // Non-accommodation rows are not divided. Each night row carries the
                            // full amount, so an extra of 50 over 2 nights gives two rows of 50.
                            if (T.LevyRule == 2)
                                newTran.Amount = T.Amount - T.LevyTotal;
                            else
                                newTran.Amount = T.Amount;

                            newTran.Quantity = T.Quantity;
                        }

                        // Only rule 1 copies the amount into AmountInclLevies; other rules leave
                        // it as initialised.
                        if (T.LevyRule == 1)
                            newTran.AmountInclLevies = newTran.Amount;

                        // Rate and package ids are cleared first and only set for charge rows,
                        // meaning neither a payment nor an expense. A package row takes the
                        // reservation's rate as its PackageID; any other row takes it as
                        // RateNameID.
                        newTran.RateNameID = -1;
                        newTran.PackageID = -1;
                        if (T.PaymentTypeID <= 0 && T.ExpenseTypeID <= 0)
                        {
                            newTran.RateNameID = isPackage ? -1 : pRes.RateNameID;
                            newTran.PackageID = isPackage ? pRes.RateNameID : -1;
                        }
                        // Bank dates are copied only for payment rows.
                        if (T.PaymentTypeID > 0)
                            newTran.BankDate = T.BankDate;

                        //Workaround for CRS taxes not being correct!
                        Structs.TaxInfo taxInfo = new Structs.TaxInfo();
                        // For own-website bookings the tax is recomputed locally, treating Amount
                        // as tax-inclusive: Tax1 = Amount / (100 + p) * p. For example, 115 at 15%
                        // gives 15. With no product or expense tax found, the percentage stays at
                        // the default, and Tax1 and Tax1Perc come out as 0.
                        if (pCRSRes.FromOwnWebsite)
                        {
                            if (newTran.ProductID > 0)
                            {
                                newTran.Tax1ID = SdlDB.DBServer.GetProductTaxID(newTran.ProductID);
                                taxInfo = SdlCache.GetTaxInfo(newTran.Tax1ID);
                            }
                            else if (newTran.ExpenseTypeID > 0)
                            {
                                // Among the expense type's taxes, the one whose percentage equals
                                // the CRS row's TaxPerc is chosen. With no match, FirstOrDefault
                                // yields the element type's default value.
                                List <Structs.TaxInfo> expenseTaxInfos = SdlDB.DBServer.GetExpenseTaxInfos(newTran.ExpenseTypeID);
                                if (expenseTaxInfos != null && expenseTaxInfos.Count > 0)
                                {
                                    taxInfo = expenseTaxInfos.FirstOrDefault(E => E.mPercentage == T.TaxPerc);
                                    newTran.Tax1ID = taxInfo.mTaxID;
                                }
                            }
                            newTran.Tax1 =
                                newTran.Amount != 0 ? newTran.Amount / (100 + (decimal)taxInfo.mPercentage) * (decimal)taxInfo.mPercentage : 0;
                            newTran.Tax1Perc = taxInfo.mPercentage;
                        }
                        else
                        {
                            // Tax values sent by the CRS are used as given. Only the tax id is
                            // looked up locally: from the expense's taxes by percentage, or from
                            // the product.
                            if (newTran.ExpenseTypeID > 0)
                            {
                                List<Structs.TaxInfo> expenseTaxInfos = SdlDB.DBServer.GetExpenseTaxInfos(newTran.ExpenseTypeID);
                                if (expenseTaxInfos != null && expenseTaxInfos.Count > 0)
                                {
                                    taxInfo = expenseTaxInfos.FirstOrDefault(E => E.mPercentage == T.TaxPerc);
                                    newTran.Tax1ID = taxInfo.mTaxID;
                                }

                            }
                            else
                                newTran.Tax1ID = SdlDB.DBServer.GetProductTaxID(newTran.ProductID);

                            // Accommodation tax is divided per night like the amount. For example,
                            // Tax 45 over 3 nights gives 15 per row; other rows keep the full tax
                            // on each night.
                            if (T.IsAccommodation)
                                newTran.Tax1 = T.Tax / T.Nights;
                            else
                                newTran.Tax1 = T.Tax;

                        }

                        // Conversion runs after amounts and tax are set, so UnitPrice, Amount,
                        // AmountInclLevies and Tax1 are all divided by the same rate before
                        // saving.
                        if (intlPayments)
                            this.doTranCurrencyExchange(ref newTran, currency);

                        this.writeForeignExchangeDebugLog("Saving Transaction (" + newTran.Comments + ")");

                        // Only accommodation rows ask saveTran to check the charge-master rule, so
                        // only they may be moved to the group folio.
                        if (!saveTran(pRes, newTran, T.IsAccommodation))
                        {
                            writeLog("Could not save transaction, will try again later", null);
                            return false;
                        }

                        // For online-commission payments on reservations whose commission is
                        // deducted by an online channel, a matching offset row is added once. It
                        // goes on the booked-by account, with the opposite sign and no contact.
                        if (newTran.PaymentTypeID == (int)Enums.PaymentTypes.OnlineCommission)
                        {
                            if (pRes.OnlineCommissionDeducted)
                            {
                                //Online channels need to be charged because no commission is done on online channels
                                if (SdlCache.IsOnlineChannel(pCRSRes.ChannelID))
                                {
                                    string vqry = "WHERE ReservationID=" + pRes.ReservationID + " " +
                                                  "AND PaymentTypeID = " + (int)Enums.PaymentTypes.OnlineCommission + " " +
                                                  "AND Cancel_TransactionID IS NULL " +
                                                  "AND AccountID=" + pRes.OtherAccID;
                                    // This count keeps the offset to a single row per reservation.
                                    // After the first night writes it, later nights and later
                                    // passes find it and skip.
                                    if (SdlDB.DBServer.CountRows("SdTransactions", vqry) <= 0)
                                    {
                                        //Save Commission Amount to Cost Price
                                        newTran.TransactionID = -1;
                                        // TransactionID -1 makes the save create a new row from
                                        // the same object instead of updating the payment just
                                        // saved.
                                        newTran.AccountID = pRes.OtherAccID;
                                        newTran.ContactID = -1;
                                        // The offset carries the payment's amount with the sign
                                        // flipped, for example X becomes -X.
                                        newTran.Amount = -newTran.Amount;
                                        newTran.Comments = "Amount retained by " + getChannelName(pCRSRes.ChannelID);

                                        if (!saveTran(pRes, newTran, T.IsAccommodation))
                                        {
                                            writeLog("Could not save transaction, will try again later", null);
                                            return false;
                                        }
                                        // Once the offset exists, the channel charge at the end of
                                        // the method is not added.
                                        saveAccommOnly = true;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }

                // Without an in-loop offset, the channel's retained amount and deposit are added
                // by chargeChannelPayments, which decides the final result.
                if (!saveAccommOnly)
                {
                    return chargeChannelPayments(pRes, pCRSRes);
                }

                #endregion

                return true;
            }
            catch (Exception e)
            {
                this.writeLog("", e);
                return false;
            }
        }

        /// <summary>
        /// Adds the channel's retained amount and deposit rows for online-channel reservations.
        /// Each guard returning true means there is nothing to charge. Two separate existence
        /// checks mean a row already present is not written again, so repeated downloads do not
        /// duplicate them. A save failure or exception returns false.
        /// </summary>
        private bool chargeChannelPayments(SdhReservation pRes,SdlReservation pCRSRes)
        {
            try
            {
                if (!SdlCache.IsOnlineChannel(pCRSRes.ChannelID))
                    return true;

                if (pRes.OnlineCommissionPerc <= 0)
                    return true;

                if (!pRes.OnlineCommissionDeducted)
                    return true;

                if (pRes.OtherAccID <= 0)
                    return true;

                // Group members whose CRS row is not the group head are skipped, so only the head
                // reservation carries the channel rows.
                if (pCRSRes.CRS_GroupID > 0 && pCRSRes.Row_ReservationID != pCRSRes.CRS_GroupID)
                    return true;

                const int paymentTypeId = (int)Enums.PaymentTypes.OnlineCommission;
                
                // The [ACCID] slot takes either "=<account id>" or " IS NULL". One template thus
                // gives the on-account check and the no-account deposit check.
                const string amountPaidQueryTemplate =  " WHERE ReservationID=[RESID] " +
                                                        "AND PaymentTypeID = [PAYID] " +
                                                        "AND Cancel_TransactionID IS NULL " +
                                                        "AND AccountID[ACCID]";

                // For example, reservation 55 and account 9 give " WHERE ReservationID=55 AND
                // PaymentTypeID = <type> AND Cancel_TransactionID IS NULL AND AccountID=9".
                var amountPaidQry = amountPaidQueryTemplate.Replace("[RESID]", pRes.ReservationID.ToString())
                                                           .Replace("[PAYID]", paymentTypeId.ToString())
                                                           .Replace("[ACCID]", "=" + pRes.OtherAccID.ToString());

                if (SdlDB.DBServer.CountRows("SdTransactions", amountPaidQry) <= 0)
                {
                    if (!chargeChannelPayment(pRes, pCRSRes, true))
                    {
                        writeLog("Could not save transaction, will try again later", null);
                        return false;
                    }
                }
                
                // The second filter finds the deposit row, which has no account.
                amountPaidQry = amountPaidQueryTemplate.Replace("[RESID]",pRes.ReservationID.ToString())
                                                       .Replace("[PAYID]",paymentTypeId.ToString())
                                                       .Replace("[ACCID]"," IS NULL");
                if (SdlDB.DBServer.CountRows("SdTransactions", amountPaidQry) <= 0)
                {
                    if (!chargeChannelPayment(pRes, pCRSRes, false))
                    {
                        writeLog("Could not save transaction, will try again later", null);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                writeLog("", ex);
            }

            return false;
        }

        /// <summary>
        /// Writes one online-commission row dated on arrival. The amount is AccommodationTotal *
        /// OnlineCommissionPerc / 100; for example, 2000 at 15% gives 300. The on-account row is
        /// forced positive on the booked-by account; the deposit row is forced negative with no
        /// account set here. saveTran is called without the master check, so the row stays on this
        /// reservation.
        /// </summary>
        private bool chargeChannelPayment(SdhReservation pRes, SdlReservation pCRSRes, bool pOnAccount)
        {
            try
            {
                SdhTransaction tran = new SdhTransaction();
                SdlDB.DBServer.InitialiseTransaction(ref tran, Enums.TransactionTypes.Normal);

                tran.DateEffective = pCRSRes.DateArrival;
                tran.VenueID = pCRSRes.VenueID;
                tran.ReservationID = pRes.ReservationID;
                tran.PaymentTypeID = (int)Enums.PaymentTypes.OnlineCommission;

                if (pOnAccount)
                    tran.Comments = "Amount retained by " + getChannelName(pCRSRes.ChannelID);
                else
                    tran.Comments = "Deposit - " + SdlTransaction.GetPaymentTypeText((int)Enums.PaymentTypes.OnlineCommission) + " (" + getChannelName(pCRSRes.ChannelID) + ")";

                tran.Amount = (pRes.AccommodationTotal * (decimal)pRes.OnlineCommissionPerc) / 100;

                if (pOnAccount)
                    tran.AccountID = pRes.OtherAccID;

                if (pOnAccount)
                {
                    if (tran.Amount < 0)
                        tran.Amount = -tran.Amount;
                }
                else
                {
                    if (tran.Amount > 0)
                        tran.Amount = -tran.Amount;
                }

                // Any exception in building or saving is swallowed and reported as false.
                return saveTran(pRes, tran, false);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Maps the channel enum values to the display text used in transaction comments. Unmapped
        /// channels give an empty string, so a comment then ends right after "Amount retained by ".
        /// </summary>
        private string getChannelName(int pChannelID)
        {
            switch (pChannelID)
            {
                case (int)Enums.ExternalBookingSource.Loyalty: { return "eRes"; }
                case (int)Enums.ExternalBookingSource.Staah: { return "Staah"; }
                case (int)Enums.ExternalBookingSource.Synxis: { return "SiteMinder"; }
                case (int)Enums.ExternalBookingSource.Booking: { return "Booking.com"; }
                case (int)Enums.ExternalBookingSource.NightsBridge: { return "NightsBridge"; }
                case (int)Enums.ExternalBookingSource.Expedia: { return "Expedia"; }
                case (int)Enums.ExternalBookingSource.Agoda: { return "Agoda"; }
                case (int)Enums.ExternalBookingSource.TripAdvisor: { return "TripAdvisor"; }
                case (int)Enums.ExternalBookingSource.Sabre: { return "Sabre"; }
                case (int)Enums.ExternalBookingSource.MyAllocator: { return "MyAllocator"; }
                case (int)Enums.ExternalBookingSource.TravelBook: { return "TravelBook"; }
                case (int)Enums.ExternalBookingSource.HostelWorld: { return "HostelWorld"; }
                default: { return string.Empty; };
            }        
        }

        #region Foreign Payments
        /// <summary>
        /// For a booking from a channel whose configured currency differs from the venue's, stamps
        /// the reservation with that currency, the current time and the rate from pCurrencies. The
        /// result tells whether a rate was found. Returns false with no change when there is no
        /// channel, no channel currency, or the same currency as the venue.
        /// </summary>
        private bool setResCurrencyExchangeInfo(ref SdhReservation pRes, int pCRSChannelID, List<SdhCurrency> pCurrencies)
        {
            //Online Channel, not direct booking
            if (pCRSChannelID <= 0)
                return false;

            //What is the currency on the channel from which this booking originated
            int currencyNumber = SdlDB.DBServer.GetVenueChannelCurrencyNumber(pCRSChannelID, SdlCache.ActiveVenueID);
            // A non-positive currency number means the channel has no currency configured for this
            // venue.
            if (currencyNumber <= 0)
                return false;

            //Already on the venue's own currency
            if (currencyNumber == SdlCache.ActiveVenueCurrencyNumber)
                return false;

            //If we are on a different currency than the venue, set it on the reservation
            pRes.CurrencyNumber = currencyNumber;
            // The currency is stamped even when no rate is found; the rate then stays 0 and the
            // method returns false.
            pRes.CurrencyDateTime = DateTime.Now;
            pRes.CurrencyRate = 0;

            bool foundRate = false;
            // The first currency in the list with a matching number supplies the rate.
            foreach (var vCurrency in pCurrencies)
            {
                if (vCurrency.CurrencyNumber == currencyNumber)
                {
                    pRes.CurrencyRate = (decimal)vCurrency.ExchangeRate;
                    foundRate = true;
                    break;
                }
            }

            return foundRate;
        }

        /// <summary>
        /// Returns false when the reservation has no currency or uses the venue's. Otherwise it
        /// returns true from both remaining paths. When the currency is missing, has no positive
        /// rate, or its rate date is before the forex date or today, a note is added to the
        /// reservation first. In that case pForeignCurrency may still be null.
        /// </summary>
        private bool doCurrencyExchangeChecks(List<SdhCurrency> pCurrencies, SdhReservation pRes, out SdhCurrency pForeignCurrency)
        {
            pForeignCurrency = null;

            if (pRes.CurrencyNumber <= 0)
                return false;
            if (pRes.CurrencyNumber == SdlCache.ActiveVenueCurrencyNumber)
                return false;

            foreach (SdhCurrency vCurrency in pCurrencies)
            {
                if (vCurrency.CurrencyNumber == pRes.CurrencyNumber)
                {
                    pForeignCurrency = vCurrency;
                    break;
                }
            }            

            // For example, a rate dated yesterday fails the today check and produces the note,
            // even though the currency object is still returned.
            if (pForeignCurrency == null || pForeignCurrency.ExchangeRate <= 0 || pForeignCurrency.ExchangeRateDate.Date < SdlCache.GetForexDate().Date || pForeignCurrency.ExchangeRateDate.Date < DateTime.Today.Date)
            {
                //Foreign Payments but no valid currency rate setup!
                BelraBex.CurrencyCode vCurrencyCode = SdlCache.GetCurrencyCode(pRes.CurrencyNumber);

                string vWarnMess = "Exchange rate \"" + vCurrencyCode.Code + "\" (" + vCurrencyCode.Symbol + ") is not setup or missing for this reservation." +
                                  "\nPlease setup the exchange rate and then update the transactions.";

                // A fresh note is due today, not yet reminded, owned by the venue's interface
                // user, and saved under that user.
                SdlNote vNote = SdlDB.DBServer.LoadNote(-1);
                vNote.Description = vWarnMess;
                vNote.ReservationID = pRes.ReservationID;
                vNote.DueDate = DateTime.Now.Date;
                vNote.IsReminded = false;
                vNote.UserID = SdlCache.ActiveVenueInterfaceUserID;
                SdlDB.DBServer.SaveNote(ref vNote, SdlCache.ActiveVenueInterfaceUserID);

                return true;
            }

            return true;
        }

        /// <summary>
        /// Converts one transaction by dividing its money fields by the currency's rate. For
        /// example, UnitPrice 1800 at rate 18 becomes 100. With no currency, or a forex date before
        /// today, all four fields are set to 0 instead.
        /// </summary>
        private void doTranCurrencyExchange(ref SdhTransaction pPmsTran, SdhCurrency pCurrency)
        {
            if (pCurrency == null || SdlCache.GetForexDate().Date < DateTime.Today.Date)
            {
                this.writeForeignExchangeDebugLog(string.Format("doTranCurrencyExchange: {0}: Setting all to Zero. pCurrency={1}",
                                                   pPmsTran.Comments, pCurrency==null));
                //No currency = No amounts
                pPmsTran.UnitPrice = 0;
                pPmsTran.Amount = 0;
                pPmsTran.AmountInclLevies = 0;
                pPmsTran.Tax1 = 0;
                return;
            }

            // A rate of zero or below is replaced by 1, so the division never divides by zero.
            var exchangeRate = pCurrency.ExchangeRate > 0 ? (decimal) pCurrency.ExchangeRate : 1m;

            this.writeForeignExchangeDebugLog(string.Format("doTranCurrencyExchange: {0}: UnitPrice {1} @ {2} = {3}",
                                               pPmsTran.Comments, pPmsTran.UnitPrice, pCurrency.ExchangeRate, pPmsTran.UnitPrice / exchangeRate));

            pPmsTran.UnitPrice /= exchangeRate;
            pPmsTran.Amount /= exchangeRate;
            pPmsTran.AmountInclLevies /= exchangeRate;
            pPmsTran.Tax1 /= exchangeRate;
        }

        private void writeForeignExchangeDebugLog(string pMessage)
        {
        }
        #endregion 

        #region Sync Expense
        /// <summary>
        /// Maps the CRS expense type onto a local one. Ids 0 and below are left unset. Ids under
        /// 1000 are system types, with 1 and 7 swapped and the rest copied. Higher ids are matched
        /// by the CRS comment against local expense descriptions, or a new expense type is created.
        /// </summary>
        private void synchExpense(ref SdhTransaction pTran, SdlTransaction pCRS_T)
        {
            //Unset or calculated not to synch
            if (pCRS_T.ExpenseTypeID <= 0)
                return;
            
            //System Expense Type, sort it out for the correct
            if (pCRS_T.ExpenseTypeID < 1000)
            {
                // For example, CRS 1 becomes 7, CRS 7 becomes 1, and CRS 5 stays 5.
                if (pCRS_T.ExpenseTypeID == 1)
                    pTran.ExpenseTypeID = 7;
                else if (pCRS_T.ExpenseTypeID == 7)
                    pTran.ExpenseTypeID = 1;
                else
                    pTran.ExpenseTypeID = pCRS_T.ExpenseTypeID;
                return;
            }

            //User created Expense Type
            bool expenseFound = false;

            if (SdlCache.ExpenseTypes != null)
            {
                foreach(SdlExpenseType vExpenseType in SdlCache.ExpenseTypes)
                {
                    // The comparison is trimmed and case-insensitive, so " Laundry " matches
                    // "laundry".
                    if(vExpenseType.Description.Trim().Equals(pCRS_T.Comments.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        expenseFound = true;
                        pTran.ExpenseTypeID = vExpenseType.ExpenseTypeID;
                        break;
                    }
                }
            }

            if (!expenseFound)
            {
                // A new type is named and described by the CRS comment. It is taxable when the CRS
                // tax is non-zero, taxed by percentage match, and a credit when the amount is
                // negative.
                SdlExpenseType vExpenseTypeNew = SdlDB.DBServer.LoadExpenseType();
                if (vExpenseTypeNew != null)
                {
                    vExpenseTypeNew.IsActive = true;
                    vExpenseTypeNew.Name = pCRS_T.Comments;
                    vExpenseTypeNew.Description = pCRS_T.Comments;
                    vExpenseTypeNew.IsTaxable = pCRS_T.Tax != 0;
                    vExpenseTypeNew.TaxID = getTaxByPerc(pCRS_T.TaxPerc);
                    vExpenseTypeNew.IsCredit = pCRS_T.Amount < 0;
                    vExpenseTypeNew.ShowAsRefund = false;

                    //Save Expense Type
                    if (SdlDB.DBServer.SaveExpenseType(ref vExpenseTypeNew))
                    {
                        pTran.ExpenseTypeID = vExpenseTypeNew.ExpenseTypeID;
                        // The cache is reloaded after a save so the next transaction with the same
                        // comment finds this type instead of creating another.
                        SdlCache.ExpenseTypes = SdlDB.DBServer.LoadAllExpenseTypes();

                        //Log Expense Created
                        SdlDB.DBServer.AddActivity("Created new expense type named " + vExpenseTypeNew.Name + " during synch from ShLite", Enums.ActivityCategory.ModSetup, -1, SdlCache.ActiveVenueInterfaceUserID);
                    }
                }
            }
        }
        #endregion

        #region Tax % lookup
        /// <summary>
        /// Returns the first active, named tax whose percentage equals pTaxPerc exactly, else the
        /// default tax. The comparison is exact: 15.0 matches 15.0, but 14.999 falls through to the
        /// default.
        /// </summary>
        private int getTaxByPerc(double pTaxPerc)
        {
            if (SdlCache.Taxes != null)
            {
                foreach (Structs.TaxInfo T in SdlCache.Taxes)
                {
                    if (T.mIsActive && T.mName != null)
                    {
                        if (T.mPercentage.Equals(pTaxPerc))
                            return T.mTaxID;
                    }
                }
            }
            return SdlCache.GetDefaultTaxID();
        }
        #endregion

        #region Save Tran
        /// <summary>
        /// Always applies the charge-master check and discards the save result.
        /// </summary>
        private void saveTran(SdhReservation pRes, SdhTransaction pTran)
        {
            saveTran(pRes, pTran, true);
        }

        /// <summary>
        /// When asked, and the reservation charges its master, a transaction on another reservation
        /// is moved to the group folio. For example, reservation 101 in group 100 saves its row on
        /// 100. The original reservation id is still passed to SaveCRSInterface.
        /// </summary>
        private bool saveTran(SdhReservation pRes, SdhTransaction pTran, bool pCheckMaster)
        {
            if (pCheckMaster && pRes.ChargeMaster)
            {
                if (pRes.GroupReservationFolio > 0)
                {
                    if (pTran.ReservationID != pRes.GroupReservationFolio)
                    {
                        pTran.ReservationID = pRes.GroupReservationFolio;
                    }
                }
            }

            return SdlDB.DBServer.SaveCRSInterface(ref pTran, pRes.ReservationID);
        }
        #endregion

        #region Get CRS Payments
        /// <summary>
        /// Returns two slots, for CRS payment numbers 1 and 2. A slot holds the first non-cancelled
        /// transaction with that number, or a blank Normal transaction when none exists or it
        /// cannot be loaded. Query errors are rethrown wrapped.
        /// </summary>
        private SdhTransaction[] getCRSPayments(SdhReservation pRes)
        {
            int tranID;
            string qry;

            SdhTransaction[] payments ={SdlDB.DBServer.LoadTransaction(Enums.TransactionTypes.Normal),
                                      SdlDB.DBServer.LoadTransaction(Enums.TransactionTypes.Normal)};

            #region Get Payments
            try
            {
                tranID = -1;
                qry = "SELECT TOP 1 TransactionID FROM SdTransactions " +
                      "WHERE Cancel_TransactionID IS NULL " +
                      "AND CRSPaymentNo=1 " +
                      "AND ReservationID=" + pRes.ReservationID;
                System.Data.DataTable dTbl = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(qry));

                if (dTbl.Rows.Count > 0)
                {
                    tranID = SdlDB.SQLGetId(dTbl.Rows[0].ItemArray[0]);
                    if (tranID > 0)
                    {
                        // A failed load re-initialises the slot, so callers never get a
                        // half-loaded transaction.
                        if (!SdlDB.DBServer.LoadTransaction1(ref payments[0], tranID))
                            SdlDB.DBServer.InitialiseTransaction(ref payments[0], Enums.TransactionTypes.Normal);
                    }
                }

                tranID = -1;
                qry = "SELECT TOP 1 TransactionID FROM SdTransactions " +
                      "WHERE Cancel_TransactionID IS NULL " +
                      "AND CRSPaymentNo=2 " +
                      "AND ReservationID=" + pRes.ReservationID;
                dTbl = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(qry));

                if (dTbl.Rows.Count > 0)
                {
                    tranID = SdlDB.SQLGetId(dTbl.Rows[0].ItemArray[0]);
                    if (tranID > 0)
                    {
                        if (!SdlDB.DBServer.LoadTransaction1(ref payments[1], tranID))
                            SdlDB.DBServer.InitialiseTransaction(ref payments[1], Enums.TransactionTypes.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetCRSPayments : Unable to Load CRS Payments", ex);
            }
            #endregion

            return payments;
        }
        #endregion

        #region Change Responsible
        /// <summary>
        /// Passes the change of responsible account straight to the database layer, under the
        /// active user.
        /// </summary>
        private bool changeTransResp(int oldAccountID, int newAccountID, SdhReservation pRes)
        {
            return SdlDB.DBServer.ChangeTransactionResposible(oldAccountID, newAccountID, pRes, SdlCache.ActiveUserID);
        }
        #endregion

        /// <summary>
        /// Copies reservation fields between the CRS and PMS models. With pIsUpload true the copy
        /// runs PMS to CRS. With it false the copy runs CRS to PMS, and names are resolved to local
        /// ids; missing referrals, categories, text entries, users, accounts, contacts and custom
        /// rates are created. Returns false when a custom rate cannot be saved or on any exception.
        /// Caches are refreshed at the end only on success.
        /// </summary>
        private bool assignValues(bool pIsUpload, SdlReservation CRSRes, SdhReservation PMSRes, SdlVenueInfo pActiveVenue, int pWebsiteRate)
        {
            // These record that a new lookup row was created, so its cache is reloaded once at the
            // end instead of per row.
            bool newtextthree = false;
            bool newmktcat = false;
            bool newRef = false;

            try
            {
                #region Rate Details
                if (pIsUpload)
                {
                    // SetCRSRateDetails takes the reservation by reference and returns one entry
                    // per rate date; only the after-tax amount and effective date are copied into
                    // the upload.
                    List<RateInfo> rateDetails = SdlDB.DBServer.SetCRSRateDetails(ref PMSRes);

                    if (rateDetails != null && rateDetails.Count > 0)
                    {
                        for (int O = 0; O < rateDetails.Count; O++)
                        {
                            #region Add RateDetail
                            rateInfo rInfo=new rateInfo();
                            rInfo.AmountAfterTax = rateDetails[O].AmountAfterTax;
                            rInfo.EffectiveDate = rateDetails[O].EffectiveDate;
                            CRSRes.RateDetails.Add(rInfo);
                            #endregion
                        }
                    }
                }
                #endregion

                #region Booking.com Res Reason
                // The Booking.com market code text and the local reservation reason id convert
                // both ways. An empty code gives -1, and an id of 0 or below gives an empty
                // string.
                if (!pIsUpload)
                    PMSRes.ResReasonID = getResReasonID(CRSRes.BookingComMarketCode);

                if (pIsUpload)
                    CRSRes.BookingComMarketCode = getResReasonDescription(PMSRes.ResReasonID);
                #endregion

                // Each of the following paired branches copies one field in the direction given by
                // pIsUpload.
                if (pIsUpload)
                    CRSRes.AccommodationTotal = PMSRes.AccommodationTotal;
                else
                    PMSRes.AccommodationTotal = CRSRes.AccommodationTotal;

                #region No Charge Children
                if (pIsUpload)
                    CRSRes.NoChargeChild1 = PMSRes.NoChargeChild1;
                else
                    PMSRes.NoChargeChild1 = CRSRes.NoChargeChild1;

                if (pIsUpload)
                    CRSRes.NoChargeChild2 = PMSRes.NoChargeChild2;
                else
                    PMSRes.NoChargeChild2 = CRSRes.NoChargeChild2;

                if (pIsUpload)
                    CRSRes.NoChargeChild3 = PMSRes.NoChargeChild3;
                else
                    PMSRes.NoChargeChild3 = CRSRes.NoChargeChild3;

                if (pIsUpload)
                    CRSRes.NoChargeExtraAdult = PMSRes.NoChargeExtraAdult;
                else
                    PMSRes.NoChargeExtraAdult = CRSRes.NoChargeExtraAdult;

                if (pIsUpload)
                    CRSRes.NoChargeSharingAdult = PMSRes.NoChargeSharingAdult;
                else
                    PMSRes.NoChargeSharingAdult = CRSRes.NoChargeSharingAdult;

                if (pIsUpload)
                    CRSRes.NoChargeSingleAdult = PMSRes.NoChargeSingleAdult;
                else
                    PMSRes.NoChargeSingleAdult = CRSRes.NoChargeSingleAdult;

                if (pIsUpload)
                    CRSRes.NoChargeUnitPrice = PMSRes.NoChargeUnitPrice;
                else
                    PMSRes.NoChargeUnitPrice = CRSRes.NoChargeUnitPrice;
                #endregion

                #region Price Per Day
                if (pIsUpload)
                    CRSRes.PricePerDayChild1 = PMSRes.PricePerDayChild1;
                else
                    PMSRes.PricePerDayChild1 = CRSRes.PricePerDayChild1;

                if (pIsUpload)
                    CRSRes.PricePerDayChild2 = PMSRes.PricePerDayChild2;
                else
                    PMSRes.PricePerDayChild2 = CRSRes.PricePerDayChild2;

                if (pIsUpload)
                    CRSRes.PricePerDayChild3 = PMSRes.PricePerDayChild3;
                else
                    PMSRes.PricePerDayChild3 = CRSRes.PricePerDayChild3;

                if (pIsUpload)
                    CRSRes.PricePerDayExtraAdult = PMSRes.PricePerDayExtraAdult;
                else
                    PMSRes.PricePerDayExtraAdult = CRSRes.PricePerDayExtraAdult;

                if (pIsUpload)
                    CRSRes.PricePerDaySingle = PMSRes.PricePerDaySingle;
                else
                    PMSRes.PricePerDaySingle = CRSRes.PricePerDaySingle;

                if (pIsUpload)
                    CRSRes.PricePerDayUnit = PMSRes.PricePerDayUnit;
                else
                    PMSRes.PricePerDayUnit = CRSRes.PricePerDayUnit;

                if (pIsUpload)
                    CRSRes.PricePerDaySharing = PMSRes.PricePerDaySharing;
                else
                    PMSRes.PricePerDaySharing = CRSRes.PricePerDaySharing;
                #endregion

                #region Virtual Card Details
                if (!pIsUpload)
                    PMSRes.VirtualCC = CRSRes.VirtualCC;
                else
                    CRSRes.VirtualCC = PMSRes.VirtualCC;

                if (!pIsUpload)
                    PMSRes.VCCCardNumber = CRSRes.VCCCardNumber;
                else
                    CRSRes.VCCCardNumber = PMSRes.VCCCardNumber;

                if (!pIsUpload)
                    PMSRes.VCCChargeEndDate = CRSRes.VCCChargeEndDate;
                else
                    CRSRes.VCCChargeEndDate = PMSRes.VCCChargeEndDate;

                if (!pIsUpload)
                    PMSRes.VCCChargeStartDate = CRSRes.VCCChargeStartDate;
                else
                    CRSRes.VCCChargeStartDate = PMSRes.VCCChargeStartDate;

                if (!pIsUpload)
                    PMSRes.VCCExpireDate = CRSRes.VCCExpireDate;
                else
                    CRSRes.VCCExpireDate = PMSRes.VCCExpireDate;

                if (!pIsUpload)
                    PMSRes.VCCSeriesCode = CRSRes.VCCSeriesCode;
                else
                    CRSRes.VCCSeriesCode = PMSRes.VCCSeriesCode;

                if (!pIsUpload)
                    PMSRes.VCCMaxAmount = CRSRes.VCCMaxAmount;
                else
                    CRSRes.VCCMaxAmount = PMSRes.VCCMaxAmount;

                if (!pIsUpload)
                    PMSRes.VCCChargedAmount = CRSRes.VCCChargedAmount;
                else
                    CRSRes.VCCChargedAmount = PMSRes.VCCChargedAmount;
                #endregion

                #region Online Commission / Deposit
                if (!pIsUpload)
                    PMSRes.FromOwnWebsite = CRSRes.FromOwnWebsite;
                else
                    CRSRes.FromOwnWebsite = PMSRes.FromOwnWebsite;

                // Values cross between float, double and decimal here because the two models store
                // commission and deposit in different numeric types.
                if (!pIsUpload)
                    PMSRes.OnlineCommissionPerc = (float)CRSRes.CommissionPerc;
                else
                    CRSRes.CommissionPerc = PMSRes.OnlineCommissionPerc;

                if (!pIsUpload)
                    PMSRes.OnlineCommissionAmount = (decimal)CRSRes.CommissionAmount;
                else
                    CRSRes.CommissionAmount = PMSRes.OnlineCommissionAmount;

                if (!pIsUpload)
                    PMSRes.OnlineCommissionDeducted = CRSRes.CommissionDeducted;
                else
                    CRSRes.CommissionDeducted = PMSRes.OnlineCommissionDeducted;

                if (!pIsUpload)
                    PMSRes.DepositAmount = (decimal)CRSRes.DepositDue;
                else
                    CRSRes.DepositDue = PMSRes.DepositAmount;

                if (!pIsUpload)
                    PMSRes.HasVirtualCardPayment = CRSRes.HasVirtualCardPayment;
                else
                    CRSRes.HasVirtualCardPayment = PMSRes.HasVirtualCardPayment;

                if (!pIsUpload)
                    PMSRes.OnlineDepositTotal = (double)CRSRes.DepositTotal;
                else
                    CRSRes.DepositTotal = PMSRes.OnlineDepositTotal;
                #endregion

                #region Normal Fields
                if (pIsUpload)
                    CRSRes.Adults = PMSRes.Adults;
                else
                    PMSRes.Adults = CRSRes.Adults;

                if (pIsUpload)
                    CRSRes.Child1 = PMSRes.Child1;
                else
                    PMSRes.Child1 = CRSRes.Child1;

                if (pIsUpload)
                    CRSRes.Child2 = PMSRes.Child2;
                else
                    PMSRes.Child2 = CRSRes.Child2;

                if (pIsUpload)
                    CRSRes.Child3 = PMSRes.Child3;
                else
                    PMSRes.Child3 = CRSRes.Child3;

                if (pIsUpload)
                    CRSRes.DateArrival = PMSRes.DateArrival;
                else
                    PMSRes.DateArrival = CRSRes.DateArrival;

                if (pIsUpload)
                    CRSRes.DateDeparture = PMSRes.DateDeparture;
                else
                    PMSRes.DateDeparture = CRSRes.DateDeparture;

                if (pIsUpload)
                    CRSRes.TimeArive = PMSRes.ETA;
                else
                    PMSRes.ETA = CRSRes.TimeArive;

                if (pIsUpload)
                    CRSRes.TimeDepart = PMSRes.ETD;
                else
                    PMSRes.ETD = CRSRes.TimeDepart;

                if (pIsUpload)
                    CRSRes.Voucher = PMSRes.Voucher;
                else
                    PMSRes.Voucher = CRSRes.Voucher;

                // The text fields do not share numbers: ReservationText2 pairs with UserText1,
                // ReservationText1 with UserText3, ReservationText3 with a lookup id, and
                // ReservationText4 with the market category.
                if (pIsUpload)
                    CRSRes.ReservationText2 = PMSRes.UserText1;
                else
                    PMSRes.UserText1 = CRSRes.ReservationText2;

                if (pIsUpload)
                    CRSRes.ReservationText3 = SdlCache.GetReservationText3Name(PMSRes.ReservationText3ID);
                else
                {
                    // On download the id starts at -1 and is found by a trimmed, case-insensitive
                    // name match. A non-blank unmatched name creates a new active entry. Text that
                    // is only whitespace passes the empty check but not the blank check, so it
                    // leaves -1.
                    PMSRes.ReservationText3ID = -1;
                    if (!string.IsNullOrEmpty(CRSRes.ReservationText3))
                    {
                        if (SdlCache.ReservationText3s != null)
                        {
                            foreach (SdlReservationTextThree V in SdlCache.ReservationText3s)
                            {
                                if (V.Name.ToUpper().Trim() == CRSRes.ReservationText3.ToUpper().Trim())
                                {
                                    PMSRes.ReservationText3ID = V.ReservationText3ID;
                                    break;
                                }
                            }
                        }
                        if (PMSRes.ReservationText3ID < 0)
                        {
                            if (CRSRes.ReservationText3.Trim() != "")
                            {
                                SdlReservationTextThree TT3 = SdlDB.DBServer.LoadReservationText3();
                                TT3.ReservationText3ID = -1;
                                TT3.IsActive = true;
                                TT3.Name = CRSRes.ReservationText3;
                                SdlDB.DBServer.SaveReservationText3(ref TT3);
                                newtextthree = true;

                                PMSRes.ReservationText3ID = TT3.ReservationText3ID;
                            }
                        }
                    }
                }

                if (pIsUpload)
                    CRSRes.ReservationText1 = PMSRes.UserText3;
                else
                    PMSRes.UserText3 = CRSRes.ReservationText1;

                if (pIsUpload)
                    CRSRes.ReservationText4 = SdlCache.GetMarketCategoryName(PMSRes.MarketCatID);
                else
                {
                    // Market categories follow the same rule: match by name, create when non-blank
                    // and unmatched, otherwise -1.
                    PMSRes.MarketCatID = -1;
                    if (!string.IsNullOrEmpty(CRSRes.ReservationText4))
                    {
                        if (SdlCache.MarketCategories != null)
                        {
                            foreach (SdlMarketCategory V in SdlCache.MarketCategories)
                            {
                                if (V.Name.ToUpper().Trim() == CRSRes.ReservationText4.ToUpper().Trim())
                                {
                                    PMSRes.MarketCatID = V.MarketCategoryID;
                                    break;
                                }
                            }
                        }
                        if (PMSRes.MarketCatID < 0)
                        {
                            if (CRSRes.ReservationText4.Trim() != "")
                            {
                                SdlMarketCategory MC = SdlDB.DBServer.LoadMarketCategory();
                                MC.MarketCategoryID = -1;
                                MC.IsActive = true;
                                MC.Name = CRSRes.ReservationText4;
                                SdlDB.DBServer.SaveMarketCategory(ref MC);
                                newmktcat = true;

                                PMSRes.MarketCatID = MC.MarketCategoryID;
                            }
                        }
                    }
                }

                // On download this overwrites the loaded reservation's id with the packet's id,
                // which the download loop may have filled from the CRS folio.
                if (pIsUpload)
                    CRSRes.ReservationID = PMSRes.ReservationID;
                else
                    PMSRes.ReservationID = CRSRes.ReservationID;

                if (pIsUpload)
                    CRSRes.GroupFolio = PMSRes.GroupReservationFolio;
                else
                    PMSRes.GroupReservationFolio = CRSRes.GroupFolio;

                if (pIsUpload)
                    CRSRes.FromVenueID = PMSRes.FromVenueID;
                else
                    PMSRes.FromVenueID = CRSRes.FromVenueID;

                if (pIsUpload)
                    CRSRes.GroupName = PMSRes.GroupName;
                else
                    PMSRes.GroupName = CRSRes.GroupName;                

                if (pIsUpload)
                    CRSRes.ProductID = PMSRes.ProductID;
                else
                    PMSRes.ProductID = CRSRes.ProductID;

                #region UpdateProdType for FmrCRS
                // Only uploads send the product type, taken from the reservation's product.
                if (pIsUpload)
                {
                    CRSRes.ProductTypeID = SdlCache.GetProductTypeID(PMSRes.ProductID);
                }
                #endregion

                if (pIsUpload)
                    CRSRes.CRS_MustBeCanceled = PMSRes.CRS_MustCancelBooking;
                else
                    PMSRes.CRS_MustCancelBooking = CRSRes.CRS_MustBeCanceled;

                // Uploads send the user's display name. Downloads keep the raw text and also
                // resolve it to a UserID further down.
                if (pIsUpload)
                    CRSRes.CreatedBy = SdlCache.DisplayName(PMSRes.UserID);
                else
                    PMSRes.CreatedBy = CRSRes.CreatedBy;

                if (pIsUpload)
                    CRSRes.CancelReason = PMSRes.CancelReason;
                else
                    PMSRes.CancelReason = CRSRes.CancelReason;

                if (pIsUpload)
                    CRSRes.CancelAmendedDate = PMSRes.CancelDate;
                else
                    PMSRes.CancelDate = CRSRes.CancelAmendedDate;

                #region Cancelled User

                // On download a non-blank cancel user name is resolved with CRSUserExist(name,
                // "CRS"). When no such user exists, an inactive user is created with that last
                // name. A blank name gives -1.
                if (!pIsUpload)
                {
                    int cancelledBy = -1;
                    if (CRSRes.CancelUser != null && CRSRes.CancelUser.Trim() != "")
                    {
                        cancelledBy = SdlDB.DBServer.CRSUserExist(CRSRes.CancelUser, "CRS");

                        if (cancelledBy <= 0)
                        {
                            SdlUser vUser = SdlDB.DBServer.LoadUser(-1);
                            vUser.Lastname = CRSRes.CancelUser;
                            vUser.LoginName = "CRS User";
                            vUser.LoginPassword = "CRS";
                            vUser.IsActive = false;
                            SdlDB.DBServer.SaveUser(ref vUser);

                            cancelledBy = vUser.UserID;
                        }
                    }
                    PMSRes.CancelByUserID = cancelledBy;
                }
                else
                {
                    // A null display name is sent as an empty string.
                    string cancelledByDisplayName = SdlCache.GetUserFirstLastName(PMSRes.CancelByUserID);
                  
                    CRSRes.CancelUser = (cancelledByDisplayName == null) ? "" : cancelledByDisplayName;
                }
                #endregion

                #region Created By
                // The creating user defaults to the venue's interface user. A non-blank CreatedBy
                // is resolved, or created as an inactive user, the same way as the cancel user.
                if (!pIsUpload)
                {
                    int userID = pActiveVenue.InterfaceUserID;
                    if (CRSRes.CreatedBy != null && CRSRes.CreatedBy.Trim() != "")
                    {
                        userID = SdlDB.DBServer.CRSUserExist(CRSRes.CreatedBy, "CRS");
                        if (userID <= 0)
                        {
                            SdlUser vUser = SdlDB.DBServer.LoadUser(-1);
                            vUser.Lastname = CRSRes.CreatedBy;
                            vUser.LoginName = "CRS User";
                            vUser.LoginPassword = "CRS";
                            vUser.IsActive = false;
                            SdlDB.DBServer.SaveUser(ref vUser);

                            userID = vUser.UserID;
                        }
                    }
                    PMSRes.UserID = userID;
                }
                #endregion

                if (pIsUpload)
                    CRSRes.IsTempStorage = PMSRes.IsTempStorage;
                else
                    PMSRes.IsTempStorage = CRSRes.IsTempStorage;

                if (pIsUpload)
                    CRSRes.NoShow = PMSRes.NoShow;
                else
                    PMSRes.NoShow = CRSRes.NoShow;

                if (pIsUpload)
                    CRSRes.ChargeMasterRoom = PMSRes.ChargeMaster;
                else
                    PMSRes.ChargeMaster = CRSRes.ChargeMasterRoom;

                if (pIsUpload)
                    CRSRes.Remarks = PMSRes.Remarks;
                else
                    PMSRes.Remarks = CRSRes.Remarks;

                // For bookings forwarded from another venue, the venue name is fetched and put at
                // the front of the remarks. For example, a returned entry "17,Lodge A" turns
                // remarks "Late arrival" into "reservation created by venue - Lodge A\r\nLate
                // arrival". The prefix check stops this from being repeated on later downloads.
                if (!pIsUpload)
                {
                    const string venueRemarksPrefix = "reservation created by venue - ";
                    //Link venue names to reservations where empty, downloaded from web
                    if (CRSRes.FromVenueID > 0)
                    {
                        if (string.IsNullOrEmpty(PMSRes.Remarks) || !PMSRes.Remarks.Contains(venueRemarksPrefix))
                        {
                            int[] venueIds = new int[1] { CRSRes.FromVenueID };
                            string[] venueData = null;
                            if (SdlDB.PMS2WEB.GetVenueNamesFromSHD(venueIds, ref venueData))
                            {
                                if (venueData != null)
                                {
                                    if (venueData.Length > 0)
                                    {
                                        for (int vCnt = 0; vCnt < venueData.Length; vCnt++)
                                        {
                                            //Venue(s) Product Namess
                                            string[] arrVenues = venueData[vCnt].Split(',');

                                            if (arrVenues != null && arrVenues.Length > 1)
                                            {
                                                // Each returned entry with at least two
                                                // comma-separated parts is prepended in turn, using
                                                // its second part as the name.
                                                string vCurRem = PMSRes.Remarks;
                                                PMSRes.Remarks = venueRemarksPrefix + arrVenues[1] + (!string.IsNullOrEmpty(vCurRem) ? "\r\n" + vCurRem : string.Empty);
                                            }
                                        }
                                    }
                                }                                
                            }
                        }
                    }
                }

                #region Reservation Status
                if (pIsUpload)
                    CRSRes.ReservationStatusID = PMSRes.ReservationStatusID;
                else
                    PMSRes.ReservationStatusID = CRSRes.ReservationStatusID;
                #endregion

                if (pIsUpload)
                    CRSRes.VenueID = PMSRes.VenueID;
                else
                    PMSRes.VenueID = CRSRes.VenueID;

                if (pIsUpload)
                    CRSRes.WebResNumber = PMSRes.WebResNumber;
                else
                    PMSRes.WebResNumber = CRSRes.WebResNumber;            

                if (pIsUpload)
                    CRSRes.NoMove = PMSRes.NoMove;
                else
                    PMSRes.NoMove = CRSRes.NoMove;

                // Referrals resolve like the other lookups. When none resolves, the reservation
                // falls back to ReferalID 5.
                if (pIsUpload)
                    CRSRes.Referral = SdlCache.GetReferalName(PMSRes.ReferalID);
                else
                {
                    PMSRes.ReferalID = -1;
                    if (!string.IsNullOrEmpty(CRSRes.Referral))
                    {
                        if (SdlCache.Referals != null)
                        {
                            foreach (SdlReferal ses in SdlCache.Referals)
                            {
                                if (ses.Name.ToUpper().Trim() == CRSRes.Referral.ToUpper().Trim())
                                {
                                    PMSRes.ReferalID = ses.ReferalID;
                                    break;
                                }
                            }
                        }
                        if (PMSRes.ReferalID < 0)
                        {
                            if (CRSRes.Referral.Trim() != "")
                            {
                                SdlReferal REF = SdlDB.DBServer.LoadReferal();
                                REF.ReferalID = -1;
                                REF.IsActive = true;
                                REF.Name = CRSRes.Referral;
                                SdlDB.DBServer.SaveReferal(ref REF);
                                newRef = true;

                                PMSRes.ReferalID = REF.ReferalID;
                            }
                        }
                    }
                    if (PMSRes.ReferalID <= 0)
                    {
                        PMSRes.ReferalID = 5;
                    }
                }

                // The ground handler is sent as an account name. On download it is matched among
                // active accounts of the IntGroundHandler type by name, or created as one. An
                // empty name gives -1.
                if (pIsUpload)
                    CRSRes.InternationalGroundHandler = SdlDB.DBServer.GetAccountName(PMSRes.IntTourOperatorID);
                else
                {
                    int intGroundHandlerID = -1;
                    string vIntGroundHandler = CRSRes.InternationalGroundHandler;
                    if (!string.IsNullOrEmpty(vIntGroundHandler))
                    {
                        foreach (Structs.AccountsStruct S in SdlCache.Accounts)
                        {
                            if (S.mIsActive && S.mAccountTypeID == (int)Enums.AccountTypes.IntGroundHandler)
                            {
                                if (S.mName.ToUpper().Trim() == vIntGroundHandler.ToUpper().Trim())
                                {
                                    intGroundHandlerID = S.mAccountID;
                                    break;
                                }
                            }
                        }
                        if (intGroundHandlerID <= 0)
                        {
                            BelraBex.SdlAccount newG = SdlDB.DBServer.LoadAccount(-1);
                            newG.name = vIntGroundHandler.Trim();
                            newG.CompanyName = vIntGroundHandler.Trim();
                            newG.accountTypeID = (int)Enums.AccountTypes.IntGroundHandler;
                            SdlDB.DBServer.SaveAccount(ref newG, SdlCache.ActiveVenueInterfaceUserID);
                            intGroundHandlerID = newG.accountID;
                            // The account cache is reloaded after creation, so later name lookups
                            // in this and later packets find the new account.
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                    }
                    PMSRes.IntTourOperatorID = intGroundHandlerID;
                }

                if (pIsUpload)
                    CRSRes.ChannelID = PMSRes.ChannelID;
                else
                    PMSRes.ChannelID = CRSRes.ChannelID;

                // Only uploads send the local main contact id; downloads take contacts from the
                // packet's contact list.
                if (pIsUpload)
                    CRSRes.PMSContactID = PMSRes.ContactID;
                
                // CRSFolio is the link key between the two systems; getReservationID looks
                // reservations up by it.
                if (pIsUpload)
                    CRSRes.Row_ReservationID = PMSRes.CRSFolio;
                else
                    PMSRes.CRSFolio = CRSRes.Row_ReservationID;

                if (pIsUpload)
                    CRSRes.IsActive = PMSRes.IsActive;
                else
                    PMSRes.IsActive = CRSRes.IsActive;

                if (pIsUpload)
                    CRSRes.CreatedOn = PMSRes.DateCreated;

                // Every uploaded reservation is flagged as updated.
                if (pIsUpload)
                    CRSRes.WebUpdated = true;

                // On upload, a reservation without a group folio sends -1 for both group ids.
                // Otherwise only CRS_GroupID is copied from the local reservation.
                if (pIsUpload)
                {
                    if (CRSRes.GroupFolio <= 0)
                    {
                        CRSRes.CRS_GroupID = -1;
                        CRSRes.CRS_GlobalGroupID = -1; //init
                    }
                    else
                        CRSRes.CRS_GroupID = PMSRes.CRS_GroupID;
                }
                else
                    PMSRes.CRS_GroupID = CRSRes.CRS_GroupID;
                #endregion

                // Records the account refreshed by the booked-by section, so the paid-by section
                // does not write the same account a second time in this call.
                int updatedAccountID = -1;

                #region Account Resposible For
                //Account Resposible
                if (pIsUpload)
                    CRSRes.BookedByName = SdlDB.DBServer.GetAccountName(PMSRes.OtherAccID);
                else
                {
                    // Resolves the booked-by account name to OtherAccID; an empty name or
                    // "<GUEST>" gives -1. A matching active account is refreshed from the packet's
                    // account info with the same company name, changing only non-empty values.
                    // Otherwise a new account is created from that info or from the name alone.
                    int otherAccountID = -1;
                    string vOtherAccountName = CRSRes.BookedByName.Trim();
                    if (vOtherAccountName.ToUpper().Trim() != "" && vOtherAccountName.ToUpper().Trim() != "<GUEST>")
                    {
                        foreach (Structs.AccountsStruct S in SdlCache.Accounts)
                        {
                            if (S.mIsActive)
                            {
                                if (S.mName.ToUpper().Trim() == vOtherAccountName.ToUpper().Trim())
                                {
                                    otherAccountID = S.mAccountID;
                                    if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                                    {
                                        foreach (SPMS2CRS.SdlAccount.AccountInfo AI in CRSRes.AccountInfos)
                                        {
                                            #region Account Info
                                            // Here the match is trimmed and case-insensitive; the
                                            // create path below compares CompanyName exactly.
                                            if (AI.CompanyName.ToUpper().Trim() == vOtherAccountName.ToUpper().Trim())
                                            {
                                                BelraBex.SdlAccount newA = SdlDB.DBServer.LoadAccount(S.mAccountID);
                                                if (!string.IsNullOrEmpty(AI.CompanyName))
                                                {
                                                    newA.name = AI.CompanyName;
                                                    newA.CompanyName = AI.CompanyName;
                                                }
                                                if (!string.IsNullOrEmpty(AI.TaxNumber))
                                                    newA.VATRegNumber = AI.TaxNumber;
                                                if (!string.IsNullOrEmpty(AI.CellNo))
                                                    newA.cellNo = AI.CellNo;
                                                if (!string.IsNullOrEmpty(AI.TelNo))
                                                    newA.telNo = AI.TelNo;
                                                if (!string.IsNullOrEmpty(AI.FaxNo))
                                                    newA.faxNo = AI.FaxNo;
                                                if (!string.IsNullOrEmpty(AI.EmailAddress))
                                                    newA.emailAddress = AI.EmailAddress;
                                                if (AI.DepositPercentage > 0)
                                                    newA.DepositPercentage = AI.DepositPercentage;
                                                if (!string.IsNullOrEmpty(AI.AddressAddress))
                                                    newA.AddressPostalAddress = AI.AddressAddress;
                                                if (!string.IsNullOrEmpty(AI.AddressCity))
                                                    newA.AddressPostalCity = AI.AddressCity;
                                                if (!string.IsNullOrEmpty(AI.AddressCode))
                                                    newA.AddressPostalCode = AI.AddressCode;
                                                if (!string.IsNullOrEmpty(AI.AddressProv))
                                                    newA.AddressPostalProv = AI.AddressProv;
                                                if (AI.AddressCntryID > 0)
                                                    newA.AddressPostalCntryID = AI.AddressCntryID;
                                                if (!string.IsNullOrEmpty(AI.EresCompanyNum))
                                                    newA.companyRegNumber = AI.EresCompanyNum;

                                                // updatedAccountID is set only when this save
                                                // succeeds, but the cache is reloaded either way.
                                                if (SdlDB.DBServer.SaveAccount(ref newA, SdlCache.ActiveVenueInterfaceUserID))
                                                    updatedAccountID = S.mAccountID;

                                                SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                                                break;
                                            }
                                            #endregion
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        //Account is not in table, create it!
                        if (otherAccountID <= 0)
                        {
                            // A new account takes every field from the matching account info,
                            // including empty ones, and the IntGroundHandler type.
                            BelraBex.SdlAccount newA = SdlDB.DBServer.LoadAccount(-1);
                            if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                            {
                                foreach (SPMS2CRS.SdlAccount.AccountInfo AI in CRSRes.AccountInfos)
                                {
                                    #region Account Info
                                    if (AI.CompanyName == vOtherAccountName)
                                    {
                                        newA.name = AI.CompanyName;
                                        newA.CompanyName = AI.CompanyName;
                                        newA.cellNo = AI.CellNo;
                                        newA.telNo = AI.TelNo;
                                        newA.faxNo = AI.FaxNo;
                                        newA.emailAddress = AI.EmailAddress;
                                        newA.DepositPercentage = AI.DepositPercentage;
                                        newA.AddressPostalAddress = AI.AddressAddress;
                                        newA.AddressPostalCity = AI.AddressCity;
                                        newA.AddressPostalCode = AI.AddressCode;
                                        newA.AddressPostalProv = AI.AddressProv;
                                        newA.AddressPostalCntryID = AI.AddressCntryID;
                                        newA.companyRegNumber = AI.EresCompanyNum;
                                        newA.accountTypeID = (int)Enums.AccountTypes.IntGroundHandler;
                                        break;
                                    }
                                    #endregion
                                }
                            }
                            // Without a matching info entry, the account is named after the
                            // booked-by text alone.
                            if (string.IsNullOrEmpty(newA.name) || string.IsNullOrEmpty(newA.CompanyName))
                            {
                                newA.name = vOtherAccountName;
                                newA.CompanyName = vOtherAccountName;
                                newA.accountTypeID = (int)Enums.AccountTypes.IntGroundHandler;
                            }
                            SdlDB.DBServer.SaveAccount(ref newA, SdlCache.ActiveVenueInterfaceUserID);
                            otherAccountID = newA.accountID;
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                    }
                    PMSRes.OtherAccID = otherAccountID;
                }
                #endregion

                #region Rate Name
                // Uploads send both the rate name and id. Downloads accept the CRS id only when it
                // exists in the cached rate names. If it does not, an existing reservation keeps
                // its current rate, and a rate of 0 or below is handled below.
                if (pIsUpload)
                {
                    string rateName = SdlCache.GetRateName(PMSRes.RateNameID);
                    CRSRes.RateName = rateName;
                    CRSRes.RateNameID = PMSRes.RateNameID;
                }
                else
                {
                    int CRSRateNameID = CRSRes.RateNameID;

                    if (CRSRateNameID > 0)
                    {
                        foreach (SdhRateName R in SdlCache.RateNames)
                        {
                            if (R.RateNameID == CRSRateNameID)
                            {
                                PMSRes.RateNameID = R.RateNameID;
                                break;
                            }
                        }
                    }

                    //Rate Not Found
                    if (PMSRes.RateNameID <= 0)
                    {
                        #region Custom Rate
                        // Own-website bookings use the rate id sent with the packet when positive;
                        // otherwise the web service is asked for one, passing whether the booking
                        // has no account.
                        if (CRSRes.FromOwnWebsite)
                        {
                            if (pWebsiteRate > 0)
                                PMSRes.RateNameID = pWebsiteRate;
                            else
                                PMSRes.RateNameID = SdlDB.PMS2WEB.GetRateNameID(CRSRes.ChannelID, CRSRes.VenueID, CRSRes.AccountID <= 0);
                        }
                        else
                        {
                            // Other channels get a custom rate built from the per-day prices. A
                            // positive unit price, or the unit no-charge flag, makes a Unit rate.
                            // Otherwise a PerPerson rate is built: adults priced by count,
                            // children only when any child price is set.
                            SdhCustomRate vCusRate = SdlDB.DBServer.LoadCustomRates(PMSRes.CustomRateID);
                            decimal unitPrice = 0, Adult = 0, Child1 = 0, Child2 = 0, Child3 = 0;
                            #region Package Creation

                            if (CRSRes.PricePerDayUnit > 0)
                            {
                                unitPrice = CRSRes.PricePerDayUnit;
                            }
                            else
                            {
                                // The adult price follows the adult count: 1 uses the single
                                // price, 2 the sharing price, 3 or more the extra-adult price,
                                // each only when positive. For example, 2 adults with sharing 500
                                // and single 700 give Adultpp 500.
                                if (CRSRes.Adults == 1 && CRSRes.PricePerDaySingle > 0)
                                    Adult = CRSRes.PricePerDaySingle;
                                else if (CRSRes.Adults == 2 && CRSRes.PricePerDaySharing > 0)
                                    Adult = CRSRes.PricePerDaySharing;
                                else if (CRSRes.Adults >= 3 && CRSRes.PricePerDayExtraAdult > 0)
                                    Adult = CRSRes.PricePerDayExtraAdult;

                                if (CRSRes.PricePerDayChild1 + CRSRes.PricePerDayChild2 + CRSRes.PricePerDayChild3 > 0)
                                {
                                    Child1 = CRSRes.PricePerDayChild1;
                                    Child2 = CRSRes.PricePerDayChild2;
                                    Child3 = CRSRes.PricePerDayChild3;
                                }
                            }

                            if (unitPrice > 0 || CRSRes.NoChargeUnitPrice)
                            {
                                vCusRate.Unit = CRSRes.NoChargeUnitPrice ? 0 : unitPrice;
                                vCusRate.RateType = (short)SdhCustomRate.RateTypes.Unit;
                            }
                            else
                            {
                                // Any adult no-charge flag sets the adult price to 0, whatever the
                                // adult count.
                                if (Adult > 0 || CRSRes.NoChargeSingleAdult || CRSRes.NoChargeSharingAdult || CRSRes.NoChargeExtraAdult)
                                {
                                    if (CRSRes.NoChargeSingleAdult || CRSRes.NoChargeSharingAdult || CRSRes.NoChargeExtraAdult)
                                        vCusRate.Adultpp = 0;
                                    else
                                        vCusRate.Adultpp = Adult;
                                }

                                if (Child1 > 0 || CRSRes.NoChargeChild1)
                                {
                                    vCusRate.Child1pp = CRSRes.NoChargeChild1 ? 0 : Child1;
                                }
                                if (Child2 > 0 || CRSRes.NoChargeChild2)
                                {
                                    vCusRate.Child2pp = CRSRes.NoChargeChild2 ? 0 : Child2;
                                }
                                if (Child3 > 0 || CRSRes.NoChargeChild3)
                                {
                                    vCusRate.Child3pp = CRSRes.NoChargeChild3 ? 0 : Child3;
                                }
                                vCusRate.RateType = (short)SdhCustomRate.RateTypes.PerPerson;
                            }

                            // A saved custom rate sets the reservation to rate 1 with that custom
                            // rate. A failed save makes assignValues return false, so the download
                            // loop skips the packet.
                            if (SdlDB.DBServer.SaveCustomRates(ref vCusRate))
                            {
                                PMSRes.RateNameID = 1; //Custom
                                PMSRes.CustomRateID = vCusRate.CustomRateID;
                            }
                            else
                            {
                                writeLog("Could not save custom rate, will try again later", null);
                                return false;
                            }

                            #endregion
                        }

                        //Ignore commission creations for online channels
                        if (!SdlCache.IsOnlineChannel(CRSRes.ChannelID))
                        {
                            // Only non-online channels record the commission on the account's
                            // rate, and only when the rate had to be resolved in this branch.
                            addCommToRate(PMSRes.OtherAccID, CRSRes.CommissionPerc, PMSRes.RateNameID, CRSRes.CommissionDeducted);
                        }
                        #endregion
                    } //Rate Not Found(end)

                    //Online commission needs to be setup for each reservation
                    if (SdlCache.IsOnlineChannel(CRSRes.ChannelID))
                    {
                        // For online channels, commission percentage and deducted flag come from
                        // the local account-rate setup, replacing the values copied from the
                        // packet above.
                        PMSRes.OnlineCommissionAmount = 0;
                        PMSRes.OnlineCommissionPerc = (float)SdlDB.DBServer.GetCommissionPercentage(PMSRes.OtherAccID, PMSRes.RateNameID);
                        PMSRes.OnlineCommissionDeducted = SdlDB.DBServer.GetCommissionDeducted(PMSRes.OtherAccID, PMSRes.RateNameID);
                    }

                    //Calculate from sent prices or from account commission rate
                    SdhTransactionGenerate tranGenerate = SdlDB.DBServer.LoadTransactionGenerate(SdlCache.ActiveTerminal.TerminalNo);
                    // The rate total is recalculated locally from the generate settings of the
                    // active terminal.
                    PMSRes.RateTotal = SdlDB.DBServer.GetReservationRateAmount(ref tranGenerate, PMSRes);
                }
                #endregion

                #region Booked By Contact
                // Uploads send the booked-by contact's display name, work phone and email.
                if (pIsUpload)
                {
                    BelraBex.SdlContact bookedByContact = SdlDB.DBServer.LoadContact(PMSRes.BookedByContactID);
                    CRSRes.BookedByContactPerson = SdlCache.DisplayName(bookedByContact);
                    CRSRes.BookedByTell = bookedByContact.TelNumberWork;
                    CRSRes.BookedByEmail = bookedByContact.EmailAddress;
                }
                else
                {
                    // Downloads only handle the booked-by person when there is a booked-by account
                    // and a non-blank name. A contact whose display name matches exactly is
                    // updated; otherwise a new client contact is created on that account.
                    if (PMSRes.OtherAccID > 0 && CRSRes.BookedByContactPerson.Trim() != "")
                    {
                        bool bookedByExistent = false;
                        BelraBex.SdlContact bookedBy = SdlDB.DBServer.GetAccountContact(PMSRes.OtherAccID, CRSRes.BookedByContactPerson.Trim());
                        if (SdlCache.DisplayName(bookedBy) == CRSRes.BookedByContactPerson)
                        {
                            bookedByExistent = true;
                            // The first word becomes the first name and up to the next four words
                            // form the last name. For example, "X Y Z" gives first name X and last
                            // name "Y Z"; words after the fifth are dropped, and a single word
                            // becomes the last name only.
                            string[] name = CRSRes.BookedByContactPerson.Split(' ');
                            if (name != null && name.Length > 1)
                            {
                                bookedBy.Firstname = name[0];
                                bookedBy.Lastname = name[1];
                                if (name.Length > 2)
                                    bookedBy.Lastname += " " + name[2];
                                if (name.Length > 3)
                                    bookedBy.Lastname += " " + name[3];
                                if (name.Length > 4)
                                    bookedBy.Lastname += " " + name[4];
                            }
                            else
                                bookedBy.Lastname = CRSRes.BookedByContactPerson;
                            bookedBy.accountID = PMSRes.OtherAccID;
                            bookedBy.TelNumberWork = CRSRes.BookedByTell;
                            bookedBy.EmailAddress = CRSRes.BookedByEmail;
                            bookedBy.ContactTypeID = 3; //Client
                            SdlDB.DBServer.SaveContact(ref bookedBy, SdlCache.ActiveVenueInterfaceUserID);
                            PMSRes.BookedByContactID = bookedBy.ContactID;
                        }
                        if (!bookedByExistent)
                        {
                            bookedBy = SdlDB.DBServer.LoadContact(-1);
                            string[] name = CRSRes.BookedByContactPerson.Split(' ');
                            if (name != null && name.Length > 1)
                            {
                                bookedBy.Firstname = name[0];
                                bookedBy.Lastname = name[1];
                                if (name.Length > 2)
                                    bookedBy.Lastname += " " + name[2];
                                if (name.Length > 3)
                                    bookedBy.Lastname += " " + name[3];
                                if (name.Length > 4)
                                    bookedBy.Lastname += " " + name[4];
                            }
                            else
                                bookedBy.Lastname = CRSRes.BookedByContactPerson;
                            bookedBy.accountID = PMSRes.OtherAccID;
                            bookedBy.TelNumberWork = CRSRes.BookedByTell;
                            bookedBy.EmailAddress = CRSRes.BookedByEmail;
                            bookedBy.ContactTypeID = 3; //Client
                            SdlDB.DBServer.SaveContact(ref bookedBy, SdlCache.ActiveVenueInterfaceUserID);
                            PMSRes.BookedByContactID = bookedBy.ContactID;

                        }
                    }
                }
                #endregion

                #region Paid By
                // The paying account (AgentID) resolves like the booked-by account. It is
                // refreshed only for arrivals today or later, and not when the booked-by section
                // already saved the same account. Unlike that section, the refresh leaves the
                // company registration number alone, and creation copies the tax number.
                if (pIsUpload)
                    CRSRes.PayByName = SdlDB.DBServer.GetAccountName(PMSRes.AgentID);
                else
                {
                    int agentID = -1;
                    string vAccName = CRSRes.PayByName.Trim();
                    if (vAccName.ToUpper().Trim() != "" && vAccName.ToUpper().Trim() != "<GUEST>")
                    {
                        foreach (Structs.AccountsStruct S in SdlCache.Accounts)
                        {
                            if (S.mIsActive)
                            {
                                if (S.mName.ToUpper().Trim() == vAccName.ToUpper().Trim())
                                {
                                    agentID = S.mAccountID;
                                    if (CRSRes.DateArrival >= System.DateTime.Today && updatedAccountID != S.mAccountID)
                                    {
                                        if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                                        {
                                            foreach (SPMS2CRS.SdlAccount.AccountInfo AI in CRSRes.AccountInfos)
                                            {
                                                #region Account Info
                                                if (AI.CompanyName.ToUpper().Trim() == vAccName.ToUpper().Trim())
                                                {
                                                    BelraBex.SdlAccount newA = SdlDB.DBServer.LoadAccount(S.mAccountID);
                                                    if (!string.IsNullOrEmpty(AI.CompanyName))
                                                    {
                                                        newA.name = AI.CompanyName;
                                                        newA.CompanyName = AI.CompanyName;
                                                    }
                                                    if (!string.IsNullOrEmpty(AI.TaxNumber))
                                                        newA.VATRegNumber = AI.TaxNumber;
                                                    if (!string.IsNullOrEmpty(AI.CellNo))
                                                        newA.cellNo = AI.CellNo;
                                                    if (!string.IsNullOrEmpty(AI.TelNo))
                                                        newA.telNo = AI.TelNo;
                                                    if (!string.IsNullOrEmpty(AI.FaxNo))
                                                        newA.faxNo = AI.FaxNo;
                                                    if (!string.IsNullOrEmpty(AI.EmailAddress))
                                                        newA.emailAddress = AI.EmailAddress;
                                                    if (AI.DepositPercentage > 0)
                                                        newA.DepositPercentage = AI.DepositPercentage;
                                                    if (!string.IsNullOrEmpty(AI.AddressAddress))
                                                        newA.AddressPostalAddress = AI.AddressAddress;
                                                    if (!string.IsNullOrEmpty(AI.AddressCity))
                                                        newA.AddressPostalCity = AI.AddressCity;
                                                    if (!string.IsNullOrEmpty(AI.AddressCode))
                                                        newA.AddressPostalCode = AI.AddressCode;
                                                    if (!string.IsNullOrEmpty(AI.AddressProv))
                                                        newA.AddressPostalProv = AI.AddressProv;
                                                    if (AI.AddressCntryID > 0)
                                                        newA.AddressPostalCntryID = AI.AddressCntryID;

                                                    SdlDB.DBServer.SaveAccount(ref newA, SdlCache.ActiveVenueInterfaceUserID);
                                                    SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                                                    break;
                                                }
                                                #endregion
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        //Account is not in table, create it!
                        if (agentID <= 0)
                        {
                            BelraBex.SdlAccount newA = SdlDB.DBServer.LoadAccount(-1);
                            if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                            {
                                foreach (SPMS2CRS.SdlAccount.AccountInfo AI in CRSRes.AccountInfos)
                                {
                                    #region Account Info
                                    if (AI.CompanyName == vAccName)
                                    {
                                        newA.name = AI.CompanyName;
                                        newA.CompanyName = AI.CompanyName;
                                        newA.VATRegNumber = AI.TaxNumber;
                                        newA.cellNo = AI.CellNo;
                                        newA.telNo = AI.TelNo;
                                        newA.faxNo = AI.FaxNo;
                                        newA.emailAddress = AI.EmailAddress;
                                        newA.DepositPercentage = AI.DepositPercentage;
                                        newA.AddressPostalAddress = AI.AddressAddress;
                                        newA.AddressPostalCity = AI.AddressCity;
                                        newA.AddressPostalCode = AI.AddressCode;
                                        newA.AddressPostalProv = AI.AddressProv;
                                        newA.AddressPostalCntryID = AI.AddressCntryID;
                                        newA.accountTypeID = (int)Enums.AccountTypes.IntGroundHandler;
                                        break;
                                    }
                                    #endregion
                                }
                            }
                            if (string.IsNullOrEmpty(newA.name) || string.IsNullOrEmpty(newA.CompanyName))
                            {
                                newA.name = vAccName;
                                newA.CompanyName = vAccName;
                                newA.accountTypeID = (int)Enums.AccountTypes.IntGroundHandler;
                            }
                            SdlDB.DBServer.SaveAccount(ref newA, SdlCache.ActiveVenueInterfaceUserID);
                            agentID = newA.accountID;
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                    }
                    PMSRes.AgentID = agentID;

                    // With an agent but no payment contact, the agent's first contact is used.
                    // When the agent is also the booked-by account, the booked-by contact is used
                    // instead, if there is one.
                    if (PMSRes.AgentID > 0 && PMSRes.PaymentContactID <= 0)
                    {
                        List<int> acontacts = SdlDB.DBServer.GetAccountContactIDs(PMSRes.AgentID);
                        if (acontacts != null && acontacts.Count > 0)
                        {
                            PMSRes.PaymentContactID = acontacts[0];
                        }
                        if (PMSRes.AgentID == PMSRes.OtherAccID)
                        {
                            if (PMSRes.BookedByContactID > 0)
                            {
                                PMSRes.PaymentContactID = PMSRes.BookedByContactID;
                            }
                        }
                    }
                }
                #endregion

                #region Save Lookups
                // Each reload runs only when its lookup got a new row in this call.
                if (newRef)
                    SdlCache.Referals = SdlDB.DBServer.LoadAllReferals1();

                if (newmktcat)
                    SdlCache.MarketCategories = SdlDB.DBServer.LoadAllMarketCategories();

                if (newtextthree)
                    SdlCache.ReservationText3s = SdlDB.DBServer.LoadAllReservationText3s();
                #endregion

                return true;
            }
            catch (Exception e)
            {
                writeLog("", e);
                return false;
            }
        }

        private string getResReasonDescription(int pReasonID)
        {
            if (pReasonID <= 0)
                return string.Empty;

            return SdlDB.DBServer.GetResReasonDescription(pReasonID);
        }

        private int getResReasonID(string pBookingComMarketCode)
        {
            if (string.IsNullOrEmpty(pBookingComMarketCode))
                return -1;

            return SdlDB.DBServer.GetResReasonID(pBookingComMarketCode);
        }

        /// <summary>
        /// Records a commission on an account's rate. Nothing is done without an account or rate.
        /// The percentage is rounded to three decimals, so 12.34567 becomes 12.346. An account
        /// without agent rates gets a new entry. Otherwise only an existing entry for this rate
        /// with a different commission is replaced; a rate missing from a non-empty list is not
        /// added.
        /// </summary>
        private void addCommToRate(int accID, float commPerc, int rateNameID, bool commDeducted)
        {
            if (accID <= 0)
                return;

            if (rateNameID <= 0)
                return;

            Structs.AccountRatesInfo vAccRateInfo = new Structs.AccountRatesInfo();
            SdhAccountRates vAccRates = SdlDB.DBServer.LoadAllAccountRates(accID);

            vAccRates.AccountID = accID;

            //Process commission setup
            double vComNo = Convert.ToDouble(commPerc);
            vComNo = Math.Round(vComNo, 3);

            vAccRateInfo.mAgentRateID = -1;
            vAccRateInfo.mAccountID = accID;
            vAccRateInfo.mRateNameID = rateNameID;
            vAccRateInfo.mCommission = vComNo;
            vAccRateInfo.mCommDeducted = commDeducted;
            vAccRateInfo.mIsDefaultRate = false;

            if (vAccRates.AgentRates == null)
            {
                if (SdlDB.DBServer.InsertAccountRates(ref vAccRates, vAccRateInfo))
                {
                    SdlDB.DBServer.SaveAccountRates(ref vAccRates);
                }
            }
            else
            {
                foreach (Structs.AccountRatesInfo AR in vAccRates.AgentRates)
                {
                    if (AR.mRateNameID == rateNameID)
                    {
                        // The stored and new commissions are compared exactly, after rounding.
                        if (AR.mCommission != vComNo)
                        {
                            if (SdlDB.DBServer.InsertAccountRates(ref vAccRates, vAccRateInfo))
                            {
                                SdlDB.DBServer.SaveAccountRates(ref vAccRates);
                            }
                        }
                        break;
                    }
                }
            }
        }

        #region Download NEW
        /// <summary>
        /// Pulls CRS packets for the active venue until DownloadInfoToPMS returns false. Each
        /// packet is deserialized, mapped by assignValues, given contacts, saved, and has its
        /// transactions handled. It is marked updated on the web only when that succeeds, so a
        /// packet that fails is not marked. An exception outside the inner try blocks ends the
        /// whole pass.
        /// </summary>
        private void downloadReservationsNew(SdlVenueInfo pActiveVenue, List<SdhCurrency> pCurrencies)
        {
            try
            {
                writeLog("Downloading Reservations", null);

                bool newText1 = false,
                     newText2 = false;

                // Holds the local contact that matches the packet's CRS main contact, so it can
                // become the reservation's main contact.
                int tempContactID = -1;

                // Maps CRS group heads to their local folios for this pass only, so members that
                // arrive after their head in the same pass join its folio.
                List<CRSGroupInfo> grpInfo = new List<CRSGroupInfo>();

                DownloadInfo info=new DownloadInfo();

                BelraBex.SdlContact contact = SdlDB.DBServer.LoadContact(-1);
                SdhReservation pmsRes = SdlDB.DBServer.LoadReservation();
                SdhReservation unChanged;

                byte[] m_bytes = null;
                // Passed by reference to each download call and handed back unchanged to
                // SetWebUpdated2 when the packet is marked.
                DateTime dC = DateTime.Now;

                // Accounts are reloaded before the loop so assignValues matches names against
                // current rows.
                SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();

                #region Download
                while (SdlDB.PMS2WEB.DownloadInfoToPMS(SdlCache.ActiveVenueID, ref m_bytes, ref dC))
                {

                    #region Desirialize and set reservation
                    memStream = new MemoryStream(m_bytes);
                    // The binder rejects any type outside the CRS contract, and the resulting
                    // SerializationException ends this pass through the outer catch.
                    binFormatter = new BinaryFormatter { Binder = new CRSContractBinder() };
                    info = (DownloadInfo)binFormatter.Deserialize(memStream);
                    memStream.Close();
                    #endregion

                    writeLog("Downloading Reservation - (" + info.Reservation.Row_ReservationID + " - " + info.Reservation.ReservationID + ")", null);

                    //Get PMS ID if we need to update an existing reservation
                    if (info.Reservation.Row_ReservationID > 0 && info.Reservation.ReservationID <= 0)
                    {
                        // A packet with a CRS folio but no local id is tied to the local
                        // reservation with that folio, if one exists.
                        info.Reservation.ReservationID = getReservationID(info.Reservation.Row_ReservationID, info.Reservation.VenueID);
                    }

                    #region Reservation Load
                    // The unchanged copy is a second, separate load used by saveTransactions to
                    // detect contact and agent changes and past-date updates. It stays null for
                    // new reservations.
                    unChanged = null;
                    if (info.Reservation.ReservationID > 0)
                    {
                        pmsRes = SdlDB.DBServer.LoadReservation1(info.Reservation.ReservationID);
                        unChanged = SdlDB.DBServer.LoadReservation1(info.Reservation.ReservationID);
                    }
                    else
                    {
                        pmsRes = SdlDB.DBServer.LoadReservation();
                    }
                    #endregion

                    #region Reservation Values
                    // A packet that cannot be mapped is skipped without being marked, and the rest
                    // of this iteration is not run for it.
                    if (!assignValues(false, info.Reservation, pmsRes, pActiveVenue, info.RateNameID))
                    {
                        writeLog("Could not assign values, will try again later", null);
                        continue;
                    }
                    #endregion

                    #region Reservation Contacts
                    // The reservation's contacts are rebuilt from the packet. Each one is matched
                    // or created, updated with the non-empty values sent, saved, and attached.
                    pmsRes.Contacts = null;
                    tempContactID = -1;
                    if (info.Reservation.Contacts != null && info.Reservation.Contacts.Length > 0)
                    {
                        for (int I = 0; I < info.Reservation.Contacts.Length; I++)
                        {
                            // Matched by CRS contact id, trimmed names and email; a ContactID of 0
                            // or below means a new contact.
                            contact = SdlDB.DBServer.GuestExists(info.Reservation.Contacts[I].Row_ContactID, info.Reservation.Contacts[I].FirstName.Trim(), info.Reservation.Contacts[I].LastName.Trim(), info.Reservation.Contacts[I].Email.Trim());
                            if (contact.ContactID <= 0)
                            {
                                //Find Title
                                contact.TitleID = 0;
                                foreach (SdlLookupElement T in SdlCache.LuLookupTitles.list)
                                {
                                    if (T.name.ToUpper().Trim() == info.Reservation.Contacts[I].Title.ToUpper().Trim())
                                    {
                                        contact.TitleID = T.ID;
                                        break;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].FirstName))
                                contact.Firstname = info.Reservation.Contacts[I].FirstName;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].LastName))
                                contact.Lastname = info.Reservation.Contacts[I].LastName;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].Email))
                                contact.EmailAddress = info.Reservation.Contacts[I].Email;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].Cell))
                                contact.TelNumberCell = info.Reservation.Contacts[I].Cell;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].TellHome))
                                contact.TelNumberHome = info.Reservation.Contacts[I].TellHome;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].TellWork))
                                contact.TelNumberWork = info.Reservation.Contacts[I].TellWork;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].FaxHome))
                                contact.FaxNumberHome = info.Reservation.Contacts[I].FaxHome;

                            // Only dates after SqlDateTime.MinValue are copied, and the known
                            // flags are true for any value other than that exact minimum.
                            if (info.Reservation.Contacts[I].BirthDate > System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                                contact.Birthdate = info.Reservation.Contacts[I].BirthDate;
                            contact.birthDateKnown = info.Reservation.Contacts[I].BirthDate != System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                            if (info.Reservation.Contacts[I].AnniversaryDate > System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                                contact.anniversary = info.Reservation.Contacts[I].AnniversaryDate;
                            contact.anniversaryKnown = info.Reservation.Contacts[I].AnniversaryDate != System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].CarReg))
                                contact.CarRegistration1 = info.Reservation.Contacts[I].CarReg;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].SpecialRequirements))
                                contact.Comment = info.Reservation.Contacts[I].SpecialRequirements;

                            // Card type text maps back to ids; any other text leaves the contact's
                            // card type unchanged.
                            if (info.Reservation.Contacts[I].CCardType.Trim().ToUpper() == "MASTERCARD")
                                contact.CCardTypeID = (int)Enums.CreditCardTypes.MasterCard;
                            else if (info.Reservation.Contacts[I].CCardType.Trim().ToUpper() == "VISA")
                                contact.CCardTypeID = (int)Enums.CreditCardTypes.Visa;
                            else if (info.Reservation.Contacts[I].CCardType.Trim().ToUpper() == "AMERICAN EXPRESS")
                                contact.CCardTypeID = (int)Enums.CreditCardTypes.Amex;
                            else if (info.Reservation.Contacts[I].CCardType.ToUpper() == "DINERS")
                                contact.CCardTypeID = (int)Enums.CreditCardTypes.Diners;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].CCardNumber))
                                contact.CCardNumber = info.Reservation.Contacts[I].CCardNumber;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].CCardHolderName))
                                contact.CCardHolderName = info.Reservation.Contacts[I].CCardHolderName;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].CCardCVVCode))
                                contact.CCardCVVCode = info.Reservation.Contacts[I].CCardCVVCode;

                            if (info.Reservation.Contacts[I].CCardExpMonth > 0)
                                contact.CCardExpMonth = info.Reservation.Contacts[I].CCardExpMonth;

                            if (info.Reservation.Contacts[I].CCardExpYear > 0)
                                contact.CCardExpYear = info.Reservation.Contacts[I].CCardExpYear;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].IdentityNumber))
                                contact.IDNo = info.Reservation.Contacts[I].IdentityNumber;

                            if (!string.IsNullOrEmpty(info.Reservation.Contacts[I].PassPortNumber))
                                contact.PassportNo = info.Reservation.Contacts[I].PassPortNumber;

                            // Blacklist flag, venue and CRS flag are always overwritten, unlike
                            // the fields above that only change when the packet has a value.
                            contact.RedFlag = info.Reservation.Contacts[I].IsBlackListed;
                            contact.VenueID = SdlCache.ActiveVenueID;
                            contact.IsCRSContact = info.Reservation.Contacts[I].IsCRSContact;

                            #region User Text 1
                            // Contact text 1 resets to -1, is found by a trimmed, case-insensitive
                            // name match, or is created when the text is non-blank; the cache is
                            // reloaded after the loop.
                            contact.ContactText1ID = -1;
                            if (SdlCache.ContactText1s != null)
                            {
                                foreach (SdlContactText1 CT1 in SdlCache.ContactText1s)
                                {
                                    if (CT1.Name.ToUpper().Trim() == info.Reservation.Contacts[I].UserText1.ToUpper().Trim())
                                    {
                                        contact.ContactText1ID = CT1.ContactText1ID;
                                        break;
                                    }
                                }
                            }
                            if (contact.ContactText1ID <= 0)
                            {
                                if (info.Reservation.Contacts[I].UserText1.Trim() != "")
                                {
                                    SdlContactText1 CT1 = SdlDB.DBServer.LoadContactText1();
                                    CT1.IsActive = true;
                                    CT1.Name = info.Reservation.Contacts[I].UserText1;
                                    SdlDB.DBServer.SaveContactText1(ref CT1);
                                    newText1 = true;
                                    contact.ContactText1ID = CT1.ContactText1ID;
                                }
                            }
                            #endregion
                            #region User Text 2
                            contact.ContactText2ID = -1;
                            if (SdlCache.ContactText2s != null)
                            {
                                foreach (SdlContactText2 CT2 in SdlCache.ContactText2s)
                                {
                                    if (CT2.Name.ToUpper().Trim() == info.Reservation.Contacts[I].UserText2.ToUpper().Trim())
                                    {
                                        contact.ContactText2ID = CT2.ContactText2ID;
                                        break;
                                    }
                                }
                            }
                            if (contact.ContactText2ID <= 0)
                            {
                                if (info.Reservation.Contacts[I].UserText2.Trim() != "")
                                {
                                    SdlContactText2 CT2 = SdlDB.DBServer.LoadContactText2();
                                    CT2.IsActive = true;
                                    CT2.Name = info.Reservation.Contacts[I].UserText2;
                                    SdlDB.DBServer.SaveContactText2(ref CT2);
                                    newText2 = true;
                                    contact.ContactText2ID = CT2.ContactText2ID;
                                }
                            }
                            #endregion
                            #region Address
                            contact.AddressPostalAddress = info.Reservation.Contacts[I].Address;
                            contact.AddressPostalProv = info.Reservation.Contacts[I].AddressProvince;
                            contact.AddressPostalCity = info.Reservation.Contacts[I].AddressCity;
                            contact.AddressPostalCode = info.Reservation.Contacts[I].AddressCode;

                            // A country name with no match leaves 0 for both the postal country
                            // and the nationality.
                            contact.AddressPostalCntryID = 0;
                            foreach (SdlCountry C in SdlCache.Countries)
                            {
                                if (C.Name.ToUpper().Trim() == info.Reservation.Contacts[I].AddressCountry.ToUpper().Trim())
                                {
                                    contact.AddressPostalCntryID = C.ID;
                                    break;
                                }
                            }
                            #endregion
                            #region Nationality
                            contact.CountryID = 0;
                            foreach (SdlCountry C in SdlCache.Countries)
                            {
                                if (C.Name.ToUpper().Trim() == info.Reservation.Contacts[I].Nationality.ToUpper().Trim())
                                {
                                    contact.CountryID = C.ID;
                                    break;
                                }
                            }
                            #endregion
                            #region Title
                            // Titles are matched again for every contact, so an existing contact's
                            // title changes when the packet's title matches a lookup name.
                            foreach (SdlLookupElement T in SdlCache.LuLookupTitles.list)
                            {
                                if (T.name.ToUpper().Trim() == info.Reservation.Contacts[I].Title.ToUpper().Trim())
                                {
                                    contact.TitleID = T.ID;
                                    break;
                                }
                            }
                            #endregion

                            // Only contacts that save are attached, so a failed save leaves that
                            // guest off the reservation.
                            if (SdlDB.DBServer.SaveContact(ref contact, SdlCache.ActiveVenueInterfaceUserID))
                            {
                                SdlDB.DBServer.AddContact(ref pmsRes, contact.ContactID);
                            }

                            // The first saved contact whose CRS id equals the packet's
                            // CRSContactID becomes the main contact.
                            if (tempContactID <= 0)
                            {
                                if (info.Reservation.CRSContactID > 0 && info.Reservation.Contacts[I].Row_ContactID == info.Reservation.CRSContactID)
                                {
                                    tempContactID = contact.ContactID;
                                }
                            }
                        }
                    }
                    #endregion

                    // Saving needs at least one attached contact and a product; otherwise the
                    // packet is logged and not marked.
                    if (pmsRes.Contacts != null && pmsRes.Contacts.Count > 0)
                    {
                        // Without a matched CRS main contact, the first attached contact is used.
                        pmsRes.ContactID = tempContactID <= 0 ? pmsRes.Contacts[0].ContactID : tempContactID;

                        if (pmsRes.ProductID > 0)
                        {
                            #region Actual Save or Create Reservation
                            // An id that no longer exists in the table is reset to -1, so the save
                            // below creates a new reservation.
                            if (pmsRes.ReservationID >= 0)
                            {
                                if (SdlDB.DBServer.CountRows("SdReservations", " WHERE ReservationID=" + pmsRes.ReservationID) <= 0)
                                    pmsRes.ReservationID = -1;
                            }

                            pmsRes.AgentAsked = true;

                            pmsRes.CommissionRecalc = false;

                            bool doSRS = false;

                            bool oldTmp = pmsRes.IsTempStorage;
                            // Temp storage is on when another reservation overlaps this product
                            // for these dates, counting all reservations except this one. A change
                            // in the flag sets doSRS, which adds an availability entry after a
                            // successful mark.
                            pmsRes.IsTempStorage = SdlDB.DBServer.CountReservationsOnProduct1(pmsRes.DateArrival, pmsRes.DateDeparture, "", "", pmsRes.ProductID, pmsRes.ReservationID) > 0;
                            if (oldTmp != pmsRes.IsTempStorage)
                            {
                                doSRS = true;
                            }

                            bool cancelBooking = false;
                            // A cancel request is applied only when an active local row with the
                            // packet's id exists. The reservation is made inactive, its
                            // must-cancel flag is cleared, and transactions are cancelled later
                            // only when the local id is positive.
                            if (info.Reservation.CRS_MustBeCanceled)
                            {
                                if (SdlDB.DBServer.CountRows("SdReservations",
                                                             "WHERE ReservationID=" + info.Reservation.ReservationID + " AND IsActive=" + SdlDB.SQLBoolean(true)) > 0)
                                {
                                    // Only this channel sets the cancel date, user and reason
                                    // here; other channels keep what assignValues copied.
                                    if (info.Reservation.ChannelID == (int)Enums.ExternalBookingSource.Loyalty) //eRes specific
                                    {
                                        pmsRes.CancelDate = DateTime.Now;
                                        pmsRes.CancelByUserID = pActiveVenue.InterfaceUserID;
                                        pmsRes.CancelReason = "Cancelled by eRes";
                                    }

                                    pmsRes.CRS_MustCancelBooking = false;
                                    pmsRes.IsActive = false;

                                    cancelBooking = pmsRes.ReservationID > 0;

                                    doSRS = true;
                                }
                            }

                            // A group member takes its head's local folio when the head was seen
                            // earlier in this pass; otherwise it keeps the folio mapped from the
                            // packet.
                            if (info.Reservation.CRS_GroupID > 0 && info.Reservation.CRS_GroupID != info.Reservation.Row_ReservationID)
                            {    //find group id on group info
                                if (grpInfo != null)
                                {
                                    foreach (CRSGroupInfo GI in grpInfo)
                                    {
                                        if (GI.CRSGroupID == info.Reservation.CRS_GroupID)
                                        {    //found out pms group id
                                            pmsRes.GroupReservationFolio = GI.PMSGroupID;
                                            break;
                                        }
                                    }
                                }
                            }

                            pmsRes.UpdateAvailability = false;

                            //Exchange Rate Check
                            bool hasForeignPayment = false;
                            // Currency information is set only for new reservations, and its
                            // result decides whether saveTransactions converts amounts.
                            if (info.Reservation.ReservationID <= 0 || unChanged == null)
                            {
                                hasForeignPayment = setResCurrencyExchangeInfo(ref pmsRes, info.Reservation.ChannelID, pCurrencies);
                                this.writeForeignExchangeDebugLog(string.Format("1  setResCurrencyExchangeInfo(): {0} {1}, {2}, {3}",
                                                                   info.Reservation.ChannelID,
                                                                   pmsRes.CurrencyNumber, pmsRes.CurrencyDateTime, pmsRes.CurrencyRate));
                            }

                            // After a successful save, errors in correspondence, group linking or
                            // the existence check are logged and do not stop the transaction step.
                            if (SdlDB.DBServer.SaveReservation(ref pmsRes, SdlCache.ActiveVenueInterfaceUserID))
                            {
                                try
                                {
                                    SdlDB.DBServer.DoAutomatedCorrespondence(Enums.AutomatedCorrespondenceType.ResConfirmation, null, pmsRes, null);

                                    #region Group Info
                                    // A group head records its CRS group id against its own new
                                    // local id and becomes its own group folio.
                                    if (info.Reservation.CRS_GroupID > 0 && info.Reservation.CRS_GroupID == info.Reservation.Row_ReservationID) //add crs id to group info list
                                    {
                                        CRSGroupInfo grpInf = new CRSGroupInfo();
                                        grpInf.CRSGroupID = info.Reservation.CRS_GroupID;
                                        grpInf.PMSGroupID = pmsRes.ReservationID;
                                        grpInf.VenueID = pmsRes.VenueID;
                                        grpInfo.Add(grpInf);
                                        pmsRes.GroupReservationFolio = pmsRes.ReservationID;

                                        SdlDB.DBServer.ChangeGroupFolio(pmsRes.ReservationID, pmsRes.GroupReservationFolio);
                                    }
                                    else if (info.Reservation.CRS_GroupID > 0 && pmsRes.GroupReservationFolio < 0 && info.Reservation.CRS_GroupID != info.Reservation.Row_ReservationID)
                                    {
                                        //Sometimes Groups appear before the actual master group reservation*
                                        if (!grpInfo.Any(G => G.CRSGroupID == info.Reservation.CRS_GroupID)) // is not in the list -> Add and change Folio
                                        {
                                            // A member that arrives before any head of its group,
                                            // and has no folio, becomes the folio itself and is
                                            // saved again. It is recorded in the list so later
                                            // members of the group join it.
                                            pmsRes.GroupReservationFolio = pmsRes.ReservationID;
                                            if (SdlDB.DBServer.SaveReservation(ref pmsRes, SdlCache.ActiveVenueInterfaceUserID))
                                            {
                                                CRSGroupInfo grpInf = new CRSGroupInfo()
                                                                      {
                                                                          CRSGroupID = info.Reservation.CRS_GroupID,
                                                                          PMSGroupID = pmsRes.ReservationID,
                                                                          VenueID = pmsRes.VenueID
                                                                      };
                                                grpInfo.Add(grpInf);

                                                SdlDB.DBServer.ChangeGroupFolio(pmsRes.ReservationID, pmsRes.GroupReservationFolio);
                                            }
                                        }
                                    }
                                    #endregion

                                    SdlDB.DBServer.ReservationExist(pmsRes, -1, true, pmsRes.UserID);
                                }
                                catch (Exception ex)
                                {
                                    writeLog("", ex);
                                }

                                bool transactionCheckedOk = false;

                                #region CheckOkOrAutoCharge
                                if (!transactionCheckedOk)
                                {
                                    try
                                    {
                                        // Cancelled bookings cancel all their transactions under
                                        // the cancel user, or the active user when there is none.
                                        // This counts as success.
                                        if (cancelBooking)
                                        {
                                            if (info.Reservation.ChannelID == (int)Enums.ExternalBookingSource.Loyalty)
                                            {
                                                //create note
                                                string cancelMsg = "Cancellation received for booking folio : " + pmsRes.ReservationID;
                                                if (pmsRes.Contacts != null && pmsRes.Contacts.Count > 0)
                                                {
                                                    cancelMsg += " for " + SdlCache.DisplayName(pmsRes.Contacts[0]);
                                                }

                                                cancelMsg += ", which was received from eRes\r\n" +
                                                             "The booking has been cancelled in your system and can be found under Cancelled Reservations";

                                                SdlNote S = SdlDB.DBServer.LoadNote(-1);
                                                S.Description = cancelMsg;
                                                S.ReservationID = pmsRes.ReservationID;
                                                S.DueDate = DateTime.Now.Date;
                                                SdlDB.DBServer.SaveNote(ref S, SdlCache.ActiveUserID);
                                            }

                                            SdlDB.DBServer.CancelAllTransactions1(pmsRes.ReservationID, false, pmsRes.CancelReason, true, pmsRes.CancelByUserID > 0 ? pmsRes.CancelByUserID : SdlCache.ActiveUserID, true);
                                            transactionCheckedOk = true;
                                        }
                                        else
                                        {
                                            // Packets that must be cancelled or are inactive skip
                                            // saveTransactions and count as success; all others
                                            // depend on its result.
                                            transactionCheckedOk = info.Reservation.CRS_MustBeCanceled || !info.Reservation.IsActive || saveTransactions(pmsRes, info.Reservation, unChanged, info.Transactions, pCurrencies, hasForeignPayment);
                                        }

                                        // Balances are updated and the calendar is redrawn even
                                        // when the transactions failed.
                                        SdlDB.DBServer.UpdateBalances(pmsRes.ReservationID);

                                        if (evReservationsCalendarRedraw != null)
                                        {
                                            evReservationsCalendarRedraw(false, true);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        writeLog("", ex);
                                    }
                                }
                                #endregion


                                try
                                {
                                    if (transactionCheckedOk)
                                    {
                                        // The web side is marked with the local id, group folio,
                                        // venue and the timestamp returned by the download call. A
                                        // failed mark is logged, but availability is still added
                                        // when needed.
                                        if (SdlDB.PMS2WEB.SetWebUpdated2(info.Reservation.Row_ReservationID, pmsRes.ReservationID, pmsRes.GroupReservationFolio, pmsRes.VenueID, dC))
                                        {
                                            writeLog("Downloaded Reservation" + getDataUsed(m_bytes.Length), null);
                                        }
                                        else
                                            writeLog("Could not mark Reservation - (" + info.Reservation.Row_ReservationID + ")", null);

                                        if (doSRS)
                                        {
                                            SdlDB.DBServer.AddSRSAvailability(pmsRes.ReservationID);
                                        }
                                    }
                                    else
                                        writeLog("Could not save transactions for Reservation - (" + info.Reservation.Row_ReservationID + ")", null);
                                }
                                catch (Exception ex)
                                {
                                    writeLog("", ex);
                                }
                                #endregion
                            }
                            else
                            {
                                writeLog("Could not save Reservation - (" + info.Reservation.Row_ReservationID + ")", null);
                            }
                        }
                        else
                        {
                            writeLog("No room specified for Reservation - (" + info.Reservation.Row_ReservationID + ")", null);
                        }
                    }
                    else
                    {
                        writeLog("No contact specified for Reservation - (" + info.Reservation.Row_ReservationID + ")", null);
                    }

                    // Runs at the end of every packet that reaches it, whether or not the save and
                    // mark succeeded.
                    SdlDB.DBServer.RemoveReservation(pmsRes.ReservationID, pmsRes.UserID);
                }
                #endregion

                #region LookUp Refresh
                // Both contact text caches are reloaded when either gained a new entry during the
                // pass.
                if (newText1 || newText2)
                {
                    SdlCache.ContactText1s = SdlDB.DBServer.LoadAllContactText1s();
                    SdlCache.ContactText2s = SdlDB.DBServer.LoadAllContactText2s();
                }
                #endregion
            }
            catch (Exception ex)
            {
                writeLog("", ex);
            }
        }
        #endregion

        #endregion

        /// <summary>Lets the CRS's bytes become only the CRS contract's own types and the plain values and lists they hold.</summary>
        private class CRSContractBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the assembly-qualified name sent in the stream. A name that does not
            /// resolve, or resolves to a non-contract type, throws instead of returning a type,
            /// which stops Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !isContractType(type))
                    throw new SerializationException("Unexpected type in CRS data: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are judged by element type, and generic types only when they are
            /// List&lt;T&gt; with contract arguments. Anything else must be in DownloadInfo's
            /// namespace, primitive, string, decimal or DateTime. For example, List&lt;int&gt;
            /// passes, while Dictionary&lt;string,int&gt; and DateTime? fail because they are
            /// generic but not List&lt;T&gt;.
            /// </summary>
            private static bool isContractType(Type pType)
            {
                if (pType.IsArray)
                    return isContractType(pType.GetElementType());
                if (pType.IsGenericType)
                    return pType.GetGenericTypeDefinition() == typeof(List<>) && pType.GetGenericArguments().All(isContractType);
                return pType.Namespace == typeof(DownloadInfo).Namespace || pType.IsPrimitive || pType == typeof(string) || pType == typeof(decimal) || pType == typeof(DateTime);
            }
        }
    } 
}
