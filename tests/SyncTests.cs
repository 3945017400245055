/*
 * These tests drive the venue's scheduled jobs (SyncAutoDocs, SyncBDCReviews and SyncSHD) against
 * the shared test database and check what each job leaves behind: lines in the SMS gateway outbox,
 * files in test-out and the mail folder, and changed rows. Each test first resets whatever
 * settings it depends on and calls SdlCache.ResetAll, then adds guests, accounts or interface rows
 * with fresh ids, runs a job, and asserts on the results. Rows added by earlier tests stay in the
 * database. For that reason each test picks its own day offsets (41, 44, 47, 60/80/100, 70), so
 * that an active rule only matches the guests that test created.
 */
using System;
using System.IO;
using System.Linq;
using BelraBex;
using Xunit;

namespace Tests
{
    public class SyncTests
    {
        /// <summary>
        /// Mail folder that setRule empties before each run. The mail assertions rely on it holding
        /// exactly one file afterwards, which Single() enforces.
        /// </summary>
        private const string Mail = "/tmp/pms-test-mail";

        /// <summary>A guest (with cell number and e-mail) and a reservation of the given dates, in days from today.</summary>
        private static int addGuest(int pArrival, int pDepart, string pExtra = "")
        {
            // One fresh id serves as both ContactID and ReservationID, so a review or cancellation
            // check can use the reservation id to find the contact too. pExtra is appended before
            // string.Format runs, so any {0} in it also becomes that id. The day offsets are
            // concatenated in directly. For example, addGuest(41, 43) books a confirmed stay at
            // venue 800 arriving today+41 and departing today+43.
            return TestDb.Add("INSERT INTO SdContacts (ContactID, VenueID, Firstname, Lastname, EmailAddress, TelNumberCell) VALUES ({0}, 800, 'G{0}', 'Guest', 'g{0}@guest.example', 'cell-{0}');" +
                              "INSERT INTO SdReservations (ReservationID, VenueID, ContactID, DateArrival, DateDepart, DateCreated, IsConfirmed) VALUES ({0}, 800, {0}, CURDATE() + INTERVAL " + pArrival +
                              " DAY, CURDATE() + INTERVAL " + pDepart + " DAY, NOW(), 1);" + pExtra);
        }

        /// <summary>Rules 0..6 where only the rule at the given place is active, sending an SMS and the test document.</summary>
        private static void setRule(int pPlace, int pDays)
        {
            // Init runs before the rule table is touched because it loads the base data only once
            // and must not run after the rules are written.
            TestDb.Init();
            // All existing rules are removed, so exactly seven rows (0 to 6) exist afterwards.
            // Only the row at pPlace is active, and every row shares pDays as its RuleValue.
            // setRule(1, 41), for example, gives an active rule 1 that sends SMS text "Rule 1" and
            // document 800.
            SdlDB.Execute("DELETE FROM SdAutomateCorrespondence");
            for (int rule = 0; rule <= 6; rule++)
                SdlDB.Execute("INSERT INTO SdAutomateCorrespondence (RuleNo, Active, RuleValue, SendSMS, SMSText, SendDOC, DOCID) VALUES (" + rule + "," +
                              (rule == pPlace ? 1 : 0) + "," + pDays + ",1,'Rule " + rule + "',1,800)");
            // The rule rows changed underneath the cache, so it is reset before any sync reads
            // them.
            SdlCache.ResetAll();
            // Both output folders are recreated empty so the PDF and mail assertions only see this
            // test's files.
            TestDb.Folder("test-out");
            TestDb.Folder(Mail);
        }

        private static string[] outbox()
        {
            // A missing outbox file means no SMS was written, and it is reported as an empty array
            // rather than an exception.
            return File.Exists(SmsGateway.SmsGatewayClient.Outbox) ? File.ReadAllLines(SmsGateway.SmsGatewayClient.Outbox) : new string[0];
        }

        [Fact]
        public void DueRuleSendsItsSmsAndItsDocumentAsPdfAndMail()
        {
            // Rule 1 with value 41 is paired with a guest arriving in 41 days. The run is expected
            // to produce one SMS to that guest's cell number, a PDF named after the reservation,
            // and one mail to the guest. The mail's body carries the first name, the arrival date
            // formatted as dd MMM yyyy, and the venue name.
            setRule(1, 41);
            int res = addGuest(41, 43);

            Assert.True(SyncAutoDocs.Sync());

            Assert.Equal(new[] { "cell-" + res + "\tRule 1" }, outbox());
            Assert.True(File.Exists("test-out/documents/Res" + res + "_Reminder.pdf"));
            string mail = File.ReadAllText(Directory.GetFiles(Mail).Single());
            Assert.Contains("To: g" + res + "@guest.example", mail);
            Assert.Contains("Cc: manager@test.example", mail);
            Assert.Contains("Dear G" + res + ", see you on " + DateTime.Today.AddDays(41).ToString("dd MMM yyyy") + " at Test Lodge", mail);
        }

        [Fact]
        public void DocumentForAnAgentWithoutContactsGoesToTheAgentsEmail()
        {
            // The reservation carries an agent account and an other account, both with their own
            // address. The single mail must go to the agent's address instead of the guest's or
            // the other account's.
            setRule(1, 44);
            int agent = TestDb.Add("INSERT INTO SdAccounts (AccountID, Name, emailAddress) VALUES ({0}, 'Agent {0}', 'agent{0}@agent.example')");
            int other = TestDb.Add("INSERT INTO SdAccounts (AccountID, Name, emailAddress) VALUES ({0}, 'Other {0}', 'other{0}@other.example')");
            addGuest(44, 46, "UPDATE SdReservations SET AgentID=" + agent + ", OtherAccID=" + other + " WHERE ReservationID={0};");

            Assert.True(SyncAutoDocs.Sync());

            Assert.Contains("To: agent" + agent + "@agent.example", File.ReadAllText(Directory.GetFiles(Mail).Single()));
        }

        [Fact]
        public void AutoDocsReturnsFalseWhenAMailCannotBeSent()
        {
            setRule(1, 47);
            // The guest's address 'n/a' makes the mail step fail. The sync runs on its own thread
            // and is joined. The bool? starts at null, so the assert can tell a run that returned
            // false apart from one that never assigned a result.
            int res = addGuest(47, 49, "UPDATE SdContacts SET EmailAddress='n/a' WHERE ContactID={0};");
            bool? sent = null;
            System.Threading.Thread sync = new System.Threading.Thread(() => sent = SyncAutoDocs.Sync());
            sync.Start();
            sync.Join();
            // The reservation is deleted before the assert, so it is removed even if the assert
            // fails and cannot make later syncs fail the same way.
            SdlDB.Execute("DELETE FROM SdReservations WHERE ReservationID=" + res);
            Assert.Equal(false, sent);
        }

        [Theory]
        [InlineData(1, 0)] // arrivals in 60 days
        [InlineData(3, 1)] // departures 80 days ago
        [InlineData(5, 2)] // departures in 100 days
        public void RulePlacePicksArrivalsOrDepartures(int pPlace, int pPicked)
        {
            // The offset grows with the rule's place: place 1 gives 60 days, place 3 gives 80 and
            // place 5 gives 100. Each run adds three guests: one arriving in that many days, one
            // that departed that many days ago, and one departing in that many days. pPicked is
            // the index of the guest whose SMS is expected, the only line in the outbox.
            int days = 50 + 10 * pPlace;
            setRule(pPlace, days);
            int[] guests = { addGuest(days, days + 2), addGuest(-days - 2, -days), addGuest(days - 4, days) };

            Assert.True(SyncAutoDocs.Sync());

            Assert.Equal(new[] { "cell-" + guests[pPicked] + "\tRule " + pPlace }, outbox());
        }

        [Fact]
        public void AutoCancelCancelsOnlyReservationsWithOverdueDeposit()
        {
            // Only rule 0 is active, with value 0, and auto-cancel is switched on for venue 800.
            // The finally block switches it off again, so the setting cannot leak into later
            // tests.
            setRule(0, 0);
            SdlDB.Execute("UPDATE SdVenues SET AutoCancelReservations=1 WHERE VenueID=800");
            SdlCache.ResetAll();
            // Both reservations are unconfirmed and created three days ago, and both get a 200
            // charge on product 801. Only `paid` also gets a 100 payment of type 800, which is the
            // one difference the cancel decision can rest on.
            int unpaid = addGuest(70, 71, "UPDATE SdReservations SET IsConfirmed=0, DateCreated=NOW() - INTERVAL 3 DAY WHERE ReservationID={0};");
            int paid = addGuest(70, 71, "UPDATE SdReservations SET IsConfirmed=0, DateCreated=NOW() - INTERVAL 3 DAY WHERE ReservationID={0};");
            foreach (int res in new[] { unpaid, paid })
                new SdhTransaction { ReservationID = res, ProductID = 801, Amount = 200 }.SaveResTran(1);
            new SdhTransaction { ReservationID = paid, PaymentTypeID = 800, Amount = 100 }.SaveResTran(1);

            try { Assert.True(SyncAutoDocs.Sync()); }
            finally { SdlDB.Execute("UPDATE SdVenues SET AutoCancelReservations=0 WHERE VenueID=800"); SdlCache.ResetAll(); }

            // The cancelled reservation must also end with a zero balance. The reservation that
            // has a payment must stay uncancelled.
            Assert.Equal(1, TestDb.Count("SELECT IsCancelled FROM SdReservations WHERE ReservationID={0}", unpaid));
            Assert.Equal(0m, TestDb.Value("SELECT Balance FROM SdReservations WHERE ReservationID={0}", unpaid));
            Assert.Equal(0, TestDb.Count("SELECT IsCancelled FROM SdReservations WHERE ReservationID={0}", paid));
        }

        [Fact]
        public void ReviewsAreFetchedOnlyWhenThereIsACrsAndStoredWithTheirGuest()
        {
            // The reservation departed 8 days ago, and its CRSFolio is set to its own id. The
            // review file holds two reviews for that folio: one for venue 800 and one for venue
            // 801.
            int res = addGuest(-10, -8, "UPDATE SdReservations SET CRSFolio={0} WHERE ReservationID={0};");
            string crs = Path.GetFullPath(TestDb.Folder("test-crs"));
            File.WriteAllText(Path.Combine(crs, "reviews.json"),
                "[{\"ReviewID\":" + res + ",\"VenueID\":800,\"CRSFolio\":" + res + ",\"ReviewDate\":\"2026-01-02T10:00:00\",\"Score\":8.5,\"Comments\":\"Quiet\"}," +
                " {\"ReviewID\":" + (res + 1) + ",\"VenueID\":801,\"CRSFolio\":" + res + ",\"ReviewDate\":\"2026-01-02T10:00:00\",\"Score\":2,\"Comments\":\"Other venue\"}]");
            // Removing venue 800's interface row leaves no CRS address, so the first sync must
            // still return true yet store nothing.
            SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800");
            SdlCache.ResetAll();

            Assert.True(SyncBDCReviews.Sync());
            Assert.Equal(0, TestDb.Count("SELECT COUNT(*) FROM SdGuestReviews WHERE ReviewID={0}", res));

            // The interface row points CRSAddress at the folder holding reviews.json. It is
            // deleted in the finally block even if the sync fails.
            SdlDB.Execute("INSERT INTO SdInterfaces (VenueID, CRSAddress) VALUES (800, '" + crs + "')");
            SdlCache.ResetAll();
            try { Assert.True(SyncBDCReviews.Sync()); }
            finally { SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800"); SdlCache.ResetAll(); }

            // Only venue 800's review is stored, tied to the reservation and, because addGuest
            // shares ids, to the contact with the same id, which is why ContactID must equal res.
            Assert.Equal(res, TestDb.Count("SELECT ContactID FROM SdGuestReviews WHERE ReviewID={0} AND ReservationID={0} AND Score=8.5 AND Comments='Quiet'", res));
            Assert.Equal(0, TestDb.Count("SELECT COUNT(*) FROM SdGuestReviews WHERE ReviewID={0}", res + 1));
        }

        [Fact]
        public void CrsErrorComesBackInErrorMessage()
        {
            TestDb.Init();
            // A CRS address that does not exist must make RetrieveBDCGuestReviews return false and
            // put that path in the error message. errorMsg is read after the finally block has
            // removed the interface row.
            SdlDB.Execute("INSERT INTO SdInterfaces (VenueID, CRSAddress) VALUES (800, '/nonexistent/crs')");
            SdlCache.ResetAll();
            string errorMsg;
            try { Assert.False(SdlContact.RetrieveBDCGuestReviews(out errorMsg)); }
            finally { SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800"); SdlCache.ResetAll(); }
            Assert.Contains("/nonexistent/crs", errorMsg);
        }

        [Fact]
        public void SupportSyncSavesTheVenueUnderACultureWithADecimalCommaAndReturnsFalseWhenTheSupportDeskFails()
        {
            TestDb.Init();
            TestDb.Folder("test-out");
            // The version is set to 'old' and the first sync runs under de-DE, which formats
            // decimals with a comma. The stored version must then equal the assembly's version.
            SdlDB.Execute("UPDATE SdVenues SET Version='old' WHERE VenueID=800");
            SdlCache.ResetAll();
            TestDb.InCulture("de-DE", () => Assert.True(SyncSHD.Sync()));
            Assert.Equal(typeof(SdlVenueInfo).Assembly.GetName().Version.ToString(), TestDb.Value("SELECT Version FROM SdVenues WHERE VenueID=800"));

            // With test-out removed, the second run is expected to return false. It runs on its
            // own thread, and the bool? tells false apart from no result.
            Directory.Delete("test-out", true);
            bool? sent = null;
            System.Threading.Thread sync = new System.Threading.Thread(() => sent = SyncSHD.Sync());
            sync.Start();
            sync.Join();
            Assert.Equal(false, sent);
        }

        [Fact]
        public void SupportSyncSavesTheVenueAndSendsItsInfoToTheSupportDesk()
        {
            TestDb.Init();
            TestDb.Folder("test-out");
            // The venue's rooms, version and account number are set to stale values, and the
            // account's name and number are cleared. An interface row sets GuestRevuActive off and
            // MajesticActive on, so the record must carry both flags.
            SdlDB.Execute("UPDATE SdVenues SET NumberOfRooms=0, Version='old', AccountNumber='ACC-800' WHERE VenueID=800; UPDATE SdAccounts SET Name='old', AccountNumber=NULL WHERE AccountID=800;" +
                          "INSERT INTO SdInterfaces (VenueID, GuestRevuActive, MajesticActive) VALUES (800, 0, 1)");
            SdlCache.ResetAll();

            try { Assert.True(SyncSHD.Sync()); }
            finally { SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800"); SdlCache.ResetAll(); }

            // NumberOfRooms must be recounted as the number of products whose type has
            // IsAccommodation=1. The account's name and number must be filled from the venue, and
            // shd-record.json must hold the venue id and the two flags in that order as JSON
            // booleans.
            Assert.Equal(TestDb.Count("SELECT COUNT(*) FROM SdProducts p JOIN SdProductTypes t ON t.ProductTypeID=p.ProductTypeID WHERE t.IsAccommodation=1"),
                         TestDb.Count("SELECT NumberOfRooms FROM SdVenues WHERE VenueID=800"));
            Assert.Equal(typeof(SdlVenueInfo).Assembly.GetName().Version.ToString(), TestDb.Value("SELECT Version FROM SdVenues WHERE VenueID=800"));
            Assert.Equal("Test Lodge|ACC-800", TestDb.Value("SELECT CONCAT(Name,'|',AccountNumber) FROM SdAccounts WHERE AccountID=800"));
            string record = File.ReadAllText("test-out/shd-record.json");
            Assert.Contains("\"VenueID\":800", record);
            Assert.Contains("\"GuestRevuActive\":false,\"MajesticActive\":true", record);
        }
    }
}
