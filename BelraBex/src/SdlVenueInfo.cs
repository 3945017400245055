/*
 * Writes the venue's in-memory settings to the SdVenues table, either inserting a new row or
 * updating the existing one, and then keeps two related tables in step. doSave builds one long SQL
 * statement by joining every field, formatted by shared helpers, in the order of a fixed column
 * list. Six values are bound as named parameters instead: the backup date, the two renovation
 * dates, the currency number, the currency symbol and the foreign currency ID. The same database
 * handler then copies the contact labels to a shared venues table and writes the venue name and
 * account number onto the linked account row. A save succeeds only when exactly one venue row
 * changed; only then is the invoice setup saved, and afterwards any cached active venue is
 * replaced by this instance.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using SBase;
using System.Data;
using DatabaseHandlers.DatabaseInterface;
using System.Xml.XPath;
using System.Diagnostics.Eventing.Reader;
using QueryList = System.Collections.Generic.List<System.Data.SqlClient.SqlParameter>;
using System.Net.Mail;

namespace BelraBex
{
  public partial class SdlVenueInfo {

    /// <summary>
    /// Returns true only when the INSERT or UPDATE reports exactly one affected row. With isNew
    /// true, venueID becomes this object's key and must be positive; otherwise false comes back
    /// before any SQL is built or any field changes. With isNew false the argument is not read at
    /// all, and the row is chosen by the mVenueID the instance already holds. The method reads
    /// nearly every field of the class. It may switch one gratuity flag on and reuses the class
    /// field tmpStr for three list joins, so that field's old content is lost after a call.
    /// </summary>
    private bool doSave(int venueID,bool isNew) {
      // Stays false on the early return and whenever the venue statement affects a number of rows
      // other than one. The contact-label copy and the account update further down never assign
      // it, so their outcome has no effect on the value returned to the caller.
      bool isOk = false;
      // Keeps at least one of the two gratuity modes switched on before saving. For example, POS
      // false and RES false becomes RES true, while POS true and RES false is left alone, as is
      // any case where RES is already true. The two flags are written only by the UPDATE
      // statement, because the INSERT column list has no gratuity columns. The adjustment still
      // happens on an insert and stays on the object for the next save.
      if(!mManageRESGratuities && !mManagePOSGratuities) mManageRESGratuities = true;
      // First holds the venue statement, then is reassigned for the shared contact-label update
      // and again for the account update. Each later text replaces the earlier one only after that
      // earlier statement has run, so the order of the three blocks below matters.
      string sql;
      // Chooses between a full INSERT of a new SdVenues row and an UPDATE of the row whose VenueID
      // equals mVenueID. The two branches are built separately and list mostly the same columns,
      // though not all. A column added to the table has to be added to both: in the INSERT at
      // matching positions in the column list and the VALUES clause, and in the UPDATE as a
      // name=value pair anywhere in the SET list.
      if (isNew) {
        // A new row needs a positive key supplied by the caller. Zero or a negative value returns
        // false here, with no database access, no exception and no change to mVenueID, so the
        // caller can tell a refused insert from a failed one only by the missing exception.
        if (venueID <= 0) return false;
        // Stored before the statement is built because the first VALUES entry and the error
        // message in the outer catch both read mVenueID rather than the argument. From here on,
        // the instance carries the new key even if the insert later fails.
        mVenueID = venueID;
        // The column list fixes the order the VALUES clause must follow: each name pairs with the
        // value at the same position. If the counts differ, the database rejects the statement. If
        // they match but one value is out of place, every later value shifts into the wrong
        // column. Some names differ from the fields feeding them: UserLabel and UserField1Label to
        // UserField3Label take mReservationText1 to mReservationText4. WebDescription takes
        // mTermsAndConditions, AllowCheckOutWithoutPayments takes mAllowCheckOutWithBalance,
        // AlternativeCurrencyName takes mForeignCurrencyName, SuppOpt1 takes mHasSupport1 and
        // Int_UserID takes mInterfaceUserID.
        sql = "INSERT INTO SdVenues (VenueID," +
              "AccountID,TimeArrive,TimeDepart,DepositPercentage,DepositDays,RoundAccAmnts,ExpiryValue,MayRun," +
              "CurrencySymbol,NumberOfRooms,NumberOfSites,NumberOfWorkstations,SupportType,Version,IsRental,AmountAcquired,"+
              "SupportRemarks,AllocationDays,ForceDeposit,ForceDepositPayment,CommAutomate,CommOnInvoice,CommOnAccomOnly,"+
              "TomsaPercentage,TomsaDisplay,YearEnd,PastelCatagory," +
              "ReserSkin,ExportPath,Child1Text,Child2Text,Child3Text,UserLabel,UserField1Label,UserField2Label,UserField3Label," +
              "ContactText1,ContactText2,LinesToSkip,PrintStdHeader,AutomateTransactions,RateIncludeTomsa,Logo_ImageID," +
              "Brochure_ImageID,Map_ImageID,Watermark_ImageID,PromptReason,CancelResWithPayments,AllowTransEditAny," +
              "AllowTransReverseAny,AllowInvoiceCancel,UseProductTypeRate,PromptCashup,ProtectReports,InvoiceExclLevyFromPackage," +
              "InvoiceSummariseAcc,InvoiceShowRateNameAcc,RateNameID,Reservation_RateNameID,PastelDebtorControlAccount," +
              "PastelGuestControlAccount,WebService,WebPortNo,WebCheckIPDelay,WebPingHostDelay,WebCGUIDno,WebVGUIDno," +
              "WebDescription,TimeDayEnd,ShowUserTasks,IsLite,BOSinRES,ResetReserColor,ConfDepositPercentage,ConfDepositDays," +
              "ConfPaymentPercentage,ConfPaymentDays,SrvPortNo,Latitude,Longitude,InvoiceShowRateNameNonAcc,IsTrail,BOSinCMS," +
              "SuppOpt1,Int_UserID,TentativeText,ResResponsibleText,ForceRateAsk,ActiveOutsInPOS,PrintNotePad,UseDebtors," +
              "WlistAsQuotes,DepositDateType,DepositAccType,DepositLessComm,VenueSupport,UseOLDDocs,UseHTMLInvoices," +
              "CancellationPolicy,InvoiceMessage,ProFormaMessage,DepositMessage,WaitlistMessage,QuotationMessage," +
              "InvoiceHeader,ProFormaHeader,DepositHeader,WaitlistHeader,QuotationHeader,InvoiceBanking,ProFormaBanking," +
              "DepositBanking,WaitlistBanking,QuotationBanking,InvoiceCancel,ProFormaCancel,DepositCancel,WaitlistCancel," +
              "QuotationCancel,CheckOutWithoutInvoice,AllowSMSWebservice,InvoiceSummariseNonAcc,InvoiceDisplayAcc,WordTemplate," +
              "EnforceContactText1,EnforceContactText2,EnforceBussinessSource,EnforceCarReg1,EnforceEmail,EnforceFax," +
              "EnforceFname,EnforceLname,EnforceMobile,EnforceNationality,EnforceReason,EnforceReservationText1," +
              "EnforceReservationText2,EnforceReservationText3,EnforceReservationText4,EnforceType,EnforceVoucherNumber," +
              "EnforceTelNo,InvoiceDisplayNonAcc,InvoiceDescAcc,InvoiceDescNonAcc,MaxGuests,Location,VenueType,SinglesFrom," +
              "DormsFrom,SharingFrom,ChildPolicy,StarGrading,WebDescriptionShort,Attractions,EventsActivities,FacilitiesProvided," +
              "LanguagesSpoken,Directions,WebCancellationPolicy,DistFromAirport,AirportName,ExtWebsites,Main_ImageID," +
              "Small_ImageID,Rooms_ImageID,Facilities_ImageID,PrimaryTaxCode,LongStayTaxCode,GDCCharacter,InvoiceSummarisePackages," +
              "InvoiceDisplayPayExp,InvoiceSummarisePayExp,RecordInternetPayments,AllowCheckOutWithoutPayments,CMSTimeArrive," +
              "CMSTimeDepart,InvoiceDetailedConfAccDesc,CMSStartMonday,InvoiceFormat,ForceTaxSelection,ShowSubTotals," +
              "ShowCustomHeader,AutomateTransactionsAtDayEnd,GenerateAllDays,DepositAccomOnly,ConfDepositAccomConfOnly," +
              "InvoiceSummarisePackagesByDay,GenAccommFromRates,ContactDatabaseServer,ContactDatabaseName,AddressWorkAddress," +
              "AddressWorkCity,AddressWorkProv,AddressWorkCode,AddressWorkCntryID,AddressPostalAddress,AddressPostalCity," +
              "AddressPostalProv,AddressPostalCode,AddressPostalCntryID,CompanyRegNo,VATRegNo,TelBusiness,TelAfterHours,TelFax," +
              "EmailManager,WebSite,CCardTypeID,CCardNumber,CCardHolderName,CCardCVVCode,CCardExpMonth,CCardExpYear," +
              "BankAccountTypeID,BankName,BankBranchName,BankBranchCode,BankAccountHolder,BankAccountNumber,BankSwiftCode," +
              "AccountNumber,CompanyName,MerchantNumber,EnforceOnlineModeOfTravel,EnforceOnlineBusinessSource,DefaultCountryID," +
              "DefaultTitleID,ProtectInvoices,ForceCashupsBeforeDayEnd,DayEndPaymentsByCaptureDate,ShowSummary,LevyHeading," +
              "SurveyActive,SurveyManualControl,EnforceOnCheckIn,DrawStockFromMainStorage,BackupSetting,LastBackupDate," +
              "EnforceProvinceState,InvSummarisePackagesByReservation,InvoiceSummarisePOSTrans,BirthdayMessage," +
              "BirthdayEmailSubject,AnniversaryMessage,AnniversaryEmailSubject,SmallRemarks,ConvertCustomDocsPDF,Name," +
              "ManageByInvoiceControl,ZeroRatedTaxCode,StandardAccommodationTaxCode,BadDebtTaxCode,AccountingSystemType," +
              "Pastel_Live,PastelGLSupplierCode,PastelGLSupplierDescription,PastelGLDepositCode,PastelGLDepositDescription," +
              "PastelSupplierTaxID,PastelCompanyID,AutomatedEmailMessage,PastelExludeSuppliersGRVs,PostSummary,PayNowID," +
              "DisallowUpgrade,SageUserName,SagePassword,PastelExcludePayments,PermitInHouseCheckedOutOnly,IndemnityText," +
              "CMSAutomateAccomChg,CMSAutomateConfChg,RequestBackup,ActivateForeignCurrency,AlternativeCurrencyName," +
              "FixCommission,InvoicePackage,ProFormaPackage,DepositPackage,WaitlistPackage,QuotationPackage," +
              "ReplicateOptionsMaster,ReplicateOptionsSlave1,ReplicateOptionsSlave2,CancellationPolicyConference," +
              "AdminFirstName,AdminLastName,WebCancellationPolicy2,PetsPolicy,ChildPolicy2,GuestIdentification," +
              "InformArrivalTime,Renovation,PayBeforeStay,SecurityDeposit,SecurityDepositAmount,AirportCode,TransportPrice," +
              "JourneyTime,TransportArranged,TransportType,TattooRestriction,RenovationFrom,RenovationTo,HasRestaurant," +
              "BreakfastPrice,ReportServers,Conference_RateNameID,DefaultCMSCalenderView,EnforceOnlineMobileNo," +
              "EnforceOnlineTelNo ,EnforceOnlineAddress ,EnforceOnlineNationality ,ShowOnlineModeOfTravel," +
              "ShowOnlineBusinessSource,ShowOnlineMobileNo,ShowOnlineTelNo ,ShowOnlineAddress ,ShowOnlineNationality ," +
              "Scale_EAN_Code,ProformaFormat,QuotationFormat,WaitlistFormat,DepositFormat,WordInvoiceTemplate," +
              "WordProformaTemplate,WordDepositTemplate,WordQuotationTemplate,WordWaitlistTemplate,CalendarDisplay,ServerNo," +
              "SingleGroupContact,PastelExpensesCode,PermitActiveOutDayEnd,ForceDayEndDays,PastelExpensesDescription," +
              "PastelCOSCode,PastelCOSDescription,POSRemoteResPostCasualSales,PersonalInfoAuthText,MarketingAuthText," +
              "InvoiceSummarisePackagesByPax,AutoCancelReservations,BreakfastEndTime,LunchEndTime,DinnerStartTime," +
              "DinnerEndTime ,PostSummaryTotals,PastelDebtorControlGuid,PastelCashSaleGuid,PastelAccommodationTaxItemCode," +
              "PastelSupplierItemGuid,PastelCreateItemGuid,BookingComVenueName,SecurityDepositCollectMethod," +
              "SecurityDepositCollectWhen,SecurityDepositCollectNumDays,SecurityDepositReturnMethod,SecurityDepositReturnWhen," +
              "EnforceOnlineIDPassport,ShowOnlineIDPassport,PastelPayoutSuppAccountID,ShowRatePDF,PayGateCompanyID," +
              "PayGatePassword,ZapperMerchantID,ZapperIP,ZapperPort,ZapperToken,ZapperKey,ZapperCurrencyID,ZapperSiteID," +
              "AllocateSupervisorPaymentsToWaiter,ReviewTotalScore,ReviewCleanScore,ReviewLocationScore,ReviewComfortScore," +
              "ReviewValueScore,EmployeeDoNotify,EmployeeNotifyID,AutoSendAccomConfirmation,AutoSendConfConfirmation," +
              "AutoInvoiceBanking,AutoInvoicePackage,AutoInvoiceCancel,BookingcomMessage,ConfirmGuestDocumentID," +
              "ConfirmCompanyDocumentID,ConfirmGroupGuestDocumentID,ConfirmGroupCompanyDocumentID,DoAutoSendDocs," +
              "OnlineReservationText,ManualReservationText,SaveCancelAsNoShow,CheckInEmailSubject,CheckInEmailSMSBody," +
              "CurrencyNumber,ForeignCurrencyID,PreOrderProductsOnCheckInApp,PreCheckInMessage,EnforcePhotoMessage," +
              "EnforceImageMessage,PhotoButtonText,AttachPhotoButtonText,AccountingCompanyName,EmployeeGroupDoNotify," +
              "EmployeeNotifyGroupID";
        // Values start here, one fragment per column in the order above. Each seam between
        // fragments needs exactly one comma, supplied either at the end of one fragment or at the
        // start of the next. For example, the rooms fragment below opens without a comma only
        // because the previous one closes with ",@CurrencySymbol,". mDepositPercentage uses the
        // invariant culture, so 12.5 is written as 12.5. Under a comma-decimal culture it would
        // become 12,5, which the database reads as two values, shifting every later column by one.
        sql = sql + ") VALUES (" + SBase.Utils.SQLSetIdStr(mVenueID)               //1
          +","+SBase.Utils.SQLSetIdStr(mAccountID)
          +","+SBase.Utils.SQLString(mTimeArrive.Trim(), false)+","+SBase.Utils.SQLString(mTimeDepart.Trim(), false)+","          //3
          +mDepositPercentage.ToString(CultureInfo.InvariantCulture)+",";                                                  //5
        // DepositDays takes mDepositDue, written as plain integer text. mVenueApps is cast to its
        // underlying integer for MayRun. @CurrencySymbol is left as a placeholder and bound after
        // the statement is built, from the symbol looked up for mCurrencyNumber.
        sql=sql+mDepositDue.ToString()+","
          +DatabaseHandlers.DatabaseHandler.SQLBoolean(mRoundAccAmnts)+","                    //7
          +SBase.Utils.SQLString(mExpiryValue.Trim(), false)+","+((int)mVenueApps).ToString()+",@CurrencySymbol,"; // Venue App
        // Room, site and workstation counts are written as plain integer text with no quoting.
        // This fragment ends without a comma, so the support-type fragment that follows has to
        // open with one.
        sql = sql + mNumberOfRooms.ToString() + "," + mNumberOfSites.ToString() + "," //9,11
            + mNumberOfWorkstations.ToString(); //12
        // Support type and version are trimmed before formatting, so leading or trailing spaces
        // are not stored. IsRental is read here through the name IsRental, while the UPDATE branch
        // reads the field mIsRental. AmountAcquired uses the invariant culture for the same comma
        // reason as the deposit percentage.
        sql = sql + "," + SBase.Utils.SQLString(mSupportType.Trim(), false) + "," + SBase.Utils.SQLString(mVersion.Trim(), false) + ","//14
            + DatabaseHandlers.DatabaseHandler.SQLBoolean(IsRental) + "," //16
            + mAmountAcquired.ToString(CultureInfo.InvariantCulture) + ","; //17
        // Allocation days, then the deposit and commission switches. Every bool in the statement
        // passes through SQLBoolean, so both branches write the same literal form for the same
        // flag, and a flag changed here needs no other conversion.
        sql = sql + SBase.Utils.SQLString(mSupportRemarks.Trim(), false) + "," + mAllocDays.ToString()+","//19
          +DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceDeposit)+","//21
          +DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceDepositPayment) + "," //23
          +DatabaseHandlers.DatabaseHandler.SQLBoolean(mCommAutomate)+","   //24
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCommOnInvoice) + "," //25
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCommOnAccomOnly) + ","; //26
        // mTomsaPercentage uses the invariant culture to keep a point as its decimal separator.
        // The year-end value and the category after it are written with plain ToString. This
        // fragment ends without a trailing comma, and the skin fragment below supplies its own
        // leading one.
        sql = sql + mTomsaPercentage.ToString(CultureInfo.InvariantCulture) + "," + DatabaseHandlers.DatabaseHandler.SQLBoolean(mTomsaDisplay) + "," +
        mYearEnd.ToString() + "," + mPastelCategory.ToString();//30
        // ReserSkin stores 1 for Skin1 and 0 for every other skin value, so all skins other than
        // Skin1 end up with the same stored 0.
        sql = sql + (mSkinType == Enums.SkinTypes.Skin1 ? ",1" : ",0"); // Skin to use //31
        // Covers texts, layout switches, image IDs, web service settings and document options,
        // from ExportPath to MaxGuests. Only the export path and the three child labels are
        // trimmed; the reservation and contact texts are stored as given. Messages and headers go
        // through Tables.SQLString, which also takes the SdVenues database and column descriptor.
        // Shorter texts use SBase.Utils.SQLString with just a value and a flag. The two web GUIDs
        // are quoted by hand: the fragment ends in ,' so the result reads
        // ,'holder-guid','venue-guid', and dropping any of those quotes breaks the statement.
        sql = sql +","+SBase.Utils.SQLString(mExportPath.Trim(), false)+","+SBase.Utils.SQLString(mChild1Text.Trim(), false)+","+SBase.Utils.SQLString(mChild2Text.Trim(), false)+","+SBase.Utils.SQLString(mChild3Text.Trim(), false)+ //35
          "," + SBase.Utils.SQLString(mReservationText1, false) //36
          + "," + SBase.Utils.SQLString(mReservationText2, false)    //37
          + "," + SBase.Utils.SQLString(mReservationText3, false)   //38
          + "," + SBase.Utils.SQLString(mReservationText4, false)   //39
          + "," + SBase.Utils.SQLString(mContactText1, false)+","   //40
          + SBase.Utils.SQLString(mContactText2, false) + "," // 41
          + mLinesToSkip.ToString()+","//42
          +DatabaseHandlers.DatabaseHandler.SQLBoolean(mPrintStdHeader)+","//43
          +DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutomateTransactions)+","//44
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mRateIncludeTomsa) + "," //45
          + SBase.Utils.SQLSetIdStr(mLogoImageID)+"," //46
          + SBase.Utils.SQLSetIdStr(mBrochureImageID) + ","//47
          + SBase.Utils.SQLSetIdStr(mMapImageID) + "," //48
          + SBase.Utils.SQLSetIdStr(mWatermarkImageID) + ","//49
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPromptReason) + ","//50
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCancelReservationWithPayments) + ","//51
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowTransEditAny) + "," //52
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowTransReverseAny) + "," //53
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowInvoiceCancel) + "," //54
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseProductTypeRate) + "," //55
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPromptCashup) + ","//56
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProtectReports) + "," //57
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceExclLevyFromPackage) + "," // 58
          + mInvoiceSummariseAcc.ToString() + "," // 59
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceShowRateNameAcc) + ","//60
          + SBase.Utils.SQLSetIdStr(mDefaultRateNameID) + "," // 61
          + SBase.Utils.SQLSetIdStr(mDefaultReservationRateNameID) + "," // 62
          + SBase.Utils.SQLString(mPastelDebtorControlAccount, true) + ","//63
          + SBase.Utils.SQLString(mPastelGuestControlAccount, true) + "," // 64
          + SBase.Utils.SQLString(mWebService, true) + ","//65
          + SBase.Utils.SQLSetIdStr(mWebPortNo) + "," // 66
          + SBase.Utils.SQLSetIdStr(mWebCheckIPDelay) + "," // 67
          + SBase.Utils.SQLSetIdStr(mWebPingHostDelay) + ",'"//68
          + mWebHolderGUID.ToString() + "','" + mWebVenueGUID.ToString() + "',"//70
          + SBase.Utils.SQLString(mTermsAndConditions, true) + "," // 71
          + SBase.Utils.SQLString(mTimeDayEnd, true) + "," // 72
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowUserTasks) + "," // 73
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsLite) + "," //74
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mBOSinRES) + "," //75
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mResetReserColor)+","//76
          + mConfDepositPercentage.ToString(CultureInfo.InvariantCulture)+","//77
          + mConfDepositDue.ToString()+","//78
          + mConfPaymentPercentage.ToString(CultureInfo.InvariantCulture)+","//79
          + mConfPaymentDue.ToString() + "," //80
          + mSrvPortNo.ToString() + "," //81
          + mLatitude.ToString(CultureInfo.InvariantCulture) + "," //82
          + mLongitude.ToString(CultureInfo.InvariantCulture) + "," //83
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceShowRateNameNonAcc) + "," //84
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsTrail) + "," //85
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mBOSinCMS) + "," //86
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mHasSupport1) + "," // 87
          + SBase.Utils.SQLSetIdStr(mInterfaceUserID) + "," // 88
          + SBase.Utils.SQLString(mTentativeText, true) + "," // 89
          + SBase.Utils.SQLString(mResResponsibleText, true) + "," // 90
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceRateAsk) + "," // 91
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mActiveOutsInPOS) + "," // 92
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPrintNotePad) + "," // 93
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseDebtors) + "," // 94
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWlistAsQuotes) + "," // 95
          + mDepositDateType.ToString() + "," // 96
          + mDepositAccType.ToString() + "," // 97
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositLessComm) + "," // 98
          + SBase.Utils.SQLString(mVenueSupport, true) + "," // 99
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseOLDDocs) + "," // 100
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseHTMLInvoices) + "," // 101
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CancellationPolicy, mCancellationPolicy, true) + "," // 102
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.InvoiceMessage, mInvoiceMessage, true) + "," // 103
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ProFormaMessage, mProFormaMessage, true) + "," // 104
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.DepositMessage, mDepositMessage, true) + "," // 105
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WaitlistMessage, mWaitlistMessage, true) + "," // 106
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.QuotationMessage, mQuotationMessage, true) + "," // 107
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.InvoiceHeader, mInvoiceHeader, true) + "," // 108
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ProFormaHeader, mProFormaHeader, true) + "," // 109
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.DepositHeader, mDepositHeader, true) + "," // 110
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WaitlistHeader, mWaitlistHeader, true) + "," // 111
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.QuotationHeader, mQuotationHeader, true) + "," // 112
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceBanking) + "," // 113
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProFormaBanking) + "," // 114
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositBanking) + "," // 115
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWaitlistBanking) + "," // 116
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mQuotationBanking) + "," // 117
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceCancel) + "," // 118
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProFormaCancel) + "," // 119
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositCancel) + "," // 120
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWaitlistCancel) + "," // 121
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mQuotationCancel) + "," // 122
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowCheckOutWithoutInvoice) + "," // 123
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowSMSWebservice) + "," // 124
          + mInvoiceSummariseNonAcc.ToString() + "," // 125
          + mInvoiceDisplayAcc.ToString() + "," // 126
          + SBase.Utils.SQLSetIdStr(mWordTemplate) + "," // 127
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceContactText1) + "," // 128
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceContactText2) + "," // 129
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceBussinessSource) + "," // 130
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceCarReg1) + "," // 131
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceEmail) + "," // 132
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceFax) + "," // 133
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceFname) + "," // 134
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceLname) + "," // 135
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceMobile) + "," // 136
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceNationality) + "," // 137
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReason) + "," // 138
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText1) + "," // 139
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText2) + "," // 140
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText3) + "," // 141
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText4) + "," // 142
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceType) + "," // 143
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceVoucherNumber) + "," // 144
          + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceTelNo) + "," // 145
          + mInvoiceDisplayNonAcc.ToString() + "," // 146
          + SBase.Utils.SQLString(mInvoiceDescAcc, true) + "," // 147
          + SBase.Utils.SQLString(mInvoiceDescNonAcc, true) + "," // 148
          + SBase.Utils.SQLSetIdStr(mMaxGuests); // 149
        // tmpStr is a class field, not a local, and is reused for three separate list joins.
        // Clearing it first keeps text from a previous join, or from a previous call, out of the
        // location list.
        tmpStr = "";
        // Appends each location followed by a comma. For example, the items "Coast" and "Garden"
        // give "Coast,Garden,". Items are neither trimmed nor checked, so an item that itself
        // contains a comma cannot later be told apart from two items in the stored text.
        foreach (string item in mLocation) tmpStr = tmpStr + item + ",";
        // Drops the single trailing comma, turning "Coast,Garden," into "Coast,Garden". An empty
        // list leaves tmpStr at length 0. The guard then skips the Substring call, which would
        // otherwise be asked for length -1 and throw, and an empty string is saved instead.
        if (tmpStr.Length >= 1) tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
        // The joined location text fills the Location column. VenueType, ChildPolicy, the short
        // web description, attractions and events then go through the table-aware helper. The
        // three "From" values for singles, dorms and sharing use the invariant culture, so a
        // fractional amount keeps a point rather than a comma that would split the value in two.
        sql = sql + "," + SBase.Utils.SQLString(tmpStr, false) + "," // 150
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.VenueType, mVenueType, true) + "," // 151
          + mSinglesFrom.ToString(CultureInfo.InvariantCulture) + "," // 152
          + mDormsFrom.ToString(CultureInfo.InvariantCulture) + "," // 153
          + mSharingFrom.ToString(CultureInfo.InvariantCulture) + "," // 154
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ChildPolicy, mChildPolicy, true) + "," // 155
          + SBase.Utils.SQLSetIdStr(mStarGrading) + "," // 156
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebDescriptionShort, WebDescriptionShort, true) + "," // 157
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.Attractions, mAttractions, true) + "," // 158
          + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.EventsActivities, mEventsActivities, true); // 159
        // Same reset as before the location join. Without it, the facilities text would begin with
        // the locations already joined above.
        tmpStr = "";
        // Builds the facilities list the same way. For example, "Pool" and "Parking" give
        // "Pool,Parking," before trimming.
        foreach (string item in mFacilitiesProvided) tmpStr = tmpStr + item + ",";
        // Removes the last comma only when something was appended, so an empty facilities list is
        // saved as an empty string rather than throwing.
        if (tmpStr.Length >= 1) tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
        // FacilitiesProvided takes the joined text. Languages, directions, the web cancellation
        // policy, airport distance and airport name are single strings passed through the
        // table-aware helper, the last of them ending without a comma.
        sql = sql + "," + SBase.Utils.SQLString(tmpStr, false) + "," + // 160
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.LanguagesSpoken, mLanguagesSpoken, true) + "," + // 161
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.Directions, mDirections, true) + "," + // 162
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebCancellationPolicy, mWebCancellationPolicy, true) + "," + // 163
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.DistFromAirport, mDistFromAirport, true) + "," + // 164
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AirportName, mAirportName, true); // 165
        // Third reuse of the shared buffer, this time for the external website list; the reset is
        // needed again because the buffer still holds the facilities text.
        tmpStr = "";
        // Joins the website entries with commas. For example, entries a and b give "a,b," before
        // the last comma is removed.
        foreach (string item in mExtWebsites) tmpStr = tmpStr + item + ",";
        // Trims the final comma. As with the two joins above, the guard keeps an empty list from
        // calling Substring with a negative length.
        if (tmpStr.Length >= 1) tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
        // From ExtWebsites to the closing parenthesis, the VALUES clause is a single expression.
        // Tax codes are plain integers, CMS times are trimmed, and address, bank and card details
        // use the table-aware helper. @LastBackupDate, @RenovationFrom, @RenovationTo,
        // @CurrencyNumber and @ForeignCurrencyID are placeholders bound later. Accounting GUIDs
        // and the token and key values are quoted by hand, like the web GUIDs. A payment-gateway
        // company ID of zero or less becomes NULL: 0 gives NULL, 42 gives 42. Review scores use
        // the invariant culture.
        sql = sql + "," + SBase.Utils.SQLString(tmpStr, false) + // 166
          "," + SBase.Utils.SQLSetIdStr(mMainImageID) + "," + // 167
          SBase.Utils.SQLSetIdStr(mSmallImageID) + "," + // 168
          SBase.Utils.SQLSetIdStr(mRoomsImageID) + "," + // 169
          SBase.Utils.SQLSetIdStr(mFacilitiesImageID) + "," + // 170
          mPrimaryTaxCode.ToString() + "," + // 171
          mLongStayTaxCode.ToString() + "," + // 172
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.GDCCharacter, GDCCharacter, false) + "," + // 173
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackages) + "," + // 174
          mInvoiceDisplayPayExp.ToString() + "," + // 175
          mInvoiceSummarisePayExp.ToString() + "," + // 176
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mRecordInternetPayments) + "," + // 177
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowCheckOutWithBalance) + "," + // 178
          SBase.Utils.SQLString(mCMSTimeArrive.Trim(), false) + "," + SBase.Utils.SQLString(mCMSTimeDepart.Trim(), false) + "," + // 179
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceDetailedAccConfDesc) + "," + // 180
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mCMSStartMonday) + "," + // 181
          SBase.Utils.SQLSetIdStr(mInvoiceFormat) + "," + // 182
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceTaxSelection) + "," + // 183
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowSubTotals) + "," + // 184
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowCustomHeader) + "," + // 185
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutomateTransactionsAtDayEnd) + "," + // 186
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mGenerateAllDays) + "," + // 187
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositAccomOnly) + "," + // 188
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mConfDepositAccomConfOnly) + "," + // 189
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackagesByDay) + "," + // 190
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mGenAccommFromRates) + "," + // 191
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ContactDatabaseServer, mContactDatabaseServer, true) + "," + // 192
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ContactDatabaseName, mContactDatabaseName, true) + "," + // 193
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkAddress, mAddressWorkAddress, true) + "," + // 194
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkCity, mAddressWorkCity, true) + "," + // 195
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkProv, mAddressWorkProv, true) + "," + // 196
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkCode, mAddressWorkCode, true) + "," + // 197
          SBase.Utils.SQLSetIdStr(mAddressWorkCntryID) + "," + // 198
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalAddress, mAddressPostalAddress, true) + "," + // 199
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalCity, mAddressPostalCity, true) + "," + // 200
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalProv, mAddressPostalProv, true) + "," + // 201
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalCode, mAddressPostalCode, true) + "," + // 202
          SBase.Utils.SQLSetIdStr(mAddressPostalCntryID) + "," + // 203
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CompanyRegNo, mCompanyRegNo, true) + "," + // 204
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.VATRegNo, mVATRegNo, true) + "," + // 205
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TelBusiness, mTelBusiness, true) + "," + // 206
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TelAfterHours, mTelAfterHours, true) + "," + // 207
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TelFax, mTelFax, true) + "," + // 208
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.EmailManager, mEmailManager, true) + "," + // 209
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebSite, mWebSite, true) + "," + // 210
          SBase.Utils.SQLSetIdStr(mCCardTypeID) + "," + // 211
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CCardNumber, mCCardNumber, true) + "," + // 212
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CCardHolderName, mCCardHolderName, true) + "," + // 213
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CCardCVVCode, mCCardCVVCode, true) + "," + // 214
          SBase.Utils.SQLSetIdStr(mCCardExpMonth) + "," + // 215
          SBase.Utils.SQLSetIdStr(mCCardExpYear) + "," + // 216
          SBase.Utils.SQLSetIdStr(mBankAccountTypeID) + "," + // 217
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankName, mBankName, true) + "," + // 218
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankBranchName, mBankBranchName, true) + "," + // 219
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankBranchCode, mBankBranchCode, true) + "," + // 220
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankAccountHolder, mBankAccountHolder, true) + "," + // 221
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankAccountNumber, mBankAccountNumber, true) + "," + // 222
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankSwiftCode, mBankSwiftCode, true) + "," + // 223
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AccountNumber, mAccountNumber, true) + "," + // 224
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CompanyName, mCompanyName, true) + "," + // 225
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.MerchantNumber, mMerchantNumber, true) + "," + // 226
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineModeOfTravel) + "," + // 227
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineBusinessSource) + "," + // 228
          SBase.Utils.SQLSetIdStr(mDefaultCountryID) + "," + // 229
          SBase.Utils.SQLSetIdStr(mDefaultTitleID) + "," + // 230
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mProtectInvoices) + "," + // 231
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceCashupsBeforeDayEnd) + "," + // 232
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mDayEndPaymentsByCaptureDate) + "," + // 233
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowSummary) + "," + // 234
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.LevyHeading, mLevyHeading, false) + "," + // 235
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mSurveyActive) + "," + // 236
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mSurveyManualControl) + "," + // 237
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnCheckIn) + "," + // 238
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mDrawStockFromMainStorage) + "," + // 239
          SBase.Utils.SQLSetIdStr(mVenueBackupSetting) + ",@LastBackupDate," + // 240
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceProvinceState) + "," + // 241
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackagesByReservation) + "," + // 242
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePOSTrans) + "," + // 243
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BirthdayMessage, mBirthdayMessage, true) + "," + // 244
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BirthdayEmailSubject, mBirthdayEmailSubject, true) + "," + // 245
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AnniversaryMessage, mAnniversaryMessage, true) + "," + // 246
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AnniversaryEmailSubject, mAnniversaryEmailSubject, true) + "," + // 247
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mSmallRemarksBox) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mConvertCustomDocsPDF) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.Name, mName, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mManageByInvoiceControl) + "," +
          mZeroRatedTaxCode.ToString() + "," +
          mStandardAccommodationTaxCode.ToString() + "," +
          mBadDebtTaxCode.ToString() + "," +
          SBase.Utils.SQLSetIdStr(mAccountingSystem) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mUsePastelLiveSystem) + "," +
          SBase.Utils.SQLString(mPastelGLSupplierCode, true) + "," +
          SBase.Utils.SQLString(mPastelGLSupplierDescription, true) + "," +
          SBase.Utils.SQLString(mPastelGLDepositCode, true) + "," +
          SBase.Utils.SQLString(mPastelGLDepositDescription, true) + "," +
          SBase.Utils.SQLSetIdStr(mPastelSupplierTaxID) + "," +
          SBase.Utils.SQLSetIdStr(mPastelCompanyID) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AutomatedEmailMessage, mAutomatedEmailMessage, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPastelExludeSuppliersGRVs) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPostSummary) + "," +
          SBase.Utils.SQLSetIdStr(mPayNowID) + "," + 
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mDisallowUpgrade) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.SageUserName, mSageUserName, true) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.SagePassword, mSagePassword, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPastelExcludePayments) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPermitInHouseCheckedOutOnly) + "," +
                      SBase.Utils.SQLString(mIndemnityText, true) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mCMSAutomateAccomChg) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mCMSAutomateConfChg) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mRequestBackup) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mActivateForeignCurrency) + "," +
                      SBase.Utils.SQLString(mForeignCurrencyName, true) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mFixCommission) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoicePackage) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mProFormaPackage) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositPackage) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mWaitlistPackage) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mQuotationPackage) + "," +
                      mReplicateOptionsMaster.ToString() + "," +
                      mReplicateOptionsSlave1.ToString() + "," +
                      mReplicateOptionsSlave2.ToString() + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CancellationPolicyConference, mCancellationPolicyConference, true) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AdminFirstName, mAdminFirstName, true) + "," +
                      Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AdminLastName, mAdminLastName, true) + "," +
                      Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebCancellationPolicy2, mWebCancellationPolicy2, true) + "," +
                      Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.PetsPolicy, mPetsPolicy, true) + "," +
                      Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ChildPolicy2, mChildPolicy2, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mGuestIdentification) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mInformArrivalTime) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mRenovation) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPayBeforeStay) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mSecurityDeposit) + "," +
          mSecurityDepositAmount.ToString(CultureInfo.InvariantCulture) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AirportCode, mAirportCode, true) + "," +
          mTransportPrice.ToString(CultureInfo.InvariantCulture) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.JourneyTime, mJourneyTime, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mTransportArranged) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TransportType, mTransportType, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mTattooRestriction) + "," +
          "@RenovationFrom,@RenovationTo," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mHasRestaurant) + "," +
          mBreakfastPrice.ToString(CultureInfo.InvariantCulture) + "," +
          Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ReportServers, mReportServers, true) + "," +
          SBase.Utils.SQLSetIdStr(mDefaultConferenceRateNameID) + "," +
          SBase.Utils.SQLSetIdStr(mDefaultCMSCalenderView) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineMobileNo) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineTelNo) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineAddress) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineNationality) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineModeOfTravel) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineBusinessSource) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineMobileNo) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineTelNo) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineAddress) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineNationality) + "," +
          SBase.Utils.SQLSetIdStr(mScaleEANCode) + "," +
          SBase.Utils.SQLSetIdStr(mProformaFormat) + "," +
          SBase.Utils.SQLSetIdStr(mQuotationFormat) + "," +
          SBase.Utils.SQLSetIdStr(mWaitlistFormat) + "," +
          SBase.Utils.SQLSetIdStr(mDepositFormat) + "," +
          SBase.Utils.SQLSetIdStr(mWordInvoiceTemplate) + "," +
          SBase.Utils.SQLSetIdStr(mWordProformaTemplate) + "," +
          SBase.Utils.SQLSetIdStr(mWordDepositTemplate) + "," +
          SBase.Utils.SQLSetIdStr(mWordQuotationTemplate) + "," +
          SBase.Utils.SQLSetIdStr(mWordWaitlistTemplate) + "," +
          SBase.Utils.SQLString(mCalendarDisplay, true) + "," +
          SBase.Utils.SQLSetIdStr(mServerNo) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mSingleGroupContact) + "," +
          SBase.Utils.SQLString(mPastelExpensesCode, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPermitActiveOutDayEnd) + "," +
          SBase.Utils.SQLSetIdStr(mForceDayEndDays) + "," +
          SBase.Utils.SQLString(mPastelExpensesDescription, true) + "," +
          SBase.Utils.SQLString(mPastelCOSCode, true) + "," +
          SBase.Utils.SQLString(mPastelCOSDescription, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPOSRemoteRes.PostCasualSales) + "," +
          SBase.Utils.SQLString(mPersonalInfoAuthText, true) + "," +
                      SBase.Utils.SQLString(mMarketingAuthText, true) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackagesByPax) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoCancelReservations) + "," +
                      SBase.Utils.SQLString(mBreakfastEndTime, false) + "," +
                      SBase.Utils.SQLString(mLunchEndTime, false) + "," +
                      SBase.Utils.SQLString(mDinnerStartTime, false) + "," +
                      SBase.Utils.SQLString(mDinnerEndTime, false) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mPostSummaryTotals) + ",'" +
                      mPastelDebtorControlGuid.ToString() + "','" +
                      mPastelCashSaleGuid.ToString() + "'," +
                      SBase.Utils.SQLString(mPastelAccommodationTaxItemCode, true) + ",'" +
                      mPastelSupplierItemGuid.ToString() + "','" +
                      mPastelCreateItemGuid.ToString() + "'," +
                      SBase.Utils.SQLString(mBookingComVenueName, true) + "," +
                      SBase.Utils.SQLString(mSecurityDepositCollectMethod, true) + "," +
                      SBase.Utils.SQLString(mSecurityDepositCollectWhen, true) + "," +
                      SBase.Utils.SQLSetIdStr(mSecurityDepositCollectNumDays) + "," +
                      SBase.Utils.SQLString(mSecurityDepositReturnMethod, true) + "," +
                      SBase.Utils.SQLString(mSecurityDepositReturnWhen, true) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineIDPassport) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineIDPassport) + "," +
                      SBase.Utils.SQLSetIdStr(mPastelPayoutSuppAccountID) + "," +
                      DatabaseHandlers.DatabaseHandler.SQLBoolean(ShowRatePDF) + "," +
                      (PayGateCompanyID <= 0 ? "NULL" : PayGateCompanyID.ToString()) + "," + SBase.Utils.SQLString(PayGatePassword, true) + "," +
                      SBase.Utils.SQLSetIDLongStr(ZapperMerchantID) + "," +
                      SBase.Utils.SQLString(ZapperIP, true) + "," +
                      SBase.Utils.SQLSetIdStr(ZapperPort) + ",'" +
                      ZapperToken.ToString() + "','" +
                      ZapperKey.ToString() + "'," +
                      SBase.Utils.SQLSetIdStr(ZapperCurrencyID) + "," +
                      SBase.Utils.SQLSetIDLongStr(ZapperSiteID) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllocateSupervisorPaymentsToWaiter) + "," +
          ReviewTotalScore.ToString(CultureInfo.InvariantCulture) + "," +
          ReviewCleanScore.ToString(CultureInfo.InvariantCulture) + "," +
          ReviewLocationScore.ToString(CultureInfo.InvariantCulture) + "," +
          ReviewComfortScore.ToString(CultureInfo.InvariantCulture) + "," +
          ReviewValueScore.ToString(CultureInfo.InvariantCulture) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEmployeeDoNotify) + "," +
          SBase.Utils.SQLSetIdStr(mEmployeeNotifyID) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoSendAccomConfirmation) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoSendConfConfirmation) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoInvoiceBanking) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoInvoicePackage) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoInvoiceCancel) + "," +
          SBase.Utils.SQLString(mBookingcomMessage, true) + "," +
          SBase.Utils.SQLSetIdStr(mConfirmGuestDocumentID) + "," +
          SBase.Utils.SQLSetIdStr(mConfirmCompanyDocumentID) + "," +
          SBase.Utils.SQLSetIdStr(mConfirmGroupGuestDocumentID) + "," +
          SBase.Utils.SQLSetIdStr(mConfirmGroupCompanyDocumentID) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mDoAutoSendDocs) + "," +
          SBase.Utils.SQLString(mOnlineReservationText, true) + "," +
          SBase.Utils.SQLString(mManualReservationText, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(SaveCancelAsNoShow) + "," +
          SBase.Utils.SQLString(mCheckInEmailSubject, true) + "," +
          SBase.Utils.SQLString(mCheckInEmailSMSBody, true) + "," +
          "@CurrencyNumber,@ForeignCurrencyID," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mPreOrderProductsOnCheckInApp) + "," +
          SBase.Utils.SQLString(mPreCheckInMessage, true) + "," +
          SBase.Utils.SQLString(mEnforcePhotoMessage, true) + "," +
          SBase.Utils.SQLString(mEnforceImageMessage, true) + "," +
          SBase.Utils.SQLString(mPhotoButtonText, true) + "," +
          SBase.Utils.SQLString(mAttachPhotoButtonText, true) + "," +
          SBase.Utils.SQLString(AccountingCompanyName, true) + "," +
          DatabaseHandlers.DatabaseHandler.SQLBoolean(mEmployeeGroupDoNotify) + "," +
          SBase.Utils.SQLSetIdStr(mEmployeeNotifyGroupID) + ")";
      }
      else {
        // Builds an UPDATE of every listed column for the row whose VenueID equals mVenueID; that
        // condition is appended as the WHERE clause at the very end. VenueID itself is never in
        // the SET list, so a save can change settings but not the key. If no row has that VenueID,
        // the statement affects zero rows, nothing is thrown and doSave returns false.
        sql = "UPDATE SdVenues SET " +
              "AccountID=" + SBase.Utils.SQLSetIdStr(mAccountID) //1
              + ",TimeArrive=" + SBase.Utils.SQLString(mTimeArrive.Trim(), false) +  //3
              ",TimeDepart=" + SBase.Utils.SQLString(mTimeDepart.Trim(), false) +","           //5
              +"DepositPercentage=" + mDepositPercentage.ToString(CultureInfo.InvariantCulture)                   //7
              + ",DepositDays=" + mDepositDue.ToString() //9
              + ",RoundAccAmnts=" +                                                  //11
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mRoundAccAmnts)    //13
              + ",MayRun=" + ((int)mVenueApps).ToString() + ",CurrencySymbol=@CurrencySymbol"; // Venue App// 15
        // Each value here carries its column name, so the database does not depend on their order.
        // The order still follows the INSERT for most columns, which lets the two branches be
        // compared side by side. Every fragment must begin with a comma before its column name.
        // For example, 12 rooms give ",NumberOfRooms = 12", and the spaces around the equals sign
        // make no difference.
        sql = sql + ",NumberOfRooms = " + mNumberOfRooms.ToString() //16
                  + ",NumberOfSites = " + mNumberOfSites.ToString()    //18
                  + ",NumberOfWorkstations=" + mNumberOfWorkstations.ToString() //20
                  + ",SupportType = " + SBase.Utils.SQLString(mSupportType.Trim(), false) + ",Version = " +          //22
                  SBase.Utils.SQLString(mVersion.Trim(), false) + ",IsRental = " +                             //24
                  DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsRental) +                      //26
                  ",AmountAcquired = " + mAmountAcquired.ToString(CultureInfo.InvariantCulture) +                           //28
                  ",SupportRemarks = " +                                        //30
                  SBase.Utils.SQLString(mSupportRemarks.Trim(), false) + ",AllocationDays = " + mAllocDays.ToString()                //32
                  + ",ForceDeposit = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceDeposit) //34
                  + ",ForceDepositPayment=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceDepositPayment) //36
                  + ",CommAutomate=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCommAutomate)   //38
                  + ",CommOnInvoice=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCommOnInvoice)
                  + ",CommOnAccomOnly=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCommOnAccomOnly) //40
                  + ",TomsaPercentage = " + mTomsaPercentage.ToString(CultureInfo.InvariantCulture)                  //42
                  + ",TomsaDisplay = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(mTomsaDisplay)     // 44
                  + ",YearEnd = " + mYearEnd.ToString()  // 46
                  + ",PastelCatagory = " + mPastelCategory.ToString(); // 48
        // Same mapping as the INSERT: Skin1 stores 1 and any other skin stores 0, always as a
        // complete ",ReserSkin = n" pair.
        sql = sql + (mSkinType == Enums.SkinTypes.Skin1 ? ",ReserSkin = 1" : ",ReserSkin = 0"); // Skin to use
        // Runs from ExportPath to QuotationPackage with the same field pairings as the INSERT,
        // including the four reservation texts feeding UserLabel and UserField1Label to
        // UserField3Label. The five package switches sit at the end of this block here but much
        // later in the INSERT, so positions differ while each column still gets the same field.
        // The web GUIDs are quoted by hand: WebCGUIDno=' opens a quote, and the next fragment,
        // ',WebVGUIDno=', closes it and opens the next.
        sql = sql + ",ExportPath = " + SBase.Utils.SQLString(mExportPath.Trim(), false) + //51
              ",Child1Text = " +                            //53
              SBase.Utils.SQLString(mChild1Text.Trim(), false) + ",Child2Text = " + SBase.Utils.SQLString(mChild2Text.Trim(), false) + ",Child3Text = " + SBase.Utils.SQLString(mChild3Text.Trim(), false) + //57
              ",UserLabel = " + SBase.Utils.SQLString(mReservationText1, false) +                  //59
              ",UserField1Label = " + SBase.Utils.SQLString(mReservationText2, false) + //61
              ",UserField2Label = " + SBase.Utils.SQLString(mReservationText3, false) + //63
              ",UserField3Label = " + SBase.Utils.SQLString(mReservationText4, false) + //65
              ",ContactText1 = " + SBase.Utils.SQLString(mContactText1, false) +       //67
              ",ContactText2 = " + SBase.Utils.SQLString(mContactText2, false) + //69
              ",LinesToSkip = " + mLinesToSkip.ToString() +                           //71
              ",PrintStdHeader = " +                                                  //73
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mPrintStdHeader) +                //75
              ",AutomateTransactions=" +                                              //77
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutomateTransactions) +
              ",RateIncludeTomsa=" +                                                  //79
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mRateIncludeTomsa) +              //81
              ",Logo_ImageID=" +                                                      //83
              SBase.Utils.SQLSetIdStr(mLogoImageID) +     
              ",Brochure_ImageID=" +                               //85
              SBase.Utils.SQLSetIdStr(mBrochureImageID) +     //87
              ",Map_ImageID=" + SBase.Utils.SQLSetIdStr(mMapImageID) + 
              ",Watermark_ImageID=" + 
              SBase.Utils.SQLSetIdStr(mWatermarkImageID) + 
              ",PromptReason=" +                                                      //93
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mPromptReason) +                  //95
              ",CancelResWithPayments=" +                                             //97
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mCancelReservationWithPayments) + //99
              ",AllowTransEditAny=" +                                                 //101
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowTransEditAny) +             //103
              ",AllowTransReverseAny=" +                                              //105
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowTransReverseAny) +          //107
              ",AllowInvoiceCancel=" +                                                //109
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowInvoiceCancel) +            //111
              ",UseProductTypeRate=" +                                                //113
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseProductTypeRate) +            //115
              ",PromptCashup=" +                                                      //117
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mPromptCashup) +                  //119
              ",ProtectReports=" +                                                    //121
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mProtectReports) +                //123
              ",InvoiceExclLevyFromPackage=" +                                        //125
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceExclLevyFromPackage) +    //127
              ",InvoiceSummariseAcc=" +                                               //129
              mInvoiceSummariseAcc.ToString() + ",InvoiceShowRateNameAcc=" +                 //131
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceShowRateNameAcc) +        //133
              ",RateNameID=" +                                                        //135
              SBase.Utils.SQLSetIdStr(mDefaultRateNameID) +                  //137
              ",Reservation_RateNameID=" +                                            //139
              SBase.Utils.SQLSetIdStr(mDefaultReservationRateNameID) + //141
              ",PastelDebtorControlAccount=" +                                        //143
              SBase.Utils.SQLString(mPastelDebtorControlAccount, true) + //145
              ",PastelGuestControlAccount=" +                                         //147
              SBase.Utils.SQLString(mPastelGuestControlAccount, true) +        //149 
              ",WebService=" +                                                        //151
              SBase.Utils.SQLString(mWebService, true) +                         //153
              ",WebPortNo=" +                                                         //155
              SBase.Utils.SQLSetIdStr(mWebPortNo) +                 //157
              ",WebCheckIPDelay=" +                                                   //159
              SBase.Utils.SQLSetIdStr(mWebCheckIPDelay) +        //161
              ",WebPingHostDelay=" +                                                  //163
              SBase.Utils.SQLSetIdStr(mWebPingHostDelay) +        //165
              ",WebCGUIDno='" +                                                       //167
              mWebHolderGUID.ToString() +                                    //169
              "',WebVGUIDno='" +                                                      //171
              mWebVenueGUID.ToString() +                                             //173
              "',WebDescription=" +                                                   //175
              SBase.Utils.SQLString(mTermsAndConditions, true) +              //177
              ",TimeDayEnd=" +                                                        //179
              SBase.Utils.SQLString(mTimeDayEnd, true) +                         //181
              ",ShowUserTasks=" +                                                     //183
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowUserTasks) +                 //185
              ",IsLite=" +                                                            //187
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsLite) +                        //189
              ",BOSinRES=" +                                                          //191
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mBOSinRES) +                      //193
              ",ResetReserColor=" +                                                   //195
              DatabaseHandlers.DatabaseHandler.SQLBoolean(mResetReserColor)     //197   
              + ",ConfDepositPercentage=" + mConfDepositPercentage.ToString(CultureInfo.InvariantCulture)                //199
              + ",ConfDepositDays=" + mConfDepositDue.ToString()   
              + ",ConfPaymentPercentage=" + mConfPaymentPercentage.ToString(CultureInfo.InvariantCulture)  
              + ",ConfPaymentDays=" + mConfPaymentDue.ToString()     
              + ",SrvPortNo=" + mSrvPortNo.ToString()
              + ",Latitude=" + mLatitude.ToString(CultureInfo.InvariantCulture)
              + ",Longitude=" + mLongitude.ToString(CultureInfo.InvariantCulture)
              + ",InvoiceShowRateNameNonAcc=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceShowRateNameNonAcc)//203
              + ",IsTrail=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsTrail)     // 205
              + ",BOSinCMS=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mBOSinCMS) // 207
              + ",SuppOpt1=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mHasSupport1) // 209
              + ",Int_UserID=" + SBase.Utils.SQLSetIdStr(mInterfaceUserID) // 211
              + ",TentativeText=" + SBase.Utils.SQLString(mTentativeText, true) // 213
              + ",ResResponsibleText=" + SBase.Utils.SQLString(mResResponsibleText, true) // 215
              + ",ForceRateAsk=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceRateAsk) // 217
              + ",ActiveOutsInPOS=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mActiveOutsInPOS) // 219
              + ",PrintNotePad=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPrintNotePad) // 221
              + ",UseDebtors=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseDebtors) // 223
              + ",WlistAsQuotes=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWlistAsQuotes) // 225
              + ",DepositDateType=" + mDepositDateType.ToString() // 227
              + ",DepositAccType=" + mDepositAccType.ToString() // 229
              + ",DepositLessComm=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositLessComm) // 231
              + ",VenueSupport=" + SBase.Utils.SQLString(mVenueSupport, true) // 233
              + ",UseOLDDocs=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseOLDDocs) // 235
              + ",UseHTMLInvoices=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUseHTMLInvoices) // 237
              + ",CancellationPolicy=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CancellationPolicy, mCancellationPolicy, true) // 239
              + ",InvoiceMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.InvoiceMessage, mInvoiceMessage, true) // 241
              + ",ProFormaMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ProFormaMessage, mProFormaMessage, true) // 243
              + ",DepositMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.DepositMessage, mDepositMessage, true) // 245
              + ",WaitlistMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WaitlistMessage, mWaitlistMessage, true) // 247
              + ",QuotationMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.QuotationMessage, mQuotationMessage, true) // 249
              + ",InvoiceHeader=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.InvoiceHeader, mInvoiceHeader, true) // 251
              + ",ProFormaHeader=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ProFormaHeader, mProFormaHeader, true) // 253
              + ",DepositHeader=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.DepositHeader, mDepositHeader, true) // 255
              + ",WaitlistHeader=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WaitlistHeader, mWaitlistHeader, true) // 257
              + ",QuotationHeader=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.QuotationHeader, mQuotationHeader, true) // 259
              + ",InvoiceBanking=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceBanking) // 261
              + ",ProFormaBanking=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProFormaBanking) // 263
              + ",DepositBanking=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositBanking) // 265
              + ",WaitlistBanking=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWaitlistBanking) // 267
              + ",QuotationBanking=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mQuotationBanking) // 269
              + ",InvoiceCancel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceCancel) // 271
              + ",ProFormaCancel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProFormaCancel) // 273
              + ",DepositCancel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositCancel) // 275
              + ",WaitlistCancel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWaitlistCancel) // 277
              + ",QuotationCancel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mQuotationCancel) // 279
              + ",CheckOutWithoutInvoice=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowCheckOutWithoutInvoice) // 281
              + ",AllowSMSWebservice=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowSMSWebservice) // 283
              + ",InvoiceSummariseNonAcc=" + mInvoiceSummariseNonAcc.ToString() // 285
              + ",InvoiceDisplayAcc=" + mInvoiceDisplayAcc.ToString() // 287
              + ",WordTemplate=" + SBase.Utils.SQLSetIdStr(mWordTemplate) // 289
              + ",EnforceContactText1=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceContactText1) // 291
              + ",EnforceContactText2=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceContactText2) // 293
              + ",EnforceBussinessSource=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceBussinessSource) // 295
              + ",EnforceCarReg1=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceCarReg1) // 297
              + ",EnforceEmail=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceEmail) // 299
              + ",EnforceFax=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceFax) // 301
              + ",EnforceFname=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceFname) // 303
              + ",EnforceLname=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceLname) // 305
              + ",EnforceMobile=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceMobile) // 307
              + ",EnforceNationality=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceNationality) // 309
              + ",EnforceReason=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReason) // 311
              + ",EnforceReservationText1=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText1) // 313
              + ",EnforceReservationText2=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText2) // 315
              + ",EnforceReservationText3=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText3) // 317
              + ",EnforceReservationText4=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceReservationText4) // 319
              + ",EnforceType=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceType) // 321
              + ",EnforceVoucherNumber=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceVoucherNumber) // 323
              + ",EnforceTelNo=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceTelNo) // 325
              + ",InvoiceDisplayNonAcc=" + mInvoiceDisplayNonAcc.ToString() // 327
              + ",InvoiceDescAcc=" + SBase.Utils.SQLString(mInvoiceDescAcc, true) // 329
              + ",InvoiceDescNonAcc=" + SBase.Utils.SQLString(mInvoiceDescNonAcc, true) // 331
              + ",MaxGuests=" + SBase.Utils.SQLSetIdStr(mMaxGuests) // 333
        + ",InvoicePackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoicePackage) //335
        + ",ProFormaPackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProFormaPackage) //337
        + ",DepositPackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositPackage) //339
        + ",WaitlistPackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mWaitlistPackage) //341
        + ",QuotationPackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mQuotationPackage) //343
        ;
        // Resets the shared buffer before the location join, exactly as the INSERT branch does.
        // Both branches need to produce identical text for the same list, or a venue would read
        // differently after a first save and a later one.
        tmpStr = "";
        // Same join as the INSERT: each location followed by a comma.
        foreach (string item in mLocation) tmpStr = tmpStr + item + ",";
        // The trailing comma is removed only when the list was not empty, which avoids
        // Substring(0, -1).
        if (tmpStr.Length >= 1) tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
        // Location, then the descriptive web fields. WebDescriptionShort is read here from the
        // field mWebDescriptionShort, while the INSERT reads the name WebDescriptionShort; the
        // column is the same in both branches.
        sql = sql + ",Location=" + SBase.Utils.SQLString(tmpStr, false) +
          ",VenueType=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.VenueType, mVenueType, true)
          + ",SinglesFrom=" + mSinglesFrom.ToString(CultureInfo.InvariantCulture)
          + ",DormsFrom=" + mDormsFrom.ToString(CultureInfo.InvariantCulture)
          + ",SharingFrom=" + mSharingFrom.ToString(CultureInfo.InvariantCulture)
          + ",ChildPolicy=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ChildPolicy, mChildPolicy, true)
          + ",StarGrading=" + SBase.Utils.SQLSetIdStr(mStarGrading)
          + ",WebDescriptionShort=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebDescriptionShort, mWebDescriptionShort, true)
          + ",Attractions=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.Attractions, mAttractions, true)
          + ",EventsActivities=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.EventsActivities, mEventsActivities, true);
        // Clears the location text out of the shared buffer before the facilities join.
        tmpStr = "";
        // Joins facilities with commas, e.g. "Pool" and "Spa" give "Pool,Spa,".
        foreach (string item in mFacilitiesProvided) tmpStr = tmpStr + item + ",";
        // Trims the final comma when present; an empty list stays an empty string.
        if (tmpStr.Length >= 1) tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
        // Facilities, languages, directions, web cancellation policy, airport distance and airport
        // name, each written as a column=value pair with the same helpers the INSERT uses.
        sql = sql + ",FacilitiesProvided=" + SBase.Utils.SQLString(tmpStr, false) + ",LanguagesSpoken=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.LanguagesSpoken, mLanguagesSpoken, true)
          + ",Directions=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.Directions, mDirections, true)
          + ",WebCancellationPolicy=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebCancellationPolicy, mWebCancellationPolicy, true)
          + ",DistFromAirport=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.DistFromAirport, mDistFromAirport, true)
          + ",AirportName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AirportName, mAirportName, true);
        // Third and last reset of the shared buffer, for the external website list.
        tmpStr = "";
        // Joins the website entries exactly as in the INSERT branch.
        foreach (string item in mExtWebsites) tmpStr = tmpStr + item + ",";
        // Trims the final comma; an empty list is stored as an empty string.
        if (tmpStr.Length >= 1) tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
        // The rest of the SET list, ending in the WHERE clause. Several columns appear only here,
        // among them GOAText, eGuestText, POSRemoteResIP and POSRemoteResIPPort, ShowAvailability,
        // AllowPayLater, both gratuity flags, GoogleMapsPin, the invoice layout switches,
        // PreCheckInHTMLDocID, the two notify emails, SHDVerified and SHDVerifiedBy. A row created
        // by the INSERT gets these only on a later save with isNew false. The shared rules match
        // the INSERT: NULL for a non-positive gateway company ID, hand-quoted GUIDs and tokens,
        // and placeholders bound afterwards.
        sql = sql + ",ExtWebsites=" + SBase.Utils.SQLString(tmpStr, false) + ",Main_ImageID=" + SBase.Utils.SQLSetIdStr(mMainImageID)
          + ",Small_ImageID=" + SBase.Utils.SQLSetIdStr(mSmallImageID)
          + ",Rooms_ImageID=" + SBase.Utils.SQLSetIdStr(mRoomsImageID)
          + ",Facilities_ImageID=" + SBase.Utils.SQLSetIdStr(mFacilitiesImageID)
          + ",PrimaryTaxCode=" + mPrimaryTaxCode.ToString()
          + ",LongStayTaxCode=" + mLongStayTaxCode.ToString()
          + ",GDCCharacter=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.GDCCharacter, GDCCharacter, false)
          + ",InvoiceSummarisePackages=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackages)
          + ",InvoiceDisplayPayExp=" + mInvoiceDisplayPayExp.ToString()
          + ",InvoiceSummarisePayExp=" + mInvoiceSummarisePayExp.ToString()
          + ",RecordInternetPayments=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mRecordInternetPayments)
          + ",AllowCheckOutWithoutPayments=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowCheckOutWithBalance)
          + ",CMSTimeArrive=" + SBase.Utils.SQLString(mCMSTimeArrive.Trim(), false) + ",CMSTimeDepart=" + SBase.Utils.SQLString(mCMSTimeDepart.Trim(), false)
          + ",InvoiceDetailedConfAccDesc=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceDetailedAccConfDesc)
          + ",CMSStartMonday=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCMSStartMonday)
          + ",InvoiceFormat=" + SBase.Utils.SQLSetIdStr(mInvoiceFormat)
          + ",ForceTaxSelection=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceTaxSelection)
          + ",ShowSubTotals=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowSubTotals)
          + ",ShowCustomHeader=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowCustomHeader)
          + ",AutomateTransactionsAtDayEnd=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutomateTransactionsAtDayEnd)
          + ",GenerateAllDays=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mGenerateAllDays)
          + ",DepositAccomOnly=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDepositAccomOnly)
          + ",ConfDepositAccomConfOnly=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mConfDepositAccomConfOnly)
          + ",InvoiceSummarisePackagesByDay=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackagesByDay)
          + ",GenAccommFromRates=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mGenAccommFromRates)
          + ",ContactDatabaseServer=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ContactDatabaseServer, mContactDatabaseServer, true)
          + ",ContactDatabaseName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ContactDatabaseName, mContactDatabaseName, true)
          + ",AddressWorkAddress=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkAddress, mAddressWorkAddress, true)
          + ",AddressWorkCity=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkCity, mAddressWorkCity, true)
          + ",AddressWorkProv=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkProv, mAddressWorkProv, true)
          + ",AddressWorkCode=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressWorkCode, mAddressWorkCode, true)
          + ",AddressWorkCntryID=" + SBase.Utils.SQLSetIdStr(mAddressWorkCntryID)
          + ",AddressPostalAddress=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalAddress, mAddressPostalAddress, true)
          + ",AddressPostalCity=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalCity, mAddressPostalCity, true)
          + ",AddressPostalProv=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalProv, mAddressPostalProv, true)
          + ",AddressPostalCode=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AddressPostalCode, mAddressPostalCode, true)
          + ",AddressPostalCntryID=" + SBase.Utils.SQLSetIdStr(mAddressPostalCntryID)
          + ",CompanyRegNo=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CompanyRegNo, mCompanyRegNo, true)
          + ",VATRegNo=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.VATRegNo, mVATRegNo, true)
          + ",TelBusiness=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TelBusiness, mTelBusiness, true)
          + ",TelAfterHours=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TelAfterHours, mTelAfterHours, true)
          + ",TelFax=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TelFax, mTelFax, true)
          + ",EmailManager=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.EmailManager, mEmailManager, true)
          + ",WebSite=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebSite, mWebSite, true)
          + ",CCardTypeID=" + SBase.Utils.SQLSetIdStr(mCCardTypeID)
          + ",CCardNumber=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CCardNumber, mCCardNumber, true)
          + ",CCardHolderName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CCardHolderName, mCCardHolderName, true)
          + ",CCardCVVCode=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CCardCVVCode, mCCardCVVCode, true)
          + ",CCardExpMonth=" + SBase.Utils.SQLSetIdStr(mCCardExpMonth)
          + ",CCardExpYear=" + SBase.Utils.SQLSetIdStr(mCCardExpYear)
          + ",BankAccountTypeID=" + SBase.Utils.SQLSetIdStr(mBankAccountTypeID)
          + ",BankName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankName, mBankName, true)
          + ",BankBranchName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankBranchName, mBankBranchName, true)
          + ",BankBranchCode=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankBranchCode, mBankBranchCode, true)
          + ",BankAccountHolder=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankAccountHolder, mBankAccountHolder, true)
          + ",BankAccountNumber=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankAccountNumber, mBankAccountNumber, true)
          + ",BankSwiftCode=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BankSwiftCode, mBankSwiftCode, true)
          + ",AccountNumber=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AccountNumber, mAccountNumber, true)
          + ",CompanyName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CompanyName, mCompanyName, true)
          + ",MerchantNumber=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.MerchantNumber, mMerchantNumber, true)
          + ",EnforceOnlineModeOfTravel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineModeOfTravel)
          + ",EnforceOnlineBusinessSource=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineBusinessSource)
          + ",DefaultCountryID=" + SBase.Utils.SQLSetIdStr(mDefaultCountryID)
          + ",DefaultTitleID=" + SBase.Utils.SQLSetIdStr(mDefaultTitleID)
          + ",ProtectInvoices=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mProtectInvoices)
          + ",ForceCashupsBeforeDayEnd=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mForceCashupsBeforeDayEnd)
          + ",DayEndPaymentsByCaptureDate=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDayEndPaymentsByCaptureDate)
          + ",ShowSummary=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowSummary)
          + ",LevyHeading=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.LevyHeading, mLevyHeading, false)
          + ",SurveyActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mSurveyActive)
          + ",SurveyManualControl=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mSurveyManualControl)
          + ",EnforceOnCheckIn=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnCheckIn)
          + ",DrawStockFromMainStorage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDrawStockFromMainStorage)
          + ",BackupSetting=" + SBase.Utils.SQLSetIdStr(mVenueBackupSetting)
          + ",LastBackupDate=@LastBackupDate,EnforceProvinceState=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceProvinceState)
          + ",InvSummarisePackagesByReservation=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackagesByReservation)
          + ",InvoiceSummarisePOSTrans=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePOSTrans)
          + ",BirthdayMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BirthdayMessage, mBirthdayMessage, true) //199 
          + ",BirthdayEmailSubject=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.BirthdayEmailSubject, mBirthdayEmailSubject, true) //208
          + ",AnniversaryMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AnniversaryMessage, mAnniversaryMessage, true) //211
          + ",AnniversaryEmailSubject=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AnniversaryEmailSubject, mAnniversaryEmailSubject, true) //215
          + ",SmallRemarks=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mSmallRemarksBox) 
          + ",ConvertCustomDocsPDF=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mConvertCustomDocsPDF) 
          + ",Name=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.Name, mName, true) 
          + ",ManageByInvoiceControl=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mManageByInvoiceControl)
          + ",ZeroRatedTaxCode=" + mZeroRatedTaxCode.ToString()
          + ",StandardAccommodationTaxCode=" + mStandardAccommodationTaxCode.ToString()
          + ",BadDebtTaxCode=" + mBadDebtTaxCode.ToString()
          + ",AccountingSystemType=" + SBase.Utils.SQLSetIdStr(mAccountingSystem)
          + ",Pastel_Live=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mUsePastelLiveSystem)
          + ",PastelGLSupplierCode=" + SBase.Utils.SQLString(mPastelGLSupplierCode, true)
          + ",PastelGLSupplierDescription=" + SBase.Utils.SQLString(mPastelGLSupplierDescription, true)
          + ",PastelGLDepositCode=" + SBase.Utils.SQLString(mPastelGLDepositCode, true)
          + ",PastelGLDepositDescription=" + SBase.Utils.SQLString(mPastelGLDepositDescription, true)
          + ",PastelSupplierTaxID=" + SBase.Utils.SQLSetIdStr(mPastelSupplierTaxID)
          + ",PastelCompanyID=" + SBase.Utils.SQLSetIdStr(mPastelCompanyID)
          + ",AutomatedEmailMessage=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AutomatedEmailMessage, mAutomatedEmailMessage, true)
          + ",PastelExludeSuppliersGRVs=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPastelExludeSuppliersGRVs)
          + ",PostSummary=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPostSummary)
          + ",PayNowID=" + SBase.Utils.SQLSetIdStr(mPayNowID)
          + ",DisallowUpgrade=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDisallowUpgrade)
          + ",SageUserName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.SageUserName, mSageUserName, true)
          + ",SagePassword=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.SagePassword, mSagePassword, true)
          + ",PastelExcludePayments=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPastelExcludePayments)
          + ",PermitInHouseCheckedOutOnly=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPermitInHouseCheckedOutOnly)
          + ",IndemnityText=" + SBase.Utils.SQLString(mIndemnityText, true)
          + ",CMSAutomateAccomChg=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCMSAutomateAccomChg)
          + ",CMSAutomateConfChg=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mCMSAutomateConfChg)
          + ",RequestBackup=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mRequestBackup)
          + ",ActivateForeignCurrency=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mActivateForeignCurrency)
          + ",AlternativeCurrencyName=" + SBase.Utils.SQLString(mForeignCurrencyName, true)
          + ",FixCommission=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mFixCommission)
          + ",GOAText=" + SBase.Utils.SQLString(mGOAText, true)
          + ",GOSMsgCellNo=" + SBase.Utils.SQLString(mGOSMsgCellNo, true)
          + ",eGuestText=" + SBase.Utils.SQLString(mLordalia_eGuestText, true)
          + ",IgnoreDatesOnCheckInAppSearch=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mIgnoreDatesOnCheckInAppSearch)
          + ",ReplicateOptionsMaster=" + mReplicateOptionsMaster.ToString()
          + ",ReplicateOptionsSlave1=" + mReplicateOptionsSlave1.ToString()
          + ",ReplicateOptionsSlave2=" + mReplicateOptionsSlave2.ToString()
          + ",CancellationPolicyConference=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.CancellationPolicyConference, mCancellationPolicyConference, true)
          + ",AdminFirstName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AdminFirstName, mAdminFirstName, true)
          + ",AdminLastName=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AdminLastName, mAdminLastName, true)
          + ",WebCancellationPolicy2=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.WebCancellationPolicy2, mWebCancellationPolicy2, true)
          + ",PetsPolicy=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.PetsPolicy, mPetsPolicy, true)
          + ",ChildPolicy2=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.ChildPolicy2, mChildPolicy2, true)
          + ",GuestIdentification=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mGuestIdentification)
          + ",InformArrivalTime=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInformArrivalTime)
          + ",Renovation=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mRenovation)
          + ",PayBeforeStay=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPayBeforeStay)
          + ",SecurityDeposit=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mSecurityDeposit)
          + ",SecurityDepositAmount=" + mSecurityDepositAmount.ToString(CultureInfo.InvariantCulture)
          + ",AirportCode=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.AirportCode, mAirportCode, true)
          + ",TransportPrice=" + mTransportPrice.ToString(CultureInfo.InvariantCulture)
          + ",JourneyTime=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.JourneyTime, mJourneyTime, true)
          + ",TransportArranged=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mTransportArranged)
          + ",TransportType=" + Tables.SQLString(Tables.SdVenues.Database, Tables.SdVenues.TransportType, mTransportType, true)
          + ",TattooRestriction=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mTattooRestriction)
          + ",RenovationFrom=@RenovationFrom,RenovationTo=@RenovationTo,HasRestaurant=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mHasRestaurant)
          + ",BreakfastPrice=" + mBreakfastPrice.ToString(CultureInfo.InvariantCulture)
          + ",ReportServers=" + SBase.Utils.SQLString(mReportServers, true)
          + ",Conference_RateNameID=" + SBase.Utils.SQLSetIdStr(mDefaultConferenceRateNameID)
          + ",DefaultCMSCalenderView=" + SBase.Utils.SQLSetIdStr(mDefaultCMSCalenderView)
          + ",EnforceOnlineMobileNo=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineMobileNo)
          + ",EnforceOnlineTelNo=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineTelNo)
          + ",EnforceOnlineAddress=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineAddress)
          + ",EnforceOnlineNationality=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineNationality)
          + ",ShowOnlineMobileNo=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineMobileNo)
          + ",ShowOnlineTelNo=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineTelNo)
          + ",ShowOnlineAddress=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineAddress)
          + ",ShowOnlineNationality=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineNationality)
          + ",Scale_EAN_Code=" + SBase.Utils.SQLSetIdStr(mScaleEANCode)
          + ",ProformaFormat=" + SBase.Utils.SQLSetIdStr(mProformaFormat)
          + ",QuotationFormat=" + SBase.Utils.SQLSetIdStr(mQuotationFormat)
          + ",WaitlistFormat=" + SBase.Utils.SQLSetIdStr(mWaitlistFormat)
          + ",DepositFormat=" + SBase.Utils.SQLSetIdStr(mDepositFormat)
          + ",WordInvoiceTemplate=" + SBase.Utils.SQLSetIdStr(mWordInvoiceTemplate)
          + ",WordProformaTemplate=" + SBase.Utils.SQLSetIdStr(mWordProformaTemplate)
          + ",WordDepositTemplate=" + SBase.Utils.SQLSetIdStr(mWordDepositTemplate)
          + ",WordQuotationTemplate=" + SBase.Utils.SQLSetIdStr(mWordQuotationTemplate)
          + ",WordWaitlistTemplate=" + SBase.Utils.SQLSetIdStr(mWordWaitlistTemplate)
          + ",CalendarDisplay=" + SBase.Utils.SQLString(mCalendarDisplay, true)
          + ",ServerNo=" + SBase.Utils.SQLSetIdStr(mServerNo)
          + ",SingleGroupContact=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mSingleGroupContact)
          + ",PastelExpensesCode=" + SBase.Utils.SQLString(mPastelExpensesCode, true)
          + ",PermitActiveOutDayEnd=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPermitActiveOutDayEnd)
          + ",ForceDayEndDays=" + SBase.Utils.SQLSetIdStr(mForceDayEndDays)
          + ",PastelExpensesDescription=" + SBase.Utils.SQLString(mPastelExpensesDescription, true)
          + ",PastelCOSCode=" + SBase.Utils.SQLString(mPastelCOSCode, true)
          + ",PastelCOSDescription=" + SBase.Utils.SQLString(mPastelCOSDescription, true)
          + ",POSRemoteResIP=" + SBase.Utils.SQLString(mPOSRemoteRes.IPAddressString, true)
          + ",POSRemoteResPostCasualSales=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPOSRemoteRes.PostCasualSales)
          + ",PersonalInfoAuthText=" + SBase.Utils.SQLString(mPersonalInfoAuthText, true)
          + ",MarketingAuthText=" + SBase.Utils.SQLString(mMarketingAuthText, true)
          + ",InvoiceSummarisePackagesByPax=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceSummarisePackagesByPax)
          + ",AutoCancelReservations=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoCancelReservations)
          + ",BreakfastEndTime=" + SBase.Utils.SQLString(mBreakfastEndTime, false)
          + ",LunchEndTime=" + SBase.Utils.SQLString(mLunchEndTime, false)
          + ",DinnerStartTime=" + SBase.Utils.SQLString(mDinnerStartTime, false)
          + ",DinnerEndTime=" + SBase.Utils.SQLString(mDinnerEndTime, false)
          + ",PostSummaryTotals=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPostSummaryTotals)
          + ",PastelDebtorControlGuid='" + mPastelDebtorControlGuid.ToString()
          + "',PastelCashSaleGuid='" + mPastelCashSaleGuid.ToString()
          + "',PastelAccommodationTaxItemCode=" + SBase.Utils.SQLString(mPastelAccommodationTaxItemCode, true)
          + ",PastelSupplierItemGuid='" + mPastelSupplierItemGuid.ToString()
          + "',PastelCreateItemGuid='" + mPastelCreateItemGuid.ToString()
          + "',BookingComVenueName=" + SBase.Utils.SQLString(mBookingComVenueName, true)
          + ",SecurityDepositCollectMethod=" + SBase.Utils.SQLString(mSecurityDepositCollectMethod, true)
          + ",SecurityDepositCollectWhen=" + SBase.Utils.SQLString(mSecurityDepositCollectWhen, true)
          + ",SecurityDepositCollectNumDays=" + SBase.Utils.SQLSetIdStr(mSecurityDepositCollectNumDays)
          + ",SecurityDepositReturnMethod=" + SBase.Utils.SQLString(mSecurityDepositReturnMethod, true)
          + ",SecurityDepositReturnWhen=" + SBase.Utils.SQLString(mSecurityDepositReturnWhen, true)
          + ",EnforceOnlineIDPassport=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEnforceOnlineIDPassport)
          + ",ShowOnlineIDPassport=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineIDPassport)
          + ",PastelPayoutSuppAccountID=" + SBase.Utils.SQLSetIdStr(mPastelPayoutSuppAccountID)
          + ",ShowRatePDF=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(ShowRatePDF)
          + ",PayGateCompanyID=" + (PayGateCompanyID <= 0 ? "NULL" : PayGateCompanyID.ToString()) + ",PayGatePassword=" + SBase.Utils.SQLString(PayGatePassword, true)
          + ",SaveCancelAsNoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(SaveCancelAsNoShow)
          + ",ZapperMerchantID=" + SBase.Utils.SQLSetIDLongStr(ZapperMerchantID)
          + ",ZapperIP=" + SBase.Utils.SQLString(ZapperIP, true)
          + ",ZapperPort=" + SBase.Utils.SQLSetIdStr(ZapperPort)
          + ",ZapperToken='" + ZapperToken.ToString()
          + "',ZapperKey='" + ZapperKey.ToString()
          + "',ZapperCurrencyID=" + SBase.Utils.SQLSetIdStr(ZapperCurrencyID)
          + ",ZapperSiteID=" + SBase.Utils.SQLSetIDLongStr(ZapperSiteID)
          + ",AllocateSupervisorPaymentsToWaiter=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllocateSupervisorPaymentsToWaiter)
          + ",ReviewTotalScore=" + ReviewTotalScore.ToString(CultureInfo.InvariantCulture)
          + ",ReviewCleanScore=" + ReviewCleanScore.ToString(CultureInfo.InvariantCulture)
          + ",ReviewLocationScore=" + ReviewLocationScore.ToString(CultureInfo.InvariantCulture)
          + ",ReviewComfortScore=" + ReviewComfortScore.ToString(CultureInfo.InvariantCulture)
          + ",ReviewValueScore=" + ReviewValueScore.ToString(CultureInfo.InvariantCulture)
          + ",EmployeeDoNotify=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mEmployeeDoNotify)
          + ",EmployeeNotifyID=" + SBase.Utils.SQLSetIdStr(mEmployeeNotifyID)
          + ",AutoSendAccomConfirmation=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoSendAccomConfirmation)
          + ",AutoSendConfConfirmation=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoSendConfConfirmation)
          + ",AutoInvoiceBanking=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoInvoiceBanking)
          + ",AutoInvoicePackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoInvoicePackage)
          + ",AutoInvoiceCancel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAutoInvoiceCancel)
          + ",BookingcomMessage=" + SBase.Utils.SQLString(mBookingcomMessage, true)
          + ",ConfirmGuestDocumentID =" + SBase.Utils.SQLSetIdStr(mConfirmGuestDocumentID)
          + ",ConfirmCompanyDocumentID =" + SBase.Utils.SQLSetIdStr(mConfirmCompanyDocumentID)
          + ",ConfirmGroupGuestDocumentID =" + SBase.Utils.SQLSetIdStr(mConfirmGroupGuestDocumentID)
          + ",ConfirmGroupCompanyDocumentID =" + SBase.Utils.SQLSetIdStr(mConfirmGroupCompanyDocumentID)
          + ",DoAutoSendDocs =" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDoAutoSendDocs)
          + ",OnlineReservationText =" + SBase.Utils.SQLString(mOnlineReservationText, true)
          + ",ManualReservationText =" + SBase.Utils.SQLString(mManualReservationText, true)
          + ",ShowOnlineModeOfTravel=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineModeOfTravel)
          + ",ShowOnlineBusinessSource=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowOnlineBusinessSource)
          + ",CheckInEmailSubject =" + SBase.Utils.SQLString(mCheckInEmailSubject, true)
          + ",CheckInEmailSMSBody =" + SBase.Utils.SQLString(mCheckInEmailSMSBody, true)
          + ",CurrencyNumber=@CurrencyNumber,ForeignCurrencyID=@ForeignCurrencyID"
          + ",PreOrderProductsOnCheckInApp =" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mPreOrderProductsOnCheckInApp)
          + ",PreCheckInMessage =" + SBase.Utils.SQLString(mPreCheckInMessage, true)
          + ",EnforcePhotoMessage =" + SBase.Utils.SQLString(mEnforcePhotoMessage, true)
          + ",EnforceImageMessage =" + SBase.Utils.SQLString(mEnforceImageMessage, true)
          + ",PhotoButtonText =" + SBase.Utils.SQLString(mPhotoButtonText, true)
          + ",AttachPhotoButtonText =" + SBase.Utils.SQLString(mAttachPhotoButtonText, true)
          + ",AccountingCompanyName=" + SBase.Utils.SQLString(AccountingCompanyName, true)
          + ",EmployeeGroupDoNotify=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(EmployeeGroupDoNotify)
          + ",EmployeeNotifyGroupID=" + SBase.Utils.SQLSetIdStr(EmployeeNotifyGroupID)
          + ",ShowAvailability=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mShowAvailability)
          + ",AllowPayLater=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mAllowPayLater)
          + ",POSRemoteResIPPort=" + SBase.Utils.SQLSetIdStr(mPOSRemoteRes.IPPort)
          + ",ManagePOSGratuities=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mManagePOSGratuities)
          + ",ManageRESGratuities=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mManageRESGratuities) 
          + ",GoogleMapsPin=" + SBase.Utils.SQLString(mGoogleMapsPin, true) 
          + ",InvoiceStandardSummary=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceStandardSummary)
          + ",InvoiceArrivalDepartDateCheck=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceArrivalDepartDateCheck)
          + ",InvoiceRoomOption=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoiceRoomOption)
          + ",InvoicePerPerson=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoicePerPerson)
          + ",InvoicePerNight=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mInvoicePerNight)
          + ",EGuestMessage =" + SBase.Utils.SQLString(mEGuestMessage, true)
          + ",NightsBridgeBBID=" + SBase.Utils.SQLString(mNightsBridgeBBID, true)
          + ",PreCheckInHTMLDocID=" + SBase.Utils.SQLSetIdStr(mPreCheckInHTMLDocID)
          + ",AutomatedNotifyEmail1=" + SBase.Utils.SQLString(mAutomatedNotifyEmail1, true) 
          + ",AutomatedNotifyEmail2=" + SBase.Utils.SQLString(mAutomatedNotifyEmail2, true)
          + ",SHDVerified=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mSHDVerified)
          + ",SHDVerifiedBy=" + SBase.Utils.SQLString(mSHDVerifiedBy, true)
          + " WHERE VenueID=" + mVenueID.ToString();
      }
      // Everything that touches the database sits inside this try. A failure of the venue
      // statement, of parameter binding or of the invoice setup save is logged and rethrown below.
      // The two follow-up updates have their own empty catches, so their failures never reach this
      // handler.
      try {   // Save Venue
        // One handler serves the venue statement and both follow-up updates. The using block
        // disposes it once all three have run, or as soon as an exception leaves the block.
        using (IDatabase Database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler()) {
          // Creates the command from whichever branch ran. Each branch's text contains all six
          // placeholders, so the six parameters below are added in both cases.
          Database.CreateCommand(sql, null);
          // Only the date part is bound, so a stored time such as 14:30 becomes midnight of the
          // same day.
          Database.AddParameter("@LastBackupDate", DbType.DateTime, mLastBackupDate.Date, ParameterDirection.Input);
          // Renovation start, reduced to its date part like the backup date.
          Database.AddParameter("@RenovationFrom", DbType.DateTime, mRenovationFrom.Date, ParameterDirection.Input);
          // Renovation end, also reduced to its date part.
          Database.AddParameter("@RenovationTo", DbType.DateTime, mRenovationTo.Date, ParameterDirection.Input);
          // Bound in both branches. The same mCurrencyNumber drives the symbol lookup on the next
          // call, so the stored number and symbol always come from one value.
          Database.AddParameter("@CurrencyNumber", DbType.Int32, mCurrencyNumber, ParameterDirection.Input);
          // The symbol is not taken from a field. It is looked up from the currency cache by
          // mCurrencyNumber each time the venue is saved, and the result fills @CurrencySymbol.
          Database.AddParameter("@CurrencySymbol", DbType.Int32, SdlCache.CurrencyCodes.GetSymbol(mCurrencyNumber), ParameterDirection.Input);
          // Foreign currency ID, bound as an integer for the @ForeignCurrencyID placeholder in
          // either branch.
          Database.AddParameter("@ForeignCurrencyID", DbType.Int32, mForeignCurrencyID, ParameterDirection.Input);
          // ExecuteNonQuery returns the affected row count, so success means exactly one row. An
          // UPDATE whose VenueID matches nothing gives 0 and false without any exception. An
          // INSERT the database rejects throws instead, and the outer catch handles it.
          isOk = Database.ExecuteNonQuery() == 1;
          // The invoice setup is saved only after the venue row was written, so it is never stored
          // for a venue whose own save affected no row.
          if (isOk) {    // Save Config Info
            // Passes the same isNew flag on, so the setup is inserted or updated along with the
            // venue. An exception thrown from it reaches the outer catch and is rethrown with the
            // VenueID.
            mConfInvoiceSetup.Save(isNew);
          }
          // Runs whether or not the venue save succeeded. When ShareContactDatabase returns true,
          // the two contact labels are copied to the shared venues table named by SdlCache.
          if (ShareContactDatabase()) {
            // The empty catch means a failure of this copy is ignored. It changes neither the
            // result nor whether the account update below runs.
            try {
              // Sets ContactText1 and ContactText2 on every row of the shared table with a
              // positive VenueID, not only on this venue's row. Every venue sharing the contact
              // database therefore ends up with this venue's labels.
              sql = "UPDATE " + SdlCache.GetSharedTableName(Tables.SdVenues.Database) + " SET ContactText1 = " +
                                    SBase.Utils.SQLString(mContactText1, false) + ",ContactText2 = " +
                                    SBase.Utils.SQLString(mContactText2, false) + " WHERE VenueID > 0";
              // Reuses the same handler for a new command; no parameters are added for it.
              Database.CreateCommand(sql, null);
              // The affected row count is not checked, so zero rows changed is treated like
              // success.
              Database.ExecuteNonQuery();
            }
            catch { }
          }
          
          // Writes the venue name and account number onto the linked account row in the shared
          // accounts table, keyed by mAccountID. Like the contact copy, it runs even when the
          // venue save returned false, and the empty catch discards any error.
          try { // Update the account Number and the account name on the relevant tables (Full Sync support)
            // Column and key names come from the Tables.SdAccounts descriptors. The two values are
            // parameters, while mAccountID is appended as text. If mAccountID matches no row,
            // nothing changes and no error is raised.
            sql = "UPDATE " + SdlCache.GetSharedTableName(Tables.SdAccounts.Database) + " SET " + Tables.SdAccounts.Name +
                  " = @Name," + Tables.SdAccounts.AccountNumber + " = @AccountNumber WHERE " + Tables.SdAccounts.pkeyid +
                  " = " + mAccountID.ToString();
            // Starts the account command on the same handler, after the contact copy has run or
            // failed.
            Database.CreateCommand(sql, null);
            // The parameter name is "@" plus the descriptor text, while the statement uses the
            // literal @Name. The two match only while that descriptor's text is exactly Name.
            Database.AddParameter("@" + Tables.SdAccounts.Name, DbType.String, Tables.SQLStringParm(Tables.SdAccounts.Database, Tables.SdAccounts.Name, mName, false), ParameterDirection.Input);
            // Same naming rule for the account number: "@" plus the descriptor text has to equal
            // the literal @AccountNumber in the statement.
            Database.AddParameter("@" + Tables.SdAccounts.AccountNumber, DbType.String, SBase.Utils.SQLStringPar(mAccountNumber, true), ParameterDirection.Input);
            // Row count ignored here as well, as with the contact-label copy.
            Database.ExecuteNonQuery();
          }
          catch { }
        }
        // Replaces the cache only when it is already populated; when ActiveVenue is null, it stays
        // null. The assignment applies to whichever venue is cached, whatever its VenueID. It also
        // happens regardless of isOk, because it runs after the using block whenever no exception
        // escaped.
        if (SdlCache.ActiveVenue != null) SdlCache.ActiveVenue = this; // Refresh the local cache if it exists
      }
      catch (Exception ex) {
        // Logs the original exception before wrapping it, so the log keeps the first failure even
        // if the caller discards the wrapper.
        SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
        // Rethrows with the VenueID in the message and the original exception as InnerException.
        // For an insert, mVenueID already holds the new key at this point, so the message names
        // the venue being created.
        throw new Exception("Could not save Venue information for VenueID=" + mVenueID.ToString(), ex);
      }
      // False when a new venue had a non-positive ID or the venue statement changed a number of
      // rows other than one. Otherwise true, even if the contact-label copy or the account update
      // failed silently.
      return isOk;
    }

  }
}
