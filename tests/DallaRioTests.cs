using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BelraBex;
using Newtonsoft.Json;
using SPMS2CRS;
using Xunit;

namespace Tests
{
    public class DallaRioTests
    {
        /// <summary>Points venue 800 at a fresh CRS folder holding the given files.</summary>
        private static string crsFolder(params KeyValuePair<string, object>[] pFiles)
        {
            TestDb.Init();
            // The full path is stored as CRSAddress, so the sync's file access does not depend on
            // the working directory.
            string folder = Path.GetFullPath(TestDb.Folder("test-crs"));
            foreach (KeyValuePair<string, object> file in pFiles)
            {
                // Keys may include a subfolder such as pending/, which is created before the file
                // is written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file.Key)));
                File.WriteAllText(Path.Combine(folder, file.Key), JsonConvert.SerializeObject(file.Value));
            }
            return folder;
        }

        /// <summary>Runs doInterface as the PMS's timer does, waits for its sync to end, and returns its progress messages.</summary>
        private static List<string> runInterface(string pFolder, bool pAutoMoveTempBookings = false)
        {
            // The venue's interface row is replaced on each run, with AutoMoveTempBookings written
            // as 1 or 0; the cache reset makes the sync read the new row.
            SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800; INSERT INTO SdInterfaces (VenueID, CRSAddress, AutoMoveTempBookings) VALUES (800, '" + pFolder + "'," + (pAutoMoveTempBookings ? 1 : 0) + ")");
            SdlCache.ResetAll();
            List<string> messages = new List<string>();
            // The event is static, so the handler is removed in finally; otherwise handlers from
            // earlier tests would keep adding to their lists. The lock covers messages raised
            // while the test thread is polling.
            DallaRio.DallaRio.delShowTextMessage handler = m => { lock (messages) messages.Add(m); };
            DallaRio.DallaRio.evShowTextMessage += handler;
            try
            {
                DallaRio.DallaRio crs = new DallaRio.DallaRio();
                crs.doInterface();
                // doInterface returns before the sync ends, so the test polls the private field
                // mCRSIsBusy by reflection every 100 ms for at most 600 tries (60 seconds);
                // renaming that field breaks this lookup.
                FieldInfo busy = typeof(DallaRio.DallaRio).GetField("mCRSIsBusy", BindingFlags.NonPublic | BindingFlags.Instance);
                for (int wait = 0; (bool)busy.GetValue(crs) && wait < 600; wait++) Thread.Sleep(100);
            }
            finally
            {
                DallaRio.DallaRio.evShowTextMessage -= handler;
                // Deleting the row and resetting the cache leaves venue 800 without a CRS for the
                // other tests.
                SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800");
                SdlCache.ResetAll();
            }
            return messages;
        }

        private static KeyValuePair<string, object> pending(int pFolio, params SPMS2CRS.SdlContact[] pContacts)
        {
            // Builds a two-night stay from 1 to 3 May 2027 with one accommodation transaction of
            // 2000 and tax 260 for both nights, and uses the folio as both Row_ReservationID and
            // TransactionID. With no contacts given, params makes Contacts an empty array.
            DownloadInfo info = new DownloadInfo
            {
                Reservation = new SdlReservation { Row_ReservationID = pFolio, VenueID = 800, ProductID = 801, Adults = 2, IsActive = true, DateArrival = new DateTime(2027, 5, 1), DateDeparture = new DateTime(2027, 5, 3), Contacts = pContacts },
                Transactions = new[] { new SdlTransaction { TransactionID = pFolio, ProductID = 801, IsAccommodation = true, IsProduct = true, Nights = 2, Adults = 2, Amount = 2000, Tax = 260, DateEffective = new DateTime(2027, 5, 1) } }
            };
            return new KeyValuePair<string, object>("pending/" + pFolio + ".json", info);
        }

        /// <summary>
        /// Only reserves a fresh id through TestDb.Add; this SELECT inserts nothing.
        /// </summary>
        private static int folio() { return TestDb.Add("SELECT {0}"); }

        [Fact]
        public void DownloadMakesTheReservationWithContactsAndNightlyTransactionsAndMarksItTaken()
        {
            int crsFolio = folio();
            string folder = crsFolder(pending(crsFolio, new SPMS2CRS.SdlContact { FirstName = "Dora", LastName = "Download", Email = "dora@guest.example", CCardType = "VISA" },
                                                        new SPMS2CRS.SdlContact { FirstName = "Dan", LastName = "Download" }));

            List<string> messages = runInterface(folder);

            SdhReservation res = new SdhReservation();
            // The reservation is found by the CRS folio it was downloaded with, at venue 800.
            Assert.True(res.LoadByCRSFolio(crsFolio, 800));
            Assert.Equal(new[] { "Dora Download", "Dan Download" }, res.Contacts.Select(SdlCache.DisplayName));
            // The first contact becomes the reservation's main contact, and the card type text
            // VISA maps to the Visa enum value.
            Assert.Equal(res.Contacts[0].ContactID, res.ContactID);
            Assert.Equal((int)SBase.Enums.CreditCardTypes.Visa, res.Contacts[0].CCardTypeID);
            Assert.Equal(new DateTime(2027, 5, 3), res.DateDeparture);
            // The 2000/260 for two nights is split into one row per night, dated on each night:
            // 2000 / 2 = 1000 and 260 / 2 = 130.
            Assert.Equal(new[] { "2027-05-01 1000.0000 130.0000", "2027-05-02 1000.0000 130.0000" },
                         SdlDB.Query("SELECT CONCAT(DATE(DateEffective),' ',Amount,' ',Tax1) FROM SdTransactions WHERE ReservationID=" + res.ReservationID + " ORDER BY DateEffective", r => r.GetString(0)));
            Assert.True(File.Exists(Path.Combine(folder, "taken", crsFolio + ".json")));
            Assert.False(File.Exists(Path.Combine(folder, "pending", crsFolio + ".json")));
            Assert.Contains("Downloaded Reservation - 4KB", messages);
        }

        [Fact]
        public void DownloadKeepsEachChildPriceAndEachNightsExpenseTypeAndConvertsForeignAmounts()
        {
            // The channel's currency 840 gets an exchange rate of 2 dated today, and the booking
            // is later put on that channel so its amounts are converted.
            int crsFolio = TestDb.Add("INSERT INTO SdChannels (ChannelID, VenueID, CurrencyNumber) VALUES ({0}, 800, 840);" +
                                      "INSERT INTO SdCurrencies (CurrencyID, CurrencyNumber, ExchangeRate, ExchangeRateDate) VALUES ({0}, 840, 2, CURDATE())");
            KeyValuePair<string, object> booking = pending(crsFolio, new SPMS2CRS.SdlContact { FirstName = "Fay", LastName = "Foreign" });
            DownloadInfo info = (DownloadInfo)booking.Value;
            info.Reservation.ChannelID = crsFolio;
            info.Reservation.PricePerDayChild1 = 100;
            info.Reservation.PricePerDayChild2 = 50;
            info.Reservation.PricePerDayChild3 = 25;
            // Adds a second transaction of 40 over two nights with CRS expense type 1.
            info.Transactions = new[] { info.Transactions[0], new SdlTransaction { TransactionID = crsFolio + 1, ExpenseTypeID = 1, Nights = 2, Amount = 40, DateEffective = new DateTime(2027, 5, 1) } };

            runInterface(crsFolder(booking));

            SdhReservation res = new SdhReservation();
            Assert.True(res.LoadByCRSFolio(crsFolio, 800));
            // The per-day child prices are expected on the custom rate exactly as sent: 100, 50
            // and 25.
            Assert.Equal("100.0000 50.0000 25.0000", TestDb.Value("SELECT CONCAT(Child1pp,' ',Child2pp,' ',Child3pp) FROM SdCustomRates WHERE CustomRateID={0}", res.CustomRateID));
            // Expects two rows of 500 for the accommodation and two rows of 20 under expense type
            // 7 for the expense of 40. For the accommodation, 2000 over two nights is 1000 a
            // night, halved to 500 by the rate of 2.
            Assert.Equal(new[] { "0 500.0000", "0 500.0000", "7 20.0000", "7 20.0000" },
                         SdlDB.Query("SELECT CONCAT(IFNULL(ExpenseTypeID,0),' ',Amount) FROM SdTransactions WHERE CRS_TransactionID IN (" + crsFolio + "," + (crsFolio + 1) + ") ORDER BY ExpenseTypeID, DateEffective", r => r.GetString(0)));
        }

        [Fact]
        public void ReservationWithoutContactIsLoggedAndSkipped()
        {
            int crsFolio = folio();
            string folder = crsFolder(pending(crsFolio));

            List<string> messages = runInterface(folder);

            // Without a contact, the sync logs the folio and stores nothing. It never acknowledges
            // the download, so the file stays in pending/.
            Assert.Contains("No contact specified for Reservation - (" + crsFolio + ")", messages);
            Assert.Equal(0, TestDb.Count("SELECT COUNT(*) FROM SdReservations WHERE CRSFolio={0}", crsFolio));
            Assert.True(File.Exists(Path.Combine(folder, "pending", crsFolio + ".json")));
        }

        [Fact]
        public void CancellationFromTheCrsCancelsTheReservationsTransactions()
        {
            int crsFolio = folio();
            KeyValuePair<string, object> booking = pending(crsFolio, new SPMS2CRS.SdlContact { FirstName = "Carl", LastName = "Cancel" });
            // The first run creates the reservation and moves its file to taken/. The flags are
            // then changed, and crsFolder writes the file into pending/ again for the second run.
            runInterface(crsFolder(booking));
            ((DownloadInfo)booking.Value).Reservation.CRS_MustBeCanceled = true;
            ((DownloadInfo)booking.Value).Reservation.IsActive = false;

            runInterface(crsFolder(booking));

            // TestDb.Count reads the reservation id here, not a count.
            int res = TestDb.Count("SELECT ReservationID FROM SdReservations WHERE CRSFolio={0}", crsFolio);
            Assert.Equal(0, TestDb.Count("SELECT IsActive FROM SdReservations WHERE ReservationID={0}", res));
            // Every transaction must have a cancelling entry, and the balance must come back to 0.
            Assert.Equal(0, TestDb.Count("SELECT COUNT(*) FROM SdTransactions WHERE ReservationID={0} AND Cancel_TransactionID IS NULL", res));
            Assert.Equal(0m, TestDb.Value("SELECT Balance FROM SdReservations WHERE ReservationID={0}", res));
        }

        [Fact]
        public void FlaggedReservationIsUploadedWithItsContactsAndGetsItsCrsId()
        {
            // The SdSRSAvailability row flags the reservation for upload; the last assert expects
            // the sync to delete it after the upload.
            int res = TestDb.Add("INSERT INTO SdContacts (ContactID, VenueID, Firstname, Lastname, EmailAddress) VALUES ({0}, 800, 'Ursula', 'Upload', 'u@guest.example');" +
                                 "INSERT INTO SdReservations (ReservationID, VenueID, ContactID, ProductID, DateArrival, DateDepart, Adults) VALUES ({0}, 800, {0}, 801, '2027-06-01', '2027-06-04', 2);" +
                                 "INSERT INTO SdReservationContacts (ReservationID, ContactID, SortOrder) VALUES ({0}, {0}, 0); INSERT INTO SdSRSAvailability (ReservationID) VALUES ({0});");
            string folder = crsFolder();

            runInterface(folder);

            int srsID = TestDb.Count("SELECT CRSFolio FROM SdReservations WHERE ReservationID={0}", res);
            SdlReservation uploaded = JsonConvert.DeserializeObject<SdlReservation>(File.ReadAllText(Path.Combine(folder, "uploads", srsID + ".json")));
            Assert.Equal(res, uploaded.ReservationID);
            Assert.Equal(new DateTime(2027, 6, 4), uploaded.DateDeparture);
            Assert.Equal("Ursula|Upload|u@guest.example", string.Join("|", uploaded.Contacts.Single().FirstName, uploaded.Contacts.Single().LastName, uploaded.Contacts.Single().Email));
            Assert.Equal(0, TestDb.Count("SELECT COUNT(*) FROM SdSRSAvailability WHERE ReservationID={0}", res));
        }

        [Fact]
        public void RatesOfTheVenueAreStored()
        {
            int rate = folio();
            // rates.json holds a rate for venue 800 and one for venue 801; GetVenueRates filters
            // by venue, so only the first is expected in the database.
            string folder = crsFolder(new KeyValuePair<string, object>("rates.json", new[] {
                new CRSRate { VenueID = 800, RateNameID = rate, RateName = "Test rack", ProductTypeID = 800, Year = 2027, Month = 7, RateType = 2, Amount = 990 },
                new CRSRate { VenueID = 801, RateNameID = rate + 1, RateName = "Other venue", ProductTypeID = 800, Year = 2027, Month = 7, RateType = 2, Amount = 5 } }));

            runInterface(folder);

            // The rate is stored for year 2027 and month 7 under a rate name taken from RateName.
            Assert.Equal("Test rack 2 990.0000", TestDb.Value("SELECT CONCAT(n.Name,' ',m.RateType,' ',m.Amount) FROM SdMonthRates m JOIN SdRateNames n ON n.RateNameID=m.RateNameID WHERE m.RateNameID={0} AND m.RateYear=2027 AND m.RateMonth=7", rate));
            Assert.Equal(0, TestDb.Count("SELECT COUNT(*) FROM SdRateNames WHERE RateNameID={0}", rate + 1));
        }

        [Fact]
        public void TempStorageBookingLeavesTempStorageOnceItsRoomIsFree()
        {
            // The argument "{0}" keeps the placeholder in the formatted text, so TestDb.Add can
            // still fill in the id; the days are single digits to fit the 0{n} pattern.
            string insert = "INSERT INTO SdReservations (ReservationID, VenueID, ProductID, DateArrival, DateDepart, IsTempStorage) VALUES ({0}, 800, 801, '2028-01-0{1}', '2028-01-0{2}', {3})";
            int free = TestDb.Add(string.Format(insert, "{0}", 1, 3, 1));
            TestDb.Add(string.Format(insert, "{0}", 5, 7, 0));
            // Three bookings of product 801: a temp one on 1-3 January that overlaps nothing, a
            // regular one on 5-7 January, and a temp one on 6-8 January that overlaps it.
            int taken = TestDb.Add(string.Format(insert, "{0}", 6, 8, 1));

            // Runs the sync with AutoMoveTempBookings on and no CRS files.
            runInterface(crsFolder(), true);

            // Only the temp booking whose dates are free leaves temp storage.
            Assert.Equal(0, TestDb.Count("SELECT IsTempStorage FROM SdReservations WHERE ReservationID={0}", free));
            Assert.Equal(1, TestDb.Count("SELECT IsTempStorage FROM SdReservations WHERE ReservationID={0}", taken));
        }
    }
}
