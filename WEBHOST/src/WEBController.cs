#region Usings
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using BelraBex;
using SuReports.Transactions;
using SuReports.Day_End;
using SuReports.Cashup;
using SuReports.Other;
using WEBHOST.Attributes;
#endregion

namespace WEBHOST
{
    /// <summary>
    /// Every action in this controller carries ReloadCacheActionFilter. With the single "{action}"
    /// route, a method's name is its URL, so renaming one changes the address clients call.
    /// </summary>
    [ReloadCacheActionFilter]
    public class WEBController : ApiController
    {
        /// <summary>
        /// Gets reversed transactions based on the dates given
        /// </summary>
        [HttpGet]
        public object GetReversedTransactionsReport(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                // The range applies to when the reversal was made.
                return new ReversedTransactions().GetReversedTransactionsReport(pStartDate, pEndDate);
            }
            catch (Exception pE)
            {
                // The exception is logged with LogType.Error and thrown again, so the caller still
                // gets a failure. Every action here follows this pattern.
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the information for the InHouse Reservation Report
        /// </summary>
        [HttpGet]
        public object GetInhouseReservationsReport(DateTime pStartDate)
        {
            try
            {
                return new InHouseReservation().InHouseReport(pStartDate);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data used for the TransactionReport
        /// </summary>
        /// <param name="pStartDate">Transaction Log Report Start Date time</param>
        /// <param name="pEndDate">Transaction Log Report End Date time</param>
        /// <param name="pAccountID">Transaction LOg Report AccountID</param>
        /// <returns>Data used for the report</returns>
        [HttpGet]
        public object GetTransactionLogReport(DateTime pStartDate, DateTime pEndDate, int pAccountID)
        {
            try
            {
                // A pAccountID of zero or less reports every account.
                return new TransactionsLog().GetTransactionLogReport(pStartDate, pEndDate, pAccountID);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets information used for the PostedToReservationReport
        /// </summary>
        /// <param name="pStartDate">Report start date</param>
        /// <param name="pEndDate">Report end date</param>
        /// <param name="pUserID">User for report</param>
        [HttpGet]
        public object GetPostedToReservationReport(DateTime pStartDate, DateTime pEndDate, int pUserID)
        {
            try
            {
                // A pUserID of zero or less reports every user, and only rows with a reservation
                // are returned.
                return new PostedToReservations().GetPostedToReservationReport(pStartDate, pEndDate, pUserID);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets information used for the PostedToAccountsReport
        /// </summary>
        /// <param name="pStartDate">Report start date</param>
        /// <param name="pEndDate">Report end date</param>
        /// <param name="pUserID">User for report</param>
        [HttpGet]
        public object GetPostedToAccountsReport(DateTime pStartDate, DateTime pEndDate, int pUserID)
        {
            try
            {
                // A pUserID of zero or less reports every user, and only rows with an account are
                // returned.
                return new PostedToAccounts().GetPostedToAccountsReport(pStartDate, pEndDate, pUserID);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets Casual Sales report
        /// </summary>
        /// <param name="pStartDate">Start date</param>
        /// <param name="pEndDate">End date</param>
        /// <returns>Data for report</returns>
        [HttpGet]
        public object GetCasualSalesReport(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return new CasualSales().GetCasualSalesReport(pStartDate, pEndDate);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets info for the Summarised By Product Type report
        /// </summary>
        /// <param name="pStartDate">Start Date</param>
        /// <param name="pEndDate">End Date</param>
        /// <param name="pMainCategory">Main Category</param>
        /// <returns>Data used for the report</returns>
        [HttpGet]
        public object GetSummarisedByProdTypeReport(DateTime pStartDate, DateTime pEndDate, bool pMainCategory)
        {
            try
            {
                // pMainCategory true groups by main category, and false groups by product type
                // name. Cancelled charges are left out.
                return new SummarisedByProdType().GetSummarisedByProdTypeReport(pStartDate, pEndDate, pMainCategory);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets report data for the Summarised by Product report
        /// </summary>
        /// <param name="pStartDate">Start date</param>
        /// <param name="pEndDate">End date</param>
        /// <returns>Data used for the report</returns>
        [HttpGet]
        public object GetSummarisedByProductReport(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                // Cancelled charges are left out, and the range applies to DateEffective.
                return new SummarisedByProduct().GetSummarisedByProductReport(pStartDate, pEndDate);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data for the PerDayProdTypeReport
        /// </summary>
        /// <param name="pStartDate">Report start date</param>
        /// <param name="pEndDate">Report end date</param>
        /// <param name="pIncludeInActive">Include In-active Products</param>
        [HttpGet]
        public object GetPerDayProdTypeReport(DateTime pStartDate, DateTime pEndDate, bool pIncludeInActive, bool pMainCategory)
        {
            try
            {
                // With pIncludeInActive false, only active product types are summed.
                return new ByProductTypePerDay().GetPerDayProdTypeReport(pStartDate, pEndDate, pIncludeInActive, pMainCategory);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets data for the UserSelectedReport
        /// </summary>
        /// <param name="pStartDate">Report start date</param>
        /// <param name="pEndDate">Report end date</param>
        /// <param name="pUserInfo">User selected data</param>
        /// <returns>Data used for the report</returns>
        [HttpPost]
        public object GetUsersSelectedReport(DateTime pStartDate, DateTime pEndDate, UserSelected.UserSelectedStruct pUserInfo)
        {
            try
            {
                // Web API binds the complex pUserInfo from the request body and the dates from the
                // URI. Missing or empty id lists select all.
                return new UserSelected().GetUsersSelectedReport(pStartDate, pEndDate, pUserInfo);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data for the Manage By Department Report
        /// </summary>
        /// <param name="pFromReconID">First Recon ID</param>
        /// <param name="pToReconID">Last Recon ID</param>
        /// <param name="pIsDayEnd">Day End report</param>
        /// <returns>Report viewer data</returns>
        [HttpPost]
        public object GetManageByDepartmentReportDayEnd(int pFromReconID, int pToReconID, bool pIsDayEnd)
        {
            try
            {
                return new ManagementByDepartmentNew(pFromReconID, pToReconID, pIsDayEnd).GetViewer();
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data for the ManagementBySummaryReport
        /// </summary>
        /// <param name="pReconID">Recon ID selected</param>
        /// <returns>Data used for the report</returns>
        [HttpGet]
        public object GenerateManagementBySummaryReport(string pReconID)
        {
            try
            {
                // pReconID is passed on as text, unconverted.
                return new ManagementSummary().GetManagementBySummaryReport(pReconID);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Get data for a DayEnd report
        /// </summary>
        /// <param name="pReconID">Recon id used</param>
        /// <param name="pSummarised">Get Summarised report</param>
        /// <returns>Data for the report</returns>
        [HttpPost]
        public object GenerateDayEndReport(string pReconID, bool pSummarised)
        {
            try
            {
                // Convert.ToInt32 gives 0 for null and throws on non-numeric or out-of-range text.
                // That throw is logged and rethrown below.
                return new DayEnd().doDayEnd(Convert.ToInt32(pReconID), pSummarised);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Generates Deposit Report
        /// </summary>
        /// <param name="pDepositLedgerPrintingData">Deposit Ledger printing data</param>
        [HttpPost]
        public object DepositLedgerPrintReportClick(BelraBex.DayEndAnalysisClass.DepositLedgerPrintingData pDepositLedgerPrintingData)
        {
            try
            {
                // The printing data is bound from the request body.
                return new DepositLedger().doDepositLedgerPrint(pDepositLedgerPrintingData);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Generates Debtor Ledger Report
        /// </summary>
        /// <param name="pDebtorLedgerPrintingData">Debtor Ledger printing data</param>
        [HttpPost]
        public object DebtorLedgerPrintReportClick(BelraBex.DayEndAnalysisClass.DebtorLedgerPrintingData pDebtorLedgerPrintingData)
        {
            try
            {
                // The printing data is bound from the request body.
                return new DebtorsLedger().doDebtorLedgerPrint(pDebtorLedgerPrintingData);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Generates Guest Ledger Report
        /// </summary>
        /// <param name="pGuestLedgerPrintingData">Guest Ledger printing data</param>
        [HttpPost]
        public object GuestLedgerPrintReportClick(BelraBex.DayEndAnalysisClass.GuestLedgerPrintingData pGuestLedgerPrintingData)
        {
            try
            {
                // The printing data is bound from the request body.
                return new GuestLedger().doGuestLedgerPrint(pGuestLedgerPrintingData);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data used for the CashupSummary report
        /// </summary>
        /// <param name="pUserID">User ID</param>
        /// <param name="pCashUpID">CashupID</param>
        /// <returns>Data for the summary report</returns>
        [HttpGet]
        public object GetCashupSummaryReport(int pUserID, int pCashUpID, bool pExcludeChecked, int pActiveUserID)
        {
            try
            {
                // pActiveUserID is passed separately from pUserID, and both go on unchanged.
                return new CashupSummary().GetCashupSummaryReport(pUserID, pCashUpID, pExcludeChecked, pActiveUserID);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data for the Cashup Detailed report
        /// </summary>
        /// <param name="pUserID">Active User ID</param>
        /// <param name="pCashUpID">Active Cashup ID</param>
        /// <param name="pExcludeChecked">Exclude Checked</param>
        [HttpGet]
        public object GetCashupDetailedReport(int pUserID, int pCashUpID, bool pExcludeChecked)
        {
            try
            {
                return new CashupDetailed().GetCashupDetailedReport(pUserID, pCashUpID, pExcludeChecked);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data for the CashupConsolidatedReport
        /// </summary>
        /// <param name="pUserID">Active User ID</param>
        /// <param name="pCashUpID">Cashup ID</param>
        /// <param name="pExcludeChecked">Exclude Checked</param>
        /// <returns>Data for the report</returns>
        [HttpGet]
        public object GetCashupConsolidatedReport(int pUserID, int pCashUpID, bool pExcludeChecked)
        {
            try
            {
                return new CashupConsolidated().GetCashupConsolidatedReport(pUserID, pCashUpID, pExcludeChecked);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data used for the CashupManagement Summary report
        /// </summary>
        /// <param name="pCashupList">Cashup List of Data</param>
        /// <param name="pCashupDate">Date of the cashup</param>
        /// <returns>Data for the CashupManagementSummary Report</returns>
        [HttpPost]
        public object GetCashupManagementSummaryReport(List<BelraBex.CashupManagement.ManagementUsersData> pCashupList, DateTime pCashupDate)
        {
            try
            {
                // The list is bound from the request body and the date from the URI.
                return new CashupManagementSummaryReport().GetCashupManagementSummaryReport(pCashupList, pCashupDate);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets the data for the Employee Settings Report
        /// </summary>
        /// <param name="pUserID">User selected</param>
        /// <param name="pSecurities">Securities Selected</param>
        /// <returns>Data used for the report</returns>
        [HttpPost]
        public object GenerateEmployeeSettingsReport(int pUserID, List<int> pSecurities)
        {
            try
            {
                // pSecurities is bound from the request body and pUserID from the URI.
                return new EmployeeSettingsReport().GetEmployeeReport(pUserID, pSecurities);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all stand alone POS Terminals
        /// </summary>
        /// <returns>List of POS Terminals</returns>
        [HttpGet]
        public List<POSTerminal> GetPOSTerminals()
        {
            try
            {
                return BelraBex.StandalonePOS.GetPOSTerminals();
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all POS Categories
        /// </summary>
        /// <returns>List of Categories</returns>
        [HttpGet]
        public List<POSCategory> GetPOSCategories(int pPOSTerminalID)
        {
            try
            {
                // Only the categories of the given terminal are returned.
                return BelraBex.StandalonePOS.GetPOSCategories(pPOSTerminalID);
            }
            catch(Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all POS Sub Categories
        /// </summary>
        [HttpGet]
        public List<POSSubCategory> GetPOSSubCategories()
        {
            try
            {
                return BelraBex.StandalonePOS.GetPOSSubCategories();
            }
            catch(Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all POS Products
        /// </summary>
        [HttpGet]
        public List<POSProduct> GetPOSProducts()
        {
            try
            {
                return BelraBex.StandalonePOS.GetPOSProducts();
            }
            catch(Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all POS Modifiers
        /// </summary>
        [HttpGet]
        public List<POSModifier> GetPOSModifiers()
        {
            try
            {
                return BelraBex.StandalonePOS.GetPOSModifiers();
            }
            catch(Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all POS Users
        /// </summary>
        [HttpGet]
        public List<StandalonePOS.User> GetPOSUsers()
        {
            try
            {
                return StandalonePOS.Users.LoadAll();
            }
            catch(Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all the tables for POS
        /// </summary>
        /// <returns>List of POS Tables</returns>
        [HttpGet]
        public List<StandalonePOS.Table> GetPOSTables(bool pShowClosed, int pActiveUserID)
        {
            try
            {
                // pShowClosed and pActiveUserID are passed on as given.
                return StandalonePOS.Tables.LoadAll(pShowClosed, pActiveUserID);
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
        /// <summary>
        /// Gets all POS rates
        /// </summary>
        /// <returns>List of Rates</returns>
        [HttpGet]
        public List<StandalonePOS.RateName> GetPOSRates()
        {
            try
            {
                return StandalonePOS.Rates.LoadAll();
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
                throw pE;
            }
        }
    }
}
