using System;
using System.Collections.Generic;
using System.Data;
using BelraBex;

namespace SuReports.Transactions
{
    public class ReversedTransactions
    {
        /// <summary>The transactions whose reversal was made in the range, with when, by whom and why.</summary>
        public DataTable GetReversedTransactionsReport(DateTime pStartDate, DateTime pEndDate)
        {
            // The reversal r is the row whose Cancel_TransactionID points at the original t, and
            // only a reversal with a higher id than the original counts. The date range applies to
            // the reversal's date, not the original's.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + ", r.TransactionID AS ReversalID, r.DateCreated AS DateReversed, r.Change_UserID AS ReversedByUserID, r.ChangeReason" +
                                   " FROM SdTransactions r JOIN SdTransactions t ON t.TransactionID=r.Cancel_TransactionID AND r.TransactionID>t.TransactionID" +
                                   " WHERE r.DateCreated BETWEEN {0} AND {1} ORDER BY r.DateCreated", pStartDate, pEndDate.ToEndOfDay());
        }
    }

    public class TransactionsLog
    {
        /// <summary>The transactions made in the range; of the account only when one is given.</summary>
        public DataTable GetTransactionLogReport(DateTime pStartDate, DateTime pEndDate, int pAccountID)
        {
            // A zero or negative account id makes the first half true, so every account is listed.
            // The same int fills both uses of {2}.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + " FROM SdTransactions t WHERE t.DateCreated BETWEEN {0} AND {1} AND ({2}<=0 OR t.AccountID={2}) ORDER BY t.TransactionID",
                                   pStartDate, pEndDate.ToEndOfDay(), pAccountID);
        }
    }

    public class PostedToReservations
    {
        /// <summary>The transactions the user posted to reservations in the range (every user's when none is given).</summary>
        public DataTable GetPostedToReservationReport(DateTime pStartDate, DateTime pEndDate, int pUserID)
        {
            // Only rows with a reservation are kept. A user id of zero or less lists every user's
            // postings.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + " FROM SdTransactions t WHERE t.ReservationID IS NOT NULL AND t.DateCreated BETWEEN {0} AND {1}" +
                                   " AND ({2}<=0 OR t.UserID={2}) ORDER BY t.TransactionID", pStartDate, pEndDate.ToEndOfDay(), pUserID);
        }
    }

    public class PostedToAccounts
    {
        /// <summary>The transactions the user posted to accounts in the range (every user's when none is given).</summary>
        public DataTable GetPostedToAccountsReport(DateTime pStartDate, DateTime pEndDate, int pUserID)
        {
            // Only rows with an account are kept. A user id of zero or less lists every user's
            // postings.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + " FROM SdTransactions t WHERE t.AccountID IS NOT NULL AND t.DateCreated BETWEEN {0} AND {1}" +
                                   " AND ({2}<=0 OR t.UserID={2}) ORDER BY t.TransactionID", pStartDate, pEndDate.ToEndOfDay(), pUserID);
        }
    }

    public class CasualSales
    {
        /// <summary>The cash sales (on no reservation or account) made in the range.</summary>
        public DataTable GetCasualSalesReport(DateTime pStartDate, DateTime pEndDate)
        {
            // Besides the date, the only filter is the cash-sale flag.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + " FROM SdTransactions t WHERE t.IsCashSale=1 AND t.DateCreated BETWEEN {0} AND {1} ORDER BY t.TransactionID",
                                   pStartDate, pEndDate.ToEndOfDay());
        }
    }

    public class SummarisedByProdType
    {
        /// <summary>The charges of the range that are not cancelled, summed per product type, or per main category of the types.</summary>
        public DataTable GetSummarisedByProdTypeReport(DateTime pStartDate, DateTime pEndDate, bool pMainCategory)
        {
            // The grouping column is one of two fixed strings, never caller text, which is why it
            // can be joined into GROUP BY and ORDER BY. It is output as Name either way, so the
            // columns stay the same.
            string group = pMainCategory ? "pt.MainCategory" : "pt.Name";
            // Cancelled rows are left out, and the range applies to DateEffective, unlike the list
            // reports, which use DateCreated. The inner joins drop transactions that have no
            // product or product type.
            return ReportQuery.Run("SELECT " + group + " AS Name, COUNT(*) AS Transactions, SUM(t.Quantity) AS Quantity, SUM(t.Amount) AS Amount, SUM(t.Tax1) AS Tax" +
                                   " FROM SdTransactions t JOIN SdProducts p ON p.ProductID=t.ProductID JOIN SdProductTypes pt ON pt.ProductTypeID=p.ProductTypeID" +
                                   " WHERE t.Cancel_TransactionID IS NULL AND t.DateEffective BETWEEN {0} AND {1} GROUP BY " + group + " ORDER BY " + group,
                                   pStartDate, pEndDate.ToEndOfDay());
        }
    }

    public class SummarisedByProduct
    {
        /// <summary>The charges of the range that are not cancelled, summed per product.</summary>
        public DataTable GetSummarisedByProductReport(DateTime pStartDate, DateTime pEndDate)
        {
            // Grouping by id as well as name keeps two products with the same name apart.
            return ReportQuery.Run("SELECT p.ProductID, p.Name, COUNT(*) AS Transactions, SUM(t.Quantity) AS Quantity, SUM(t.Amount) AS Amount, SUM(t.Tax1) AS Tax" +
                                   " FROM SdTransactions t JOIN SdProducts p ON p.ProductID=t.ProductID" +
                                   " WHERE t.Cancel_TransactionID IS NULL AND t.DateEffective BETWEEN {0} AND {1} GROUP BY p.ProductID, p.Name ORDER BY p.Name",
                                   pStartDate, pEndDate.ToEndOfDay());
        }
    }

    public class ByProductTypePerDay
    {
        /// <summary>The charges of the range summed per day and product type (or main category), of active product types unless asked for all.</summary>
        public DataTable GetPerDayProdTypeReport(DateTime pStartDate, DateTime pEndDate, bool pIncludeInActive, bool pMainCategory)
        {
            string group = pMainCategory ? "pt.MainCategory" : "pt.Name";
            // pIncludeInActive is written by SdlDB.SQLBoolean, so "({2} OR pt.IsActive=1)" admits
            // every type when it is set and only active ones otherwise. DATE() cuts the time off,
            // so each day gets one row per group.
            return ReportQuery.Run("SELECT DATE(t.DateEffective) AS Day, " + group + " AS Name, SUM(t.Amount) AS Amount, SUM(t.Tax1) AS Tax" +
                                   " FROM SdTransactions t JOIN SdProducts p ON p.ProductID=t.ProductID JOIN SdProductTypes pt ON pt.ProductTypeID=p.ProductTypeID" +
                                   " WHERE t.Cancel_TransactionID IS NULL AND t.DateEffective BETWEEN {0} AND {1} AND ({2} OR pt.IsActive=1)" +
                                   " GROUP BY DATE(t.DateEffective), " + group + " ORDER BY Day, Name", pStartDate, pEndDate.ToEndOfDay(), pIncludeInActive);
        }
    }

    public class UserSelected
    {
        /// <summary>What the user selected for the report; an empty list selects all.</summary>
        public struct UserSelectedStruct
        {
            /// <summary>
            /// A null or empty list selects all, because In then gives "1=1".
            /// </summary>
            public List<int> UserIDs;
            public List<int> ProductTypeIDs;
            public List<int> PaymentTypeIDs;
        }

        /// <summary>The range's transactions of the selected users, product types and payment types.</summary>
        public DataTable GetUsersSelectedReport(DateTime pStartDate, DateTime pEndDate, UserSelectedStruct pUserInfo)
        {
            // The LEFT JOIN keeps transactions with no product, but once product types are
            // selected, the p.ProductTypeID filter drops them.
            return ReportQuery.Run("SELECT " + ReportQuery.TransactionColumns + " FROM SdTransactions t LEFT JOIN SdProducts p ON p.ProductID=t.ProductID" +
                                   " WHERE t.DateCreated BETWEEN {0} AND {1} AND " + ReportQuery.In("t.UserID", pUserInfo.UserIDs) + " AND " + ReportQuery.In("p.ProductTypeID", pUserInfo.ProductTypeIDs) +
                                   " AND " + ReportQuery.In("t.PaymentTypeID", pUserInfo.PaymentTypeIDs) + " ORDER BY t.TransactionID", pStartDate, pEndDate.ToEndOfDay());
        }
    }
}
