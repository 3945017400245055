using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BelraBex;

namespace SuReports
{
    /// <summary>Runs a report's query, with {0}, {1}... replaced by its arguments written as SQL values.</summary>
    internal static class ReportQuery
    {
        /// <summary>The columns that the transaction reports list.</summary>
        public const string TransactionColumns = "t.TransactionID, t.ReservationID, t.AccountID, t.UserID, t.DateCreated, t.DateEffective, t.ProductID, t.PaymentTypeID, t.Comments, t.Amount, t.Tax1";

        /// <summary>
        /// Each argument is written as SQL text before formatting, so the placeholders in pSql
        /// carry no quotes of their own.
        /// </summary>
        public static DataTable Run(string pSql, params object[] pArgs)
        {
            return SdlDB.GetTable(string.Format(pSql, pArgs.Select(sqlValue).ToArray()));
        }

        /// <summary>The condition that the column is one of the ids; true when there are none.</summary>
        public static string In(string pColumn, List<int> pIDs)
        {
            // "1=1" keeps the caller's AND chain valid when the list is null or empty, so that
            // filter then selects every row.
            return pIDs == null || pIDs.Count == 0 ? "1=1" : pColumn + " IN (" + string.Join(",", pIDs) + ")";
        }

        private static object sqlValue(object pValue)
        {
            // An invariant, fixed format keeps the query text the same whatever the thread's
            // culture.
            if (pValue is DateTime) return "'" + ((DateTime)pValue).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            if (pValue is bool) return SdlDB.SQLBoolean((bool)pValue);
            if (pValue is string) return SBase.Utils.SQLString((string)pValue, false);
            return pValue;
        }
    }
}
