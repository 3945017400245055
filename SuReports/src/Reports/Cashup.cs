using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelraBex;

namespace SuReports.Cashup
{
    // A cashup's payments are the transactions with a payment type that carry its CashUpNumber; a checked one has been counted.

    public class CashupSummary
    {
        /// <summary>The user's payments in the cashup summed per payment type, with who printed the report.</summary>
        public DataTable GetCashupSummaryReport(int pUserID, int pCashUpID, bool pExcludeChecked, int pActiveUserID)
        {
            // The amount is negated, so a payment stored as -250 reports as 250. The inner join on
            // payment types leaves out transactions without one. When pExcludeChecked is false the
            // NOT(...) test always passes; when true, counted payments drop out. PrintedBy repeats
            // the active user's display name on every row.
            return ReportQuery.Run("SELECT pay.Name AS PaymentType, COUNT(*) AS Payments, -SUM(t.Amount) AS Amount, {3} AS PrintedBy" +
                                   " FROM SdTransactions t JOIN SdPaymentTypes pay ON pay.PaymentTypeID=t.PaymentTypeID" +
                                   " WHERE t.CashUpNumber={1} AND t.UserID={0} AND t.Cancel_TransactionID IS NULL AND NOT ({2} AND t.Checked=1)" +
                                   " GROUP BY pay.Name ORDER BY pay.Name", pUserID, pCashUpID, pExcludeChecked, SdlCache.DisplayName(pActiveUserID));
        }
    }

    public class CashupDetailed
    {
        /// <summary>The user's payments in the cashup, one by one.</summary>
        public DataTable GetCashupDetailedReport(int pUserID, int pCashUpID, bool pExcludeChecked)
        {
            // Same filters as the summary, but one row per payment in transaction order, with
            // Checked shown so counted ones stand out.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + ", pay.Name AS PaymentType, t.Checked FROM SdTransactions t JOIN SdPaymentTypes pay ON pay.PaymentTypeID=t.PaymentTypeID" +
                                   " WHERE t.CashUpNumber={1} AND t.UserID={0} AND t.Cancel_TransactionID IS NULL AND NOT ({2} AND t.Checked=1) ORDER BY t.TransactionID",
                                   pUserID, pCashUpID, pExcludeChecked);
        }
    }

    public class CashupConsolidated
    {
        /// <summary>The payments of every user's cashup on the day of the given cashup, per user and payment type, with who printed the report.</summary>
        public DataTable GetCashupConsolidatedReport(int pUserID, int pCashUpID, bool pExcludeChecked)
        {
            // pUserID only names who printed the report. The day comes from the given cashup's
            // date, so every user's cashups on that day are included. If pCashUpID matches no
            // cashup, the subquery gives NULL and no rows come back.
            return ReportQuery.Run("SELECT c.CashUpID, c.UserID, pay.Name AS PaymentType, COUNT(*) AS Payments, -SUM(t.Amount) AS Amount, {2} AS PrintedBy" +
                                   " FROM SdCashups c JOIN SdTransactions t ON t.CashUpNumber=c.CashUpID JOIN SdPaymentTypes pay ON pay.PaymentTypeID=t.PaymentTypeID" +
                                   " WHERE DATE(c.CashupDate)=(SELECT DATE(CashupDate) FROM SdCashups WHERE CashUpID={0}) AND t.Cancel_TransactionID IS NULL AND NOT ({1} AND t.Checked=1)" +
                                   " GROUP BY c.CashUpID, c.UserID, pay.Name ORDER BY c.UserID, pay.Name", pCashUpID, pExcludeChecked, SdlCache.DisplayName(pUserID));
        }
    }

    public class CashupManagementSummaryReport
    {
        /// <summary>Per listed user, the payments of the user's cashups of the day.</summary>
        public DataTable GetCashupManagementSummaryReport(List<CashupManagement.ManagementUsersData> pCashupList, DateTime pCashupDate)
        {
            // The left joins keep every listed user, even one with no cashup that day; that user
            // gets 0 payments and, through COALESCE, an amount of 0. The payment and cancel tests
            // sit in the join, not the WHERE, so they cannot drop a user's row. DefaultIfEmpty(-1)
            // means In never gets an empty list.
            return ReportQuery.Run("SELECT u.UserID, " + SdlDB.FullNameSql("u") + " AS UserName, COUNT(t.TransactionID) AS Payments, COALESCE(-SUM(t.Amount),0) AS Amount" +
                                   " FROM SdUsers u LEFT JOIN SdCashups c ON c.UserID=u.UserID AND DATE(c.CashupDate)=DATE({0})" +
                                   " LEFT JOIN SdTransactions t ON t.CashUpNumber=c.CashUpID AND t.PaymentTypeID IS NOT NULL AND t.Cancel_TransactionID IS NULL" +
                                   " WHERE " + ReportQuery.In("u.UserID", pCashupList.Select(u => u.UserID).DefaultIfEmpty(-1).ToList()) + " GROUP BY u.UserID, UserName ORDER BY u.UserID", pCashupDate);
        }
    }
}
