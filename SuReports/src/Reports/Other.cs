/*
 * Two reports built on ReportQuery.Run: reservations in house on a date, and a user's listed
 * security rights.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelraBex;

namespace SuReports.Other
{
    public class InHouseReservation
    {
        /// <summary>The active reservations in house on the date: arrived by then and departing after it.</summary>
        public DataTable InHouseReport(DateTime pStartDate)
        {
            // Comparing dates only, a stay that arrives on the 3rd and departs on the 5th counts
            // on the 3rd and the 4th but not on the 5th. Children adds the three child columns.
            return ReportQuery.Run("SELECT r.ReservationID, " + SdlDB.FullNameSql("c") + " AS Guest, p.Name AS Room, r.DateArrival, r.DateDepart," +
                                   " r.Adults, r.Child1+r.Child2+r.Child3 AS Children, r.Balance FROM SdReservations r LEFT JOIN SdContacts c ON c.ContactID=r.ContactID" +
                                   " LEFT JOIN SdProducts p ON p.ProductID=r.ProductID WHERE r.IsActive=1 AND DATE(r.DateArrival)<=DATE({0}) AND DATE(r.DateDepart)>DATE({0})" +
                                   " ORDER BY r.ReservationID", pStartDate);
        }
    }

    public class EmployeeSettingsReport
    {
        /// <summary>The user, and for each listed security right whether the user holds it.</summary>
        public DataTable GetEmployeeReport(int pUserID, List<int> pSecurities)
        {
            // The join yields one row per listed security. A null or empty list becomes [-1], so
            // In writes "IN (-1)" and not its match-all "1=1". Granted is true when a matching
            // user-security row exists.
            return ReportQuery.Run("SELECT u.UserID, " + SdlDB.FullNameSql("u") + " AS UserName, u.LoginName, s.SecurityID, s.Name AS Security," +
                                   " EXISTS(SELECT 1 FROM SdUserSecurities us WHERE us.UserID=u.UserID AND us.SecurityID=s.SecurityID) AS Granted" +
                                   " FROM SdUsers u JOIN SdSecurities s ON " + ReportQuery.In("s.SecurityID", (pSecurities ?? new List<int>()).DefaultIfEmpty(-1).ToList()) +
                                   " WHERE u.UserID={0} ORDER BY s.SecurityID", pUserID);
        }
    }
}
