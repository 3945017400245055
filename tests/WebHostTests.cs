/*
 * These tests call each WEBController report and list endpoint directly and check the ids, names
 * or amounts in the DataTable or list it returns. A second class exercises the self-hosted server
 * and its request filter over HTTP. The helpers tran and productType insert rows with fresh ids
 * from TestDb.Add. column and namesAndAmounts flatten a report into strings. Every test writes to
 * its own January 2031 days (February for the in-house report), and dated reports are asked for
 * those days only, so rows from the shared base data and from other tests fall outside them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http.SelfHost;
using BelraBex;
using SuReports.Cashup;
using SuReports.Transactions;
using WEBHOST;
using WEBHOST.Attributes;
using Xunit;

namespace Tests
{
    /// <summary>Each endpoint called on the controller, on rows the test adds to a day of its own (in 2031).</summary>
    public class WebControllerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own controller.
        /// </summary>
        private readonly WEBController web = new WEBController();

        /// <summary>A transaction of the tests' venue on the day; its values are "column=value" pairs.</summary>
        private static int tran(int pDay, string pValues)
        {
            // Every transaction defaults to Amount 100 and Tax1 10. Each "column=value" pair
            // separated by ", " overrides a default or adds a column, and values go into the SQL
            // as they are. For example, "ReservationID=1, ProductID=801" inserts Amount, Tax1,
            // ReservationID and ProductID. Keys and Values enumerate in matching order, so each
            // value lands in its own column.
            Dictionary<string, string> values = new Dictionary<string, string> { { "Amount", "100" }, { "Tax1", "10" } };
            foreach (string pair in pValues.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
                values[pair.Split('=')[0]] = pair.Split('=')[1];
            // The day is padded to two digits, so day 5 becomes 2031-01-05. DateCreated is 10:00
            // on that day and DateEffective is the date itself.
            return TestDb.Add("INSERT INTO SdTransactions (TransactionID, VenueID, Quantity, DateCreated, DateEffective, " + string.Join(",", values.Keys) + ") VALUES ({0}, 800, 1, '2031-01-" +
                              pDay.ToString("00") + " 10:00', '2031-01-" + pDay.ToString("00") + "', " + string.Join(",", values.Values) + ")");
        }

        /// <summary>
        /// Gives the same January 2031 date that tran writes, for passing to the report parameters.
        /// </summary>
        private static DateTime day(int pDay) { return new DateTime(2031, 1, pDay); }

        private static List<string> column(object pReport, string pColumn)
        {
            // The report arrives as object and is cast to DataTable. Each cell is converted to a
            // string, so ids are compared as text in row order.
            return ((DataTable)pReport).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[pColumn])).ToList();
        }

        private static int productType(string pName, string pMainCategory, bool pActive = true)
        {
            // One fresh id is used for the department, the product type and its product. The type
            // is named pName plus the id and the product "P" plus pName plus the id, so names stay
            // unique across tests. The department is always "Dept " plus pName.
            return TestDb.Add("INSERT INTO SdDepartments VALUES ({0}, 'Dept " + pName + "'); INSERT INTO SdProductTypes (ProductTypeID, Name, MainCategory, DepartmentID, IsActive) VALUES ({0}, '" + pName + "{0}', '" + pMainCategory +
                              "', {0}, " + (pActive ? 1 : 0) + "); INSERT INTO SdProducts (ProductID, ProductTypeID, Name) VALUES ({0}, {0}, 'P" + pName + "{0}')");
        }

        [Fact]
        public void TransactionReportsSelectByTheirParameters()
        {
            // `original` and `reversal` point at each other through Cancel_TransactionID, and a
            // third transaction on the same day is left plain. The reversed-transactions report
            // must list only `original`.
            int original = tran(1, "ReservationID=1, ProductID=801");
            int reversal = tran(1, "ReservationID=1, ProductID=801, Cancel_TransactionID=" + original);
            SdlDB.Execute("UPDATE SdTransactions SET Cancel_TransactionID=" + reversal + " WHERE TransactionID=" + original);
            tran(1, "ReservationID=1, ProductID=801");
            Assert.Equal(new[] { original.ToString() }, column(web.GetReversedTransactionsReport(day(1), day(1)), "TransactionID"));

            // Account 800 selects only its own transaction, while 0 returns both. Passing user 6
            // to the posted-to-accounts report returns only the transaction by user 6.
            int onAccount = tran(2, "AccountID=800, UserID=5");
            int other = tran(2, "AccountID=801, UserID=6");
            Assert.Equal(new[] { onAccount.ToString() }, column(web.GetTransactionLogReport(day(2), day(2), 800), "TransactionID"));
            Assert.Equal(new[] { onAccount.ToString(), other.ToString() }, column(web.GetTransactionLogReport(day(2), day(2), 0), "TransactionID"));
            Assert.Equal(new[] { other.ToString() }, column(web.GetPostedToAccountsReport(day(2), day(2), 6), "TransactionID"));

            // Only a transaction posted to a reservation and made by user 5 qualifies. The
            // transaction by user 6 and the one posted to an account both drop out.
            int byFive = tran(3, "ReservationID=1, UserID=5");
            tran(3, "ReservationID=1, UserID=6");
            tran(3, "AccountID=1, UserID=5");
            Assert.Equal(new[] { byFive.ToString() }, column(web.GetPostedToReservationReport(day(3), day(3), 5), "TransactionID"));

            // Only the cash sale counts as a casual sale. The same call is repeated under th-TH,
            // whose default calendar is the Thai Buddhist one, and must give the same row.
            int cash = tran(4, "IsCashSale=1");
            tran(4, "ReservationID=1");
            Assert.Equal(new[] { cash.ToString() }, column(web.GetCasualSalesReport(day(4), day(4)), "TransactionID"));
            TestDb.InCulture("th-TH", () => Assert.Equal(new[] { cash.ToString() }, column(web.GetCasualSalesReport(day(4), day(4)), "TransactionID")));

            // The selection requires both user 5 and payment type 800. The charge by user 5 and
            // the payment by user 6 are excluded.
            int card = tran(5, "UserID=5, PaymentTypeID=800");
            tran(5, "UserID=5, ProductID=801");
            tran(5, "UserID=6, PaymentTypeID=800");
            UserSelected.UserSelectedStruct selection = new UserSelected.UserSelectedStruct { UserIDs = new List<int> { 5 }, PaymentTypeIDs = new List<int> { 800 } };
            Assert.Equal(new[] { card.ToString() }, column(web.GetUsersSelectedReport(day(5), day(5), selection), "TransactionID"));
        }

        [Fact]
        public void InHouseReportListsReservationsStayingOverTheDate()
        {
            // Formatting "{0}" into itself keeps the placeholder for TestDb.Add while filling in
            // the days and the active flag. `staying` covers 1 to 4 February and is active. The
            // second reservation departs on the 2nd, the report date, and the third is inactive,
            // so neither appears.
            string insert = "INSERT INTO SdReservations (ReservationID, VenueID, DateArrival, DateDepart, IsActive) VALUES ({0}, 800, '2031-02-0{1}', '2031-02-0{2}', {3})";
            int staying = TestDb.Add(string.Format(insert, "{0}", 1, 4, 1));
            TestDb.Add(string.Format(insert, "{0}", 1, 2, 1));
            TestDb.Add(string.Format(insert, "{0}", 1, 4, 0));
            Assert.Equal(new[] { staying.ToString() }, column(web.GetInhouseReservationsReport(new DateTime(2031, 2, 2)), "ReservationID"));
        }

        [Fact]
        public void SummaryReportsTotalPerProductTypeProductAndDay()
        {
            // Rooms and Spa share main category Stay, and Old is an inactive Food type. Day 6
            // holds two Rooms charges (200) and one Spa charge (100). Day 7 holds an Old charge
            // and a Spa charge carrying a Cancel_TransactionID.
            int rooms = productType("Rooms", "Stay"), spa = productType("Spa", "Stay"), old = productType("Old", "Food", false);
            tran(6, "ProductID=" + rooms);
            tran(6, "ProductID=" + rooms);
            tran(6, "ProductID=" + spa);
            tran(7, "ProductID=" + old);
            tran(7, "ProductID=" + spa + ", Cancel_TransactionID=1");

            // Grouping by type gives Rooms=200 and Spa=100, and grouping by main category merges
            // them into Stay=300. Each amount shows with four decimals. The per-day report with
            // both flags set must list day 6 as Stay and day 7 as Food only.
            Assert.Equal(new[] { "Rooms" + rooms + "=200.0000", "Spa" + spa + "=100.0000" }, namesAndAmounts(web.GetSummarisedByProdTypeReport(day(6), day(6), false)));
            Assert.Equal(new[] { "Stay=300.0000" }, namesAndAmounts(web.GetSummarisedByProdTypeReport(day(6), day(6), true)));
            Assert.Equal(new[] { "PRooms" + rooms + "=200.0000", "PSpa" + spa + "=100.0000" }, namesAndAmounts(web.GetSummarisedByProductReport(day(6), day(6))));
            Assert.Equal(2, ((DataTable)web.GetPerDayProdTypeReport(day(6), day(7), false, false)).Rows.Count);
            Assert.Equal(new[] { "2031-01-06 Stay", "2031-01-07 Food" },
                         ((DataTable)web.GetPerDayProdTypeReport(day(6), day(7), true, true)).Rows.Cast<DataRow>().Select(r => ((DateTime)r["Day"]).ToString("yyyy-MM-dd") + " " + r["Name"]));
        }

        private static IEnumerable<string> namesAndAmounts(object pReport)
        {
            // Turns each row into "Name=Amount" so a whole report compares as one sequence.
            return ((DataTable)pReport).Rows.Cast<DataRow>().Select(r => r["Name"] + "=" + r["Amount"]);
        }

        [Fact]
        public void DayEndReportsSelectByReconID()
        {
            // The charge and the payment belong to this recon's in-house day end. The third
            // transaction is in-house for the next recon and only its debtors day end is this
            // recon, so the in-house reports leave it out.
            int recon = TestDb.Add("INSERT INTO SdDayEndRecons VALUES ({0}, '2031-01-08')");
            int rooms = productType("Rooms", "Stay");
            int charge = tran(8, "ProductID=" + rooms + ", InHouse_DayEnd=" + recon);
            int payment = tran(8, "PaymentTypeID=800, InHouse_DayEnd=" + recon);
            tran(8, "ProductID=" + rooms + ", InHouse_DayEnd=" + (recon + 1) + ", Debtors_DayEnd=" + recon);

            // The department report with true shows only the charge, as Dept Rooms=100. The
            // summary has one Charges row and one Payments row. The detail lists the two
            // transactions, and the grouped form names them "Card" and the Rooms type.
            Assert.Equal(new[] { "Dept Rooms=100.0000" }, ((DataTable)web.GetManageByDepartmentReportDayEnd(recon, recon, true)).Rows.Cast<DataRow>().Select(r => r["Department"] + "=" + r["Amount"]));
            Assert.Equal(1, ((DataTable)web.GetManageByDepartmentReportDayEnd(recon, recon, false)).Rows.Count);
            Assert.Equal(new[] { "Charges", "Payments" }, column(web.GenerateManagementBySummaryReport(recon.ToString()), "Category"));
            Assert.Equal(new[] { charge.ToString(), payment.ToString() }, column(web.GenerateDayEndReport(recon.ToString(), false), "TransactionID"));
            Assert.Equal(new[] { "Card", "Rooms" + rooms }, column(web.GenerateDayEndReport(recon.ToString(), true), "Name"));
        }

        [Fact]
        public void LedgersGiveBalancesAtTheLedgerDate()
        {
            // `future` arrives in March and `past` stays from 5 to 9 January. On day 9, `future`
            // gets a -50 payment and `past` gets a 100 charge. `past` gets another charge on day
            // 10. The account is charged on days 9 and 11.
            int future = TestDb.Add("INSERT INTO SdReservations (ReservationID, VenueID, DateArrival, DateDepart) VALUES ({0}, 800, '2031-03-01', '2031-03-02')");
            int past = TestDb.Add("INSERT INTO SdReservations (ReservationID, VenueID, DateArrival, DateDepart) VALUES ({0}, 800, '2031-01-05', '2031-01-09')");
            tran(9, "ReservationID=" + future + ", PaymentTypeID=800, Amount=-50");
            tran(9, "ReservationID=" + past);
            tran(10, "ReservationID=" + past);
            int account = TestDb.Add("INSERT INTO SdAccounts (AccountID, Name) VALUES ({0}, 'Ledger Co')");
            tran(9, "AccountID=" + account);
            tran(11, "AccountID=" + account);

            // At day 9, `future`'s -50 payment appears as a 50 deposit. At day 10, the account's
            // balance is 100 because the day 11 charge is later. At day 9, `past` stands at 100
            // (day 10 is excluded) and `future` at -50.
            Assert.Contains(future + "=50.0000", ((DataTable)web.DepositLedgerPrintReportClick(new DayEndAnalysisClass.DepositLedgerPrintingData { LedgerDate = day(9) })).Rows.Cast<DataRow>().Select(r => r["ReservationID"] + "=" + r["Deposits"]));
            Assert.Equal(new[] { "100.0000" }, column(web.DebtorLedgerPrintReportClick(new DayEndAnalysisClass.DebtorLedgerPrintingData { LedgerDate = day(10), AccountID = account }), "Balance"));
            List<string> guests = ((DataTable)web.GuestLedgerPrintReportClick(new DayEndAnalysisClass.GuestLedgerPrintingData { LedgerDate = day(9) })).Rows.Cast<DataRow>().Select(r => r["ReservationID"] + "=" + r["Balance"]).ToList();
            Assert.Contains(past + "=100.0000", guests);
            Assert.Contains(future + "=-50.0000", guests);
        }

        [Fact]
        public void CashupReportsSelectTheCashupsPayments()
        {
            // Each user gets a cashup numbered with their own id. The user's cashup holds payments
            // of -30, -20 and a checked -5, and the other user's cashup holds -7.
            int user = TestDb.Add("INSERT INTO SdUsers (UserID, Firstname, Lastname) VALUES ({0}, 'Cash', 'Ier'); INSERT INTO SdCashups VALUES ({0}, {0}, '2031-01-12 18:00')");
            int other = TestDb.Add("INSERT INTO SdUsers (UserID, Firstname, Lastname) VALUES ({0}, 'Other', 'User'); INSERT INTO SdCashups VALUES ({0}, {0}, '2031-01-12 19:00')");
            tran(12, "UserID=" + user + ", PaymentTypeID=800, CashUpNumber=" + user + ", Amount=-30");
            int uncounted = tran(12, "UserID=" + user + ", PaymentTypeID=800, CashUpNumber=" + user + ", Amount=-20");
            int counted = tran(12, "UserID=" + user + ", PaymentTypeID=800, CashUpNumber=" + user + ", Amount=-5, Checked=1");
            tran(12, "UserID=" + other + ", PaymentTypeID=800, CashUpNumber=" + other + ", Amount=-7");

            // The summary without the flag totals all three payments as Card=55, with the sign
            // reversed. With the flag, printed by the other user, it totals 50, so the checked -5
            // is left out. The detailed report drops the checked transaction in the same way.
            Assert.Equal(new[] { "Card=55.0000" }, ((DataTable)web.GetCashupSummaryReport(user, user, false, other)).Rows.Cast<DataRow>().Select(r => r["PaymentType"] + "=" + r["Amount"]));
            Assert.Equal("Other User", column(web.GetCashupSummaryReport(user, user, true, other), "PrintedBy").Single());
            Assert.Equal("50.0000", column(web.GetCashupSummaryReport(user, user, true, other), "Amount").Single());
            Assert.DoesNotContain(counted.ToString(), column(web.GetCashupDetailedReport(user, user, true), "TransactionID"));
            Assert.Contains(uncounted.ToString(), column(web.GetCashupDetailedReport(user, user, true), "TransactionID"));
            // Rows below `user` come from the shared data and are filtered out, leaving 55 for the
            // user and 7 for the other user. The management summary for the other user on day 12
            // gives their name and 7.
            Assert.Equal(new[] { user + "=55.0000", other + "=7.0000" }, ((DataTable)web.GetCashupConsolidatedReport(user, user, false)).Rows.Cast<DataRow>()
                                                                           .Where(r => (int)r["UserID"] >= user).Select(r => r["UserID"] + "=" + r["Amount"]));
            Assert.Equal(new[] { "Other User=7.0000" }, ((DataTable)web.GetCashupManagementSummaryReport(new List<CashupManagement.ManagementUsersData> { new CashupManagement.ManagementUsersData { UserID = other } }, day(12)))
                                                        .Rows.Cast<DataRow>().Select(r => r["UserName"] + "=" + r["Amount"]));
        }

        [Fact]
        public void EmployeeReportShowsWhichListedRightsTheUserHolds()
        {
            // The user holds `right` but not `notHeld`. Rows must follow the order of the id list
            // and show 1 for a held right and 0 otherwise.
            int right = TestDb.Add("INSERT INTO SdSecurities VALUES ({0}, 'Right {0}')");
            int user = TestDb.Add("INSERT INTO SdUsers (UserID, Lastname) VALUES ({0}, 'Employee'); INSERT INTO SdUserSecurities VALUES ({0}, " + right + ")");
            int notHeld = TestDb.Add("INSERT INTO SdSecurities VALUES ({0}, 'Right {0}')");
            Assert.Equal(new[] { right + "=1", notHeld + "=0" }, ((DataTable)web.GenerateEmployeeSettingsReport(user, new List<int> { right, notHeld })).Rows.Cast<DataRow>().Select(r => r["SecurityID"] + "=" + r["Granted"]));
        }

        [Fact]
        public void PosListsComeFromTheirTables()
        {
            // One fresh id keys the terminal, the Drinks category and the Beer subcategory, plus
            // the modifier, the rate name and the active waiter. A Food category, an inactive user
            // and two more tabs use id+1 and id+2. Product 801 is moved into the new subcategory,
            // whether or not a row for it already exists.
            int id = TestDb.Add("INSERT INTO SdPosTerminals VALUES ({0}, 'T{0}', 'Bar', 1); INSERT INTO SdPosCategories VALUES ({0}, 'Drinks', 1), ({0}+1, 'Food', 2);" +
                                "INSERT INTO SdPosTerminalCategories VALUES ({0}, {0}); INSERT INTO SdPosSubCategories VALUES ({0}, {0}, 'Beer'); INSERT INTO SdPosProducts VALUES (801, {0}, 25)" +
                                " ON DUPLICATE KEY UPDATE POSSubCategoryID={0}; INSERT INTO SdPosModifiers VALUES ({0}, 801, 'Ice', 0); INSERT INTO SdRateNames (RateNameID, Name) VALUES ({0}, 'POS {0}');" +
                                "INSERT INTO SdUsers (UserID, Lastname, IsActive) VALUES ({0}, 'Waiter', 1), ({0}+1, 'Gone', 0);" +
                                "INSERT INTO SdPosTabs (PosTabID, TableNo, UserID, IsClosed) VALUES ({0}, 'Open', {0}, 0), ({0}+1, 'Closed', {0}, 1), ({0}+2, 'Other', {0}+1, 0)");
            Assert.Contains(web.GetPOSTerminals(), t => t.POSTerminalID == id && t.TerminalNo == "T" + id);
            // Only Drinks is linked to the terminal, so Food must not be returned for it. Product
            // 801 keeps its name from the base data.
            Assert.Equal(new[] { "Drinks" }, web.GetPOSCategories(id).Select(c => c.Name));
            Assert.Contains(web.GetPOSSubCategories(), c => c.POSSubCategoryID == id && c.POSCategoryID == id);
            Assert.Contains(web.GetPOSProducts(), p => p.ProductID == 801 && p.Name == "Dinner" && p.POSSubCategoryID == id);
            Assert.Contains(web.GetPOSModifiers(), m => m.POSModifierID == id && m.Name == "Ice");
            Assert.Contains(web.GetPOSUsers(), u => u.UserID == id);
            Assert.DoesNotContain(web.GetPOSUsers(), u => u.UserID == id + 1);
            // With false and the waiter's id, only the open tab is returned. With true, the closed
            // tab is added. With 0, the open tab of the other user (id+1) is included.
            Assert.Equal(new[] { id }, web.GetPOSTables(false, id).Select(t => t.PosTabID));
            Assert.Equal(new[] { id, id + 1 }, web.GetPOSTables(true, id).Select(t => t.PosTabID));
            Assert.Contains(web.GetPOSTables(false, 0), t => t.PosTabID == id + 2);
            Assert.Contains(web.GetPOSRates(), r => r.RateNameID == id);
        }
    }

    public class WebHostFilterTests
    {
        [Fact]
        public void FirstCallStartsTheServerAndAPostReloadsTheCache()
        {
            // A rate row guarantees GetPOSRates returns data. Deleting the log file means the log
            // assertions only see lines from this run.
            TestDb.Add("INSERT INTO SdRateNames (RateNameID, Name) VALUES ({0}, 'Rate {0}')");
            File.Delete(SBase.Utils.LogFile);
            string address = "http://localhost:8097/";
            using (HttpSelfHostServer server = new HttpSelfHostServer(Program.CreateConfiguration(address)))
            using (HttpClient client = new HttpClient())
            {
                System.Threading.Tasks.Task.Run(() => server.OpenAsync().Wait()).Wait(); // opened as the program opens it: outside xunit's synchronization context
                // The first GET must open the database and log that the server started, without
                // logging a cache reload.
                Assert.Contains("\"RateNameID\"", client.GetStringAsync(address + "LordaliaServer/web/GetPOSRates").Result);
                Assert.True(SdlDB.Active);
                string log = File.ReadAllText(SBase.Utils.LogFile);
                Assert.Contains("[Aurora] Server Started", log);
                Assert.DoesNotContain("Cache Reloaded", log);

                // A POST carrying a JSON list body and pUserID in the query string must succeed
                // and log a cache reload naming the full request URL.
                HttpResponseMessage post = client.PostAsync(address + "LordaliaServer/web/GenerateEmployeeSettingsReport?pUserID=1", new StringContent("[1]", System.Text.Encoding.UTF8, "application/json")).Result;
                Assert.True(post.IsSuccessStatusCode);
                Assert.Contains("Cache Reloaded - " + address + "LordaliaServer/web/GenerateEmployeeSettingsReport?pUserID=1", File.ReadAllText(SBase.Utils.LogFile));
            }
        }

        [Fact]
        public void OnlyRequestsFromATrustedOriginAreTrusted()
        {
            Assert.False(TrustRequestActionFilterEvents.TrustedUserRequest(new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/LordaliaServer/web/GetPOSRates")));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "http://untrusted.example/LordaliaServer/web/GetPOSRates");
            request.Headers.Add("Origin", "http://untrusted.example");
            Assert.False(TrustRequestActionFilterEvents.TrustedUserRequest(request));
            request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/LordaliaServer/web/GetPOSRates");
            request.Headers.Add("Origin", "https://services.hostingportal.example");
            Assert.True(TrustRequestActionFilterEvents.TrustedUserRequest(request));
        }
    }
}
