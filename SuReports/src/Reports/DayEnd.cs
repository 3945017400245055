/*
 * Day-end and ledger reports, each returning the DataTable of one ReportQuery.Run query over
 * SdTransactions, with the arguments filled in for {0}, {1} and so on. Every query except
 * doDayEnd's detailed list leaves out rows with Cancel_TransactionID set. Only
 * ManagementByDepartmentNew keeps state: its constructor fixes the recon range and the column that
 * GetViewer reads.
 */
using System;
using System.Data;
using BelraBex;

namespace SuReports.Day_End
{
    public class ManagementByDepartmentNew
    {
        /// <summary>
        /// The first and last recon ids; BETWEEN takes both ends, so 5 to 7 covers recons 5, 6 and
        /// 7.
        /// </summary>
        private readonly int mFromReconID;
        private readonly int mToReconID;
        /// <summary>
        /// Chooses between the InHouse_DayEnd column and the Debtors_DayEnd column.
        /// </summary>
        private readonly bool mIsDayEnd;

        public ManagementByDepartmentNew(int pFromReconID, int pToReconID, bool pIsDayEnd)
        {
            mFromReconID = pFromReconID;
            mToReconID = pToReconID;
            mIsDayEnd = pIsDayEnd;
        }

        /// <summary>The charges of the day-ends (or the debtors' day-ends) from one recon to another, summed per department.</summary>
        public DataTable GetViewer()
        {
            string recon = mIsDayEnd ? "t.InHouse_DayEnd" : "t.Debtors_DayEnd";
            // The inner joins to product and product type drop rows with no product, such as
            // payments. The left join to departments keeps types with no department; those rows
            // group under a null name, and COALESCE shows it as ''.
            return ReportQuery.Run("SELECT COALESCE(d.Name,'') AS Department, COUNT(*) AS Transactions, SUM(t.Amount) AS Amount, SUM(t.Tax1) AS Tax" +
                                   " FROM SdTransactions t JOIN SdProducts p ON p.ProductID=t.ProductID JOIN SdProductTypes pt ON pt.ProductTypeID=p.ProductTypeID" +
                                   " LEFT JOIN SdDepartments d ON d.DepartmentID=pt.DepartmentID WHERE t.Cancel_TransactionID IS NULL AND " + recon + " BETWEEN {0} AND {1}" +
                                   " GROUP BY d.Name ORDER BY d.Name", mFromReconID, mToReconID);
        }
    }

    public class ManagementSummary
    {
        /// <summary>The day-end's totals of charges, levies, expenses and payments, with the day-end's date.</summary>
        public DataTable GetManagementBySummaryReport(string pReconID)
        {
            // The first matching WHEN wins, so a row with both a payment type and a levy counts as
            // Payments. The left join keeps transactions whose recon row is missing, with a null
            // ReconDate. Convert.ToInt32 throws on text that is not a number.
            return ReportQuery.Run("SELECT r.ReconDate, CASE WHEN t.PaymentTypeID IS NOT NULL THEN 'Payments' WHEN t.LevyID IS NOT NULL THEN 'Levies'" +
                                   " WHEN t.ExpenseTypeID IS NOT NULL THEN 'Expenses' ELSE 'Charges' END AS Category, COUNT(*) AS Transactions, SUM(t.Amount) AS Amount, SUM(t.Tax1) AS Tax" +
                                   " FROM SdTransactions t LEFT JOIN SdDayEndRecons r ON r.ReconID=t.InHouse_DayEnd WHERE t.Cancel_TransactionID IS NULL AND t.InHouse_DayEnd={0}" +
                                   " GROUP BY r.ReconDate, Category ORDER BY Category", Convert.ToInt32(pReconID));
        }
    }

    public class DayEnd
    {
        /// <summary>The day-end's transactions, or their totals per product type and payment type.</summary>
        public DataTable doDayEnd(int pReconID, bool pSummarised)
        {
            // The detailed list returns every transaction of the recon in id order.
            if (!pSummarised)
                return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + " FROM SdTransactions t WHERE t.InHouse_DayEnd={0} ORDER BY t.TransactionID", pReconID);
            // The name is the product type's, else the payment type's, else 'Other', and the
            // grouping uses that same expression, so each payment type forms its own row.
            return ReportQuery.Run("SELECT COALESCE(pt.Name, pay.Name, 'Other') AS Name, COUNT(*) AS Transactions, SUM(t.Amount) AS Amount, SUM(t.Tax1) AS Tax" +
                                   " FROM SdTransactions t LEFT JOIN SdProducts p ON p.ProductID=t.ProductID LEFT JOIN SdProductTypes pt ON pt.ProductTypeID=p.ProductTypeID" +
                                   " LEFT JOIN SdPaymentTypes pay ON pay.PaymentTypeID=t.PaymentTypeID WHERE t.Cancel_TransactionID IS NULL AND t.InHouse_DayEnd={0}" +
                                   " GROUP BY COALESCE(pt.Name, pay.Name, 'Other') ORDER BY Name", pReconID);
        }
    }

    public class DepositLedger
    {
        /// <summary>Per reservation arriving after the ledger date, the payments it had received by then.</summary>
        public DataTable doDepositLedgerPrint(DayEndAnalysisClass.DepositLedgerPrintingData pData)
        {
            // The ledger date is the one value for both tests: the reservation arrives after it,
            // and the payment was created on or before it. Deposits is the negated sum of those
            // payments' amounts. Only reservations with at least one such payment appear.
            return ReportQuery.Run("SELECT r.ReservationID, " + SdlDB.FullNameSql("c") + " AS Guest, r.DateArrival, -SUM(t.Amount) AS Deposits" +
                                   " FROM SdReservations r JOIN SdTransactions t ON t.ReservationID=r.ReservationID LEFT JOIN SdContacts c ON c.ContactID=r.ContactID" +
                                   " WHERE r.IsActive=1 AND r.DateArrival>{0} AND t.PaymentTypeID IS NOT NULL AND t.Cancel_TransactionID IS NULL AND t.DateCreated<={0}" +
                                   " GROUP BY r.ReservationID, Guest, r.DateArrival ORDER BY r.DateArrival, r.ReservationID", pData.LedgerDate.ToEndOfDay());
        }
    }

    public class DebtorsLedger
    {
        /// <summary>Per account, the balance of its transactions up to the ledger date.</summary>
        public DataTable doDebtorLedgerPrint(DayEndAnalysisClass.DebtorLedgerPrintingData pData)
        {
            // An AccountID of 0 or less makes the last test true for every account. The inner join
            // lists only accounts that have transactions up to the date.
            return ReportQuery.Run("SELECT a.AccountID, a.Name, SUM(t.Amount) AS Balance FROM SdAccounts a JOIN SdTransactions t ON t.AccountID=a.AccountID" +
                                   " WHERE t.Cancel_TransactionID IS NULL AND t.DateEffective<={0} AND ({1}<=0 OR a.AccountID={1})" +
                                   " GROUP BY a.AccountID, a.Name ORDER BY a.Name", pData.LedgerDate.ToEndOfDay(), pData.AccountID);
        }
    }

    public class GuestLedger
    {
        /// <summary>Per reservation, the balance of its guest's transactions (not those on an account) up to the ledger date.</summary>
        public DataTable doGuestLedgerPrint(DayEndAnalysisClass.GuestLedgerPrintingData pData)
        {
            // When IncludeZeroBalances is true, the HAVING keeps every reservation; otherwise only
            // those whose sum is not zero remain. Rows with an AccountID are left out, so charges
            // posted to an account do not count toward the guest's balance.
            return ReportQuery.Run("SELECT r.ReservationID, " + SdlDB.FullNameSql("c") + " AS Guest, r.DateArrival, r.DateDepart, SUM(t.Amount) AS Balance" +
                                   " FROM SdReservations r JOIN SdTransactions t ON t.ReservationID=r.ReservationID LEFT JOIN SdContacts c ON c.ContactID=r.ContactID" +
                                   " WHERE t.AccountID IS NULL AND t.Cancel_TransactionID IS NULL AND t.DateEffective<={0}" +
                                   " GROUP BY r.ReservationID, Guest, r.DateArrival, r.DateDepart HAVING {1} OR SUM(t.Amount)<>0 ORDER BY r.ReservationID",
                                   pData.LedgerDate.ToEndOfDay(), pData.IncludeZeroBalances);
        }
    }
}
