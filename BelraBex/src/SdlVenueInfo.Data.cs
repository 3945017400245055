/*
 * Loads one venue's settings row into a large set of private fields, most of them exposed to
 * callers only through a few properties. The constructor reads the row once, lets SdlDB.Fill copy
 * the columns it can match, and then assigns the remaining fields itself from columns whose names
 * differ from the field names. Small static helpers read each column and turn a database null into
 * a fixed sentinel. With those sentinels, a value that was never loaded and a null column look
 * alike. Integers fall back to -1, strings to empty, flags to false, Guids to Guid.Empty and lists
 * to empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SBase;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
  /// <summary>
  /// The venue's settings: one row of SdVenues, loaded here and saved by doSave.
  /// </summary>
  public partial class SdlVenueInfo {
    /// <summary>
    /// Connection settings for a remote reservation link used by POS. The constructor fills them
    /// from the three POSRemoteRes columns, with an IPPort of -1 when that column is null.
    /// </summary>
    public struct POSRemoteResInfo {
      public string IPAddressString;
      public bool PostCasualSales;
      public int IPPort;
    }

    private string tmpStr;
    /// <summary>
    /// Integer fields start at -1 and string fields at the empty string. These are the same values
    /// GetInt and GetString return for a null column, so -1 and "" mean "no value" whether or not
    /// the row supplied one.
    /// </summary>
    private int mVenueID = -1;
    private string mExpiryValue = "";
    private bool mEmployeeGroupDoNotify;
    private int mEmployeeNotifyGroupID = -1;
    private int mCurrencyNumber;
    private int mForeignCurrencyID;
    private DateTime mLastBackupDate;
    private DateTime mRenovationFrom;
    private DateTime mRenovationTo;
    /// <summary>
    /// Because this is a struct held in a field, the constructor can set its members in place; the
    /// struct starts with a null IPAddressString, false and 0.
    /// </summary>
    private POSRemoteResInfo mPOSRemoteRes;
    /// <summary>
    /// Loaded by its own constructor from the venue id rather than from the SdVenues row.
    /// </summary>
    private SdlConfInvoiceSetup mConfInvoiceSetup;
    private int mAccountID = -1;
    private string mTimeArrive = "";
    private string mTimeDepart = "";
    private decimal mDepositPercentage;
    private int mDepositDue = -1;
    private bool mRoundAccAmnts;
    private int mVenueApps = -1;
    private int mNumberOfRooms = -1;
    private int mNumberOfSites = -1;
    private int mNumberOfWorkstations = -1;
    private string mSupportType = "";
    private string mVersion = "";
    private bool mIsRental;
    private decimal mAmountAcquired;
    private string mSupportRemarks = "";
    private int mAllocDays = -1;
    private bool mForceDeposit;
    private bool mForceDepositPayment;
    private bool mCommAutomate;
    private bool mCommOnInvoice;
    private bool mCommOnAccomOnly;
    private decimal mTomsaPercentage;
    private bool mTomsaDisplay;
    private int mYearEnd = -1;
    private int mPastelCategory = -1;
    /// <summary>
    /// The constructor only ever sets this to Skin1 or Default; see the ReserSkin mapping below.
    /// </summary>
    private Enums.SkinTypes mSkinType;
    private string mExportPath = "";
    private string mChild1Text = "";
    private string mChild2Text = "";
    private string mChild3Text = "";
    private string mReservationText1 = "";
    private string mReservationText2 = "";
    private string mReservationText3 = "";
    private string mReservationText4 = "";
    private string mContactText1 = "";
    private string mContactText2 = "";
    private int mLinesToSkip = -1;
    private bool mPrintStdHeader;
    private bool mAutomateTransactions;
    private bool mRateIncludeTomsa;
    private int mLogoImageID = -1;
    private int mBrochureImageID = -1;
    private int mMapImageID = -1;
    private int mWatermarkImageID = -1;
    private bool mPromptReason;
    private bool mCancelReservationWithPayments;
    private bool mAllowTransEditAny;
    private bool mAllowTransReverseAny;
    private bool mAllowInvoiceCancel;
    private bool mUseProductTypeRate;
    private bool mPromptCashup;
    private bool mProtectReports;
    private bool mInvoiceExclLevyFromPackage;
    private int mInvoiceSummariseAcc = -1;
    private bool mInvoiceShowRateNameAcc;
    private int mDefaultRateNameID = -1;
    private int mDefaultReservationRateNameID = -1;
    private string mPastelDebtorControlAccount = "";
    private string mPastelGuestControlAccount = "";
    private string mWebService = "";
    private int mWebPortNo = -1;
    private int mWebCheckIPDelay = -1;
    private int mWebPingHostDelay = -1;
    /// <summary>
    /// Both web Guids stay Guid.Empty when their columns are null.
    /// </summary>
    private Guid mWebHolderGUID;
    private Guid mWebVenueGUID;
    private string mTermsAndConditions = "";
    private string mTimeDayEnd = "";
    private bool mShowUserTasks;
    private bool mIsLite;
    private bool mBOSinRES;
    private bool mResetReserColor;
    private decimal mConfDepositPercentage;
    private int mConfDepositDue = -1;
    private decimal mConfPaymentPercentage;
    private int mConfPaymentDue = -1;
    private int mSrvPortNo = -1;
    private double mLatitude;
    private double mLongitude;
    private bool mInvoiceShowRateNameNonAcc;
    private bool mIsTrail;
    private bool mBOSinCMS;
    private bool mHasSupport1;
    private int mInterfaceUserID = -1;
    private string mTentativeText = "";
    private string mResResponsibleText = "";
    private bool mForceRateAsk;
    private bool mActiveOutsInPOS;
    private bool mPrintNotePad;
    private bool mUseDebtors;
    private bool mWlistAsQuotes;
    private int mDepositDateType = -1;
    private int mDepositAccType = -1;
    private bool mDepositLessComm;
    private string mVenueSupport = "";
    private bool mUseOLDDocs;
    private bool mUseHTMLInvoices;
    private string mCancellationPolicy = "";
    private string mInvoiceMessage = "";
    private string mProFormaMessage = "";
    private string mDepositMessage = "";
    private string mWaitlistMessage = "";
    private string mQuotationMessage = "";
    private string mInvoiceHeader = "";
    private string mProFormaHeader = "";
    private string mDepositHeader = "";
    private string mWaitlistHeader = "";
    private string mQuotationHeader = "";
    private bool mInvoiceBanking;
    private bool mProFormaBanking;
    private bool mDepositBanking;
    private bool mWaitlistBanking;
    private bool mQuotationBanking;
    private bool mInvoiceCancel;
    private bool mProFormaCancel;
    private bool mDepositCancel;
    private bool mWaitlistCancel;
    private bool mQuotationCancel;
    private bool mAllowCheckOutWithoutInvoice;
    private bool mAllowSMSWebservice;
    private int mInvoiceSummariseNonAcc = -1;
    private int mInvoiceDisplayAcc = -1;
    private int mWordTemplate = -1;
    private bool mEnforceContactText1;
    private bool mEnforceContactText2;
    private bool mEnforceBussinessSource;
    private bool mEnforceCarReg1;
    private bool mEnforceEmail;
    private bool mEnforceFax;
    private bool mEnforceFname;
    private bool mEnforceLname;
    private bool mEnforceMobile;
    private bool mEnforceNationality;
    private bool mEnforceReason;
    private bool mEnforceReservationText1;
    private bool mEnforceReservationText2;
    private bool mEnforceReservationText3;
    private bool mEnforceReservationText4;
    private bool mEnforceType;
    private bool mEnforceVoucherNumber;
    private bool mEnforceTelNo;
    private int mInvoiceDisplayNonAcc = -1;
    private string mInvoiceDescAcc = "";
    private string mInvoiceDescNonAcc = "";
    private int mMaxGuests = -1;
    private bool mInvoicePackage;
    private bool mProFormaPackage;
    private bool mDepositPackage;
    private bool mWaitlistPackage;
    private bool mQuotationPackage;
    /// <summary>
    /// These three lists start empty and are replaced in the constructor by GetList, so after
    /// loading they are never null, though they may be empty.
    /// </summary>
    private List<string> mLocation = new List<string>();
    private string mVenueType = "";
    private decimal mSinglesFrom;
    private decimal mDormsFrom;
    private decimal mSharingFrom;
    private string mChildPolicy = "";
    private int mStarGrading = -1;
    private string mWebDescriptionShort = "";
    private string mAttractions = "";
    private string mEventsActivities = "";
    private List<string> mFacilitiesProvided = new List<string>();
    private string mLanguagesSpoken = "";
    private string mDirections = "";
    private string mWebCancellationPolicy = "";
    private string mDistFromAirport = "";
    private string mAirportName = "";
    private List<string> mExtWebsites = new List<string>();
    private int mMainImageID = -1;
    private int mSmallImageID = -1;
    private int mRoomsImageID = -1;
    private int mFacilitiesImageID = -1;
    private int mPrimaryTaxCode = -1;
    private int mLongStayTaxCode = -1;
    private bool mInvoiceSummarisePackages;
    private int mInvoiceDisplayPayExp = -1;
    private int mInvoiceSummarisePayExp = -1;
    private bool mRecordInternetPayments;
    private bool mAllowCheckOutWithBalance;
    private string mCMSTimeArrive = "";
    private string mCMSTimeDepart = "";
    private bool mInvoiceDetailedAccConfDesc;
    private bool mCMSStartMonday;
    private int mInvoiceFormat = -1;
    private bool mForceTaxSelection;
    private bool mShowSubTotals;
    private bool mShowCustomHeader;
    private bool mAutomateTransactionsAtDayEnd;
    private bool mGenerateAllDays;
    private bool mDepositAccomOnly;
    private bool mConfDepositAccomConfOnly;
    private bool mInvoiceSummarisePackagesByDay;
    private bool mGenAccommFromRates;
    private string mContactDatabaseServer = "";
    private string mContactDatabaseName = "";
    private string mAddressWorkAddress = "";
    private string mAddressWorkCity = "";
    private string mAddressWorkProv = "";
    private string mAddressWorkCode = "";
    private int mAddressWorkCntryID = -1;
    private string mAddressPostalAddress = "";
    private string mAddressPostalCity = "";
    private string mAddressPostalProv = "";
    private string mAddressPostalCode = "";
    private int mAddressPostalCntryID = -1;
    private string mCompanyRegNo = "";
    private string mVATRegNo = "";
    private string mTelBusiness = "";
    private string mTelAfterHours = "";
    private string mTelFax = "";
    private string mEmailManager = "";
    private string mWebSite = "";
    private int mCCardTypeID = -1;
    private string mCCardNumber = "";
    private string mCCardHolderName = "";
    private string mCCardCVVCode = "";
    private int mCCardExpMonth = -1;
    private int mCCardExpYear = -1;
    private int mBankAccountTypeID = -1;
    private string mBankName = "";
    private string mBankBranchName = "";
    private string mBankBranchCode = "";
    private string mBankAccountHolder = "";
    private string mBankAccountNumber = "";
    private string mBankSwiftCode = "";
    private string mAccountNumber = "";
    private string mCompanyName = "";
    private string mMerchantNumber = "";
    private bool mEnforceOnlineModeOfTravel;
    private bool mEnforceOnlineBusinessSource;
    private int mDefaultCountryID = -1;
    private int mDefaultTitleID = -1;
    private bool mProtectInvoices;
    private bool mForceCashupsBeforeDayEnd;
    private bool mDayEndPaymentsByCaptureDate;
    private bool mShowSummary;
    private string mLevyHeading = "";
    private bool mSurveyActive;
    private bool mSurveyManualControl;
    private bool mEnforceOnCheckIn;
    private bool mDrawStockFromMainStorage;
    private int mVenueBackupSetting = -1;
    private bool mEnforceProvinceState;
    private bool mInvoiceSummarisePackagesByReservation;
    private bool mInvoiceSummarisePOSTrans;
    private string mBirthdayMessage = "";
    private string mBirthdayEmailSubject = "";
    private string mAnniversaryMessage = "";
    private string mAnniversaryEmailSubject = "";
    private bool mSmallRemarksBox;
    private bool mConvertCustomDocsPDF;
    private string mName = "";
    private bool mManageByInvoiceControl;
    private int mZeroRatedTaxCode = -1;
    private int mStandardAccommodationTaxCode = -1;
    private int mBadDebtTaxCode = -1;
    private int mAccountingSystem = -1;
    private bool mUsePastelLiveSystem;
    private string mPastelGLSupplierCode = "";
    private string mPastelGLSupplierDescription = "";
    private string mPastelGLDepositCode = "";
    private string mPastelGLDepositDescription = "";
    private int mPastelSupplierTaxID = -1;
    private int mPastelCompanyID = -1;
    private string mAutomatedEmailMessage = "";
    private bool mPastelExludeSuppliersGRVs;
    private bool mPostSummary;
    private int mPayNowID = -1;
    private bool mDisallowUpgrade;
    private string mSageUserName = "";
    private string mSagePassword = "";
    private bool mPastelExcludePayments;
    private bool mPermitInHouseCheckedOutOnly;
    private string mIndemnityText = "";
    private bool mCMSAutomateAccomChg;
    private bool mCMSAutomateConfChg;
    private bool mRequestBackup;
    private bool mActivateForeignCurrency;
    private string mForeignCurrencyName = "";
    private bool mFixCommission;
    private string mGOAText = "";
    private string mGOSMsgCellNo = "";
    private string mLordalia_eGuestText = "";
    private bool mIgnoreDatesOnCheckInAppSearch;
    private int mReplicateOptionsMaster = -1;
    private int mReplicateOptionsSlave1 = -1;
    private int mReplicateOptionsSlave2 = -1;
    private string mCancellationPolicyConference = "";
    private string mAdminFirstName = "";
    private string mAdminLastName = "";
    private string mWebCancellationPolicy2 = "";
    private string mPetsPolicy = "";
    private string mChildPolicy2 = "";
    private bool mGuestIdentification;
    private bool mInformArrivalTime;
    private bool mRenovation;
    private bool mPayBeforeStay;
    private bool mSecurityDeposit;
    private decimal mSecurityDepositAmount;
    private string mAirportCode = "";
    private decimal mTransportPrice;
    private string mJourneyTime = "";
    private bool mTransportArranged;
    private string mTransportType = "";
    private bool mTattooRestriction;
    private bool mHasRestaurant;
    private decimal mBreakfastPrice;
    private string mReportServers = "";
    private int mDefaultConferenceRateNameID = -1;
    private int mDefaultCMSCalenderView = -1;
    private bool mEnforceOnlineMobileNo;
    private bool mEnforceOnlineTelNo;
    private bool mEnforceOnlineAddress;
    private bool mEnforceOnlineNationality;
    private bool mShowOnlineMobileNo;
    private bool mShowOnlineTelNo;
    private bool mShowOnlineAddress;
    private bool mShowOnlineNationality;
    private int mScaleEANCode = -1;
    private int mProformaFormat = -1;
    private int mQuotationFormat = -1;
    private int mWaitlistFormat = -1;
    private int mDepositFormat = -1;
    private int mWordInvoiceTemplate = -1;
    private int mWordProformaTemplate = -1;
    private int mWordDepositTemplate = -1;
    private int mWordQuotationTemplate = -1;
    private int mWordWaitlistTemplate = -1;
    private string mCalendarDisplay = "";
    private int mServerNo = -1;
    private bool mSingleGroupContact;
    private string mPastelExpensesCode = "";
    private bool mPermitActiveOutDayEnd;
    private int mForceDayEndDays = -1;
    private string mPastelExpensesDescription = "";
    private string mPastelCOSCode = "";
    private string mPastelCOSDescription = "";
    private string mPersonalInfoAuthText = "";
    private string mMarketingAuthText = "";
    private bool mInvoiceSummarisePackagesByPax;
    private bool mAutoCancelReservations;
    private string mBreakfastEndTime = "";
    private string mLunchEndTime = "";
    private string mDinnerStartTime = "";
    private string mDinnerEndTime = "";
    private bool mPostSummaryTotals;
    private Guid mPastelDebtorControlGuid;
    private Guid mPastelCashSaleGuid;
    private string mPastelAccommodationTaxItemCode = "";
    private Guid mPastelSupplierItemGuid;
    private Guid mPastelCreateItemGuid;
    private string mBookingComVenueName = "";
    private string mSecurityDepositCollectMethod = "";
    private string mSecurityDepositCollectWhen = "";
    private int mSecurityDepositCollectNumDays = -1;
    private string mSecurityDepositReturnMethod = "";
    private string mSecurityDepositReturnWhen = "";
    private bool mEnforceOnlineIDPassport;
    private bool mShowOnlineIDPassport;
    private int mPastelPayoutSuppAccountID = -1;
    private bool mAllocateSupervisorPaymentsToWaiter;
    private bool mEmployeeDoNotify;
    private int mEmployeeNotifyID = -1;
    private bool mAutoSendAccomConfirmation;
    private bool mAutoSendConfConfirmation;
    private bool mAutoInvoiceBanking;
    private bool mAutoInvoicePackage;
    private bool mAutoInvoiceCancel;
    private string mBookingcomMessage = "";
    private int mConfirmGuestDocumentID = -1;
    private int mConfirmCompanyDocumentID = -1;
    private int mConfirmGroupGuestDocumentID = -1;
    private int mConfirmGroupCompanyDocumentID = -1;
    private bool mDoAutoSendDocs;
    private string mOnlineReservationText = "";
    private string mManualReservationText = "";
    private bool mShowOnlineModeOfTravel;
    private bool mShowOnlineBusinessSource;
    private string mCheckInEmailSubject = "";
    private string mCheckInEmailSMSBody = "";
    private bool mPreOrderProductsOnCheckInApp;
    private string mPreCheckInMessage = "";
    private string mEnforcePhotoMessage = "";
    private string mEnforceImageMessage = "";
    private string mPhotoButtonText = "";
    private string mAttachPhotoButtonText = "";
    private bool mShowAvailability;
    private bool mAllowPayLater;
    private bool mManagePOSGratuities;
    private bool mManageRESGratuities;
    private string mGoogleMapsPin = "";
    private bool mInvoiceStandardSummary;
    private bool mInvoiceArrivalDepartDateCheck;
    private bool mInvoiceRoomOption;
    private bool mInvoicePerPerson;
    private bool mInvoicePerNight;
    private string mEGuestMessage = "";
    private string mNightsBridgeBBID = "";
    private int mPreCheckInHTMLDocID = -1;
    private string mAutomatedNotifyEmail1 = "";
    private string mAutomatedNotifyEmail2 = "";
    private bool mSHDVerified;
    private string mSHDVerifiedBy = "";

    /// <summary>
    /// The constructor assigns none of these auto-properties directly. Until something sets them
    /// they hold the type defaults: null strings, false, 0 and Guid.Empty.
    /// </summary>
    public string GDCCharacter { get; set; }
    public bool ShowRatePDF { get; set; }
    public int PayGateCompanyID { get; set; }
    public string PayGatePassword { get; set; }
    public bool SaveCancelAsNoShow { get; set; }
    public long ZapperMerchantID { get; set; }
    public string ZapperIP { get; set; }
    public int ZapperPort { get; set; }
    public Guid ZapperToken { get; set; }
    public Guid ZapperKey { get; set; }
    public int ZapperCurrencyID { get; set; }
    public long ZapperSiteID { get; set; }
    public decimal ReviewTotalScore { get; set; }
    public decimal ReviewCleanScore { get; set; }
    public decimal ReviewLocationScore { get; set; }
    public decimal ReviewComfortScore { get; set; }
    public decimal ReviewValueScore { get; set; }
    public string AccountingCompanyName { get; set; }
    /// <summary>
    /// Unlike the getter-only properties below, these four let a caller change the loaded value.
    /// </summary>
    public bool IsRental { get { return mIsRental; } set { mIsRental = value; } }
    public string WebDescriptionShort { get { return mWebDescriptionShort; } set { mWebDescriptionShort = value; } }
    public bool EmployeeGroupDoNotify { get { return mEmployeeGroupDoNotify; } set { mEmployeeGroupDoNotify = value; } }
    public int EmployeeNotifyGroupID { get { return mEmployeeNotifyGroupID; } set { mEmployeeNotifyGroupID = value; } }

    /// <summary>
    /// Getter-only, so code outside the class can read these values but not replace them.
    /// </summary>
    public int VenueID { get { return mVenueID; } }
    public int AccountID { get { return mAccountID; } }
    public string Name { get { return mName; } }
    public string EmailManager { get { return mEmailManager; } }
    public int InterfaceUserID { get { return mInterfaceUserID; } }
    public bool AllowSMSWebservice { get { return mAllowSMSWebservice; } }
    public bool AutoCancelReservations { get { return mAutoCancelReservations; } }
    public string ContactDatabaseName { get { return mContactDatabaseName; } }
    public bool DoAutoSendDocs { get { return mDoAutoSendDocs; } }
    public bool AutoSendAccomConfirmation { get { return mAutoSendAccomConfirmation; } }
    public int ConfirmGuestDocumentID { get { return mConfirmGuestDocumentID; } }
    public int ConfirmCompanyDocumentID { get { return mConfirmCompanyDocumentID; } }
    public int ConfirmGroupGuestDocumentID { get { return mConfirmGroupGuestDocumentID; } }
    public int ConfirmGroupCompanyDocumentID { get { return mConfirmGroupCompanyDocumentID; } }
    public string AutomatedNotifyEmail1 { get { return mAutomatedNotifyEmail1; } }
    public string AutomatedNotifyEmail2 { get { return mAutomatedNotifyEmail2; } }

    /// <summary>Loads the venue's row from SdVenues: each column into the field of its name, the others below.</summary>
    public SdlVenueInfo(int pVenueID) {
      // VenueID is an int, so the query text is plain digits; for example, venue 12 gives "SELECT
      // * FROM SdVenues WHERE VenueID=12". Selecting every column lets both Fill and the explicit
      // reads below find their columns.
      DataTable table = SdlDB.GetTable("SELECT * FROM SdVenues WHERE VenueID=" + pVenueID.ToString());
      // With no row, construction fails with the venue id in the message, so a caller never gets a
      // half-empty object. When several rows match, only the first is used.
      if (table.Rows.Count == 0)
        throw new Exception("No venue with VenueID=" + pVenueID.ToString());
      DataRow r = table.Rows[0];
      // Fill runs before the explicit assignments below, so any value it puts in one of those
      // fields is overwritten by the column read there.
      SdlDB.Fill(this, r, true);
      mConfInvoiceSetup = new SdlConfInvoiceSetup(pVenueID);
      // From here on, each field takes a column whose name differs from the field name. For
      // example, DepositDays goes into mDepositDue, and a null DepositDays leaves it at -1.
      mDepositDue = GetInt(r, "DepositDays");
      mVenueApps = GetInt(r, "MayRun");
      mAllocDays = GetInt(r, "AllocationDays");
      // The column name is spelled PastelCatagory in the table and must match exactly, because
      // DataRow throws for a column it does not have.
      mPastelCategory = GetInt(r, "PastelCatagory");
      // Only a stored value of exactly 1 selects Skin1. Null (read as -1), 0, 2 or any other value
      // fall to Default.
      mSkinType = GetInt(r, "ReserSkin") == 1 ? Enums.SkinTypes.Skin1 : Enums.SkinTypes.Default;
      mReservationText1 = GetString(r, "UserLabel");
      mReservationText2 = GetString(r, "UserField1Label");
      mReservationText3 = GetString(r, "UserField2Label");
      mReservationText4 = GetString(r, "UserField3Label");
      mLogoImageID = GetInt(r, "Logo_ImageID");
      mBrochureImageID = GetInt(r, "Brochure_ImageID");
      mMapImageID = GetInt(r, "Map_ImageID");
      mWatermarkImageID = GetInt(r, "Watermark_ImageID");
      mCancelReservationWithPayments = GetBool(r, "CancelResWithPayments");
      mDefaultRateNameID = GetInt(r, "RateNameID");
      mDefaultReservationRateNameID = GetInt(r, "Reservation_RateNameID");
      mWebHolderGUID = GetGuid(r, "WebCGUIDno");
      mWebVenueGUID = GetGuid(r, "WebVGUIDno");
      // The terms-and-conditions text is stored in the WebDescription column.
      mTermsAndConditions = GetString(r, "WebDescription");
      mConfDepositDue = GetInt(r, "ConfDepositDays");
      mConfPaymentDue = GetInt(r, "ConfPaymentDays");
      mHasSupport1 = GetBool(r, "SuppOpt1");
      mInterfaceUserID = GetInt(r, "Int_UserID");
      mAllowCheckOutWithoutInvoice = GetBool(r, "CheckOutWithoutInvoice");
      // Comma-separated columns become lists. For example, "Pool,,Spa," gives two entries, Pool
      // and Spa, and a null column gives an empty list.
      mLocation = GetList(r, "Location");
      mFacilitiesProvided = GetList(r, "FacilitiesProvided");
      mExtWebsites = GetList(r, "ExtWebsites");
      mMainImageID = GetInt(r, "Main_ImageID");
      mSmallImageID = GetInt(r, "Small_ImageID");
      mRoomsImageID = GetInt(r, "Rooms_ImageID");
      mFacilitiesImageID = GetInt(r, "Facilities_ImageID");
      // The AllowCheckOutWithoutPayments column drives the check-out-with-balance flag; the two
      // names differ but hold one setting.
      mAllowCheckOutWithBalance = GetBool(r, "AllowCheckOutWithoutPayments");
      mInvoiceDetailedAccConfDesc = GetBool(r, "InvoiceDetailedConfAccDesc");
      mVenueBackupSetting = GetInt(r, "BackupSetting");
      mInvoiceSummarisePackagesByReservation = GetBool(r, "InvSummarisePackagesByReservation");
      mSmallRemarksBox = GetBool(r, "SmallRemarks");
      mAccountingSystem = GetInt(r, "AccountingSystemType");
      mUsePastelLiveSystem = GetBool(r, "Pastel_Live");
      mForeignCurrencyName = GetString(r, "AlternativeCurrencyName");
      mLordalia_eGuestText = GetString(r, "eGuestText");
      mDefaultConferenceRateNameID = GetInt(r, "Conference_RateNameID");
      mScaleEANCode = GetInt(r, "Scale_EAN_Code");
      // These three lines write into the struct field itself, not into a copy, so the values
      // persist in mPOSRemoteRes.
      mPOSRemoteRes.IPAddressString = GetString(r, "POSRemoteResIP");
      mPOSRemoteRes.PostCasualSales = GetBool(r, "POSRemoteResPostCasualSales");
      mPOSRemoteRes.IPPort = GetInt(r, "POSRemoteResIPPort");
    }

    private bool ShareContactDatabase() {
      // True whenever mContactDatabaseName holds any text. With its initial empty value, or an
      // empty value from the row, it is false.
      return !string.IsNullOrEmpty(mContactDatabaseName);
    }

    /// <summary>
    /// Compares against DBNull.Value, the value ADO.NET uses for a null column. Reading a column
    /// that the table lacks throws an ArgumentException, and that aborts the constructor.
    /// </summary>
    private static bool IsNull(DataRow r, string c) { return r[c] == DBNull.Value; }
    /// <summary>
    /// A null column reads as false; any other value goes through Convert.ToBoolean, so a bit
    /// column of 1 gives true.
    /// </summary>
    private static bool GetBool(DataRow r, string c) { return !IsNull(r, c) && Convert.ToBoolean(r[c]); }
    /// <summary>
    /// A null column reads as -1, matching the -1 initial value of the integer fields. A value too
    /// large for Int32 makes Convert throw an OverflowException.
    /// </summary>
    private static int GetInt(DataRow r, string c) { return IsNull(r, c) ? -1 : Convert.ToInt32(r[c]); }
    /// <summary>
    /// A null column reads as the empty string; any other value becomes its ToString text.
    /// </summary>
    private static string GetString(DataRow r, string c) { return IsNull(r, c) ? "" : r[c].ToString(); }
    /// <summary>
    /// A null column gives Guid.Empty. Any other value is parsed from its text, so a
    /// uniqueidentifier column parses back to the same Guid, while a malformed string throws a
    /// FormatException.
    /// </summary>
    private static Guid GetGuid(DataRow r, string c) { return IsNull(r, c) ? Guid.Empty : new Guid(r[c].ToString()); }
    /// <summary>
    /// Entries are not trimmed, so "Pool, Spa" gives "Pool" and " Spa" with its leading space. Only
    /// entries that are completely empty are dropped.
    /// </summary>
    private static List<string> GetList(DataRow r, string c) { return GetString(r, c).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
  }
}
