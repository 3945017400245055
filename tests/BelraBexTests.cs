/*
 * Tests SdhTransaction.SaveResTran and the cancellation of a reservation's transactions against
 * the test database that TestDb manages, plus one test of the DateTime end-of-day and end-of-month
 * extensions. Each transaction test makes its own reservation through addReservation and saves one
 * or more transactions. It then reads the stored rows back with SQL and checks amounts, comments,
 * levy rows, receipts and the reservation's Balance. Tests that change SdInterfaces or products
 * call SdlCache.ResetAll so that the save sees the new rows.
 */
using System;
using BelraBex;
using SBase;
using Xunit;

namespace Tests
{
    public class TransactionTests
    {
        /// <summary>
        /// Inserts a contact and a reservation at venue 800 that share the id TestDb.Add fills into
        /// {0} and returns, so ReservationID and ContactID are equal; the stay runs from today to
        /// tomorrow.
        /// </summary>
        private static int addReservation()
        {
            return TestDb.Add("INSERT INTO SdContacts (ContactID, VenueID, Firstname, Lastname) VALUES ({0}, 800, 'Tess', 'Guest');" +
                              "INSERT INTO SdReservations (ReservationID, VenueID, ContactID, DateArrival, DateDepart) VALUES ({0}, 800, {0}, CURDATE(), CURDATE() + INTERVAL 1 DAY);");
        }

        [Fact]
        public void ChargeIsSavedWithProductCommentAndItsLevy()
        {
            int res = addReservation();
            // Product 800 with Amount 1000 and Tax1 130 is expected to be stored as a charge of
            // 990 with the comment "Room with levy", plus a separate levy row of 10 linked through
            // LevySource_TransactionID.
            SdhTransaction charge = new SdhTransaction(Enums.TransactionTypes.Normal) { ReservationID = res, ProductID = 800, Amount = 1000, Tax1 = 130 };

            Assert.True(charge.SaveResTran(1));

            Assert.Equal("Room with levy", TestDb.Value("SELECT Comments FROM SdTransactions WHERE TransactionID={0}", charge.TransactionID));
            // TestDb.Count reads the first column as an int, so this checks that the charge took
            // the reservation's contact, whose id equals res.
            Assert.Equal(res, TestDb.Count("SELECT ContactID FROM SdTransactions WHERE TransactionID={0}", charge.TransactionID));
            Assert.Equal(990m, TestDb.Value("SELECT Amount FROM SdTransactions WHERE TransactionID={0}", charge.TransactionID));
            Assert.Equal(10m, TestDb.Value("SELECT Amount FROM SdTransactions WHERE LevyID=800 AND LevySource_TransactionID={0}", charge.TransactionID));
            // The balance is the whole 1000: the 990 charge plus its 10 levy.
            Assert.Equal(1000m, TestDb.Value("SELECT Balance FROM SdReservations WHERE ReservationID={0}", res));
        }

        [Fact]
        public void ChargeIsSavedUnderACultureWithADecimalComma()
        {
            int res = addReservation();
            SdhTransaction charge = new SdhTransaction { ReservationID = res, ProductID = 801, Amount = 100, Tax1 = 13 };
            // The save runs under de-DE, where decimals are written with a comma, yet the stored
            // numbers must read back with a decimal point below.
            TestDb.InCulture("de-DE", () => Assert.True(charge.SaveResTran(1)));

            Assert.Equal("100.0000 13.0000 14.9400", TestDb.Value("SELECT CONCAT(Amount,' ',Tax1,' ',Tax1Perc) FROM SdTransactions WHERE TransactionID={0}", charge.TransactionID));
        }

        [Fact]
        public void FiscalDeviceChargeOfATaxExemptContactKeepsItsTaxOffAndMayHaveNoQuantity()
        {
            int res = addReservation();
            SdlDB.Execute("UPDATE SdContacts SET BuyerLPONumber='LPO-1' WHERE ContactID=" + res + "; INSERT INTO SdInterfaces (VenueID, ESDDeviceID) VALUES (800, 1)");
            // The cache is reset after the SQL so the save sees the contact's LPO number and the
            // venue's fiscal device; the finally deletes the device row again so later tests run
            // without it.
            SdlCache.ResetAll();
            SdhTransaction charge = new SdhTransaction { ReservationID = res, ProductID = 800, Amount = 1000, Tax1 = 130, Quantity = 0 };
            try { Assert.True(charge.SaveResTran(1)); }
            finally { SdlDB.Execute("DELETE FROM SdInterfaces WHERE VenueID=800"); SdlCache.ResetAll(); }

            // With a fiscal device and a contact that has an LPO number, Tax1 is zero, the label
            // is C2 and the stored amount is below the 990 of the plain charge, while the levy row
            // still holds 10; Quantity 0 must not make the save fail.
            Assert.Equal("861.3000 0.0000 C2", TestDb.Value("SELECT CONCAT(Amount,' ',Tax1,' ',TaxLabel) FROM SdTransactions WHERE TransactionID={0}", charge.TransactionID));
            Assert.Equal(10m, TestDb.Value("SELECT Amount FROM SdTransactions WHERE LevySource_TransactionID={0}", charge.TransactionID));
        }

        [Fact]
        public void CancellingOnlyTheAccommodationLeavesTheOtherChargesAndTheBalance()
        {
            int res = addReservation();
            // A non-accommodation product type and a product share a new id; the cache reset lets
            // the saves find them.
            int extras = TestDb.Add("INSERT INTO SdProductTypes (ProductTypeID, Name, IsAccommodation) VALUES ({0}, 'Extras', 0); INSERT INTO SdProducts (ProductID, ProductTypeID, Name) VALUES ({0}, {0}, 'Wine')");
            SdlCache.ResetAll();
            new SdhTransaction { ReservationID = res, ProductID = 800, Amount = 1000, Tax1 = 130 }.SaveResTran(1);
            new SdhTransaction { ReservationID = res, ProductID = extras, Amount = 200 }.SaveResTran(1);

            // Only the accommodation charge and its levy get negative reversal rows; the query
            // keeps rows not cancelled plus reversals, so the Wine charge shows once at 200.
            SdlDB.DBServer.CancelAllTransactions1(res, true, "Room moved", false, 1, false);

            Assert.Equal(new[] { "Room with levy -990.0000", "Tourism levy -10.0000", "Wine 200.0000" },
                         SdlDB.Query("SELECT CONCAT(Comments,' ',Amount) FROM SdTransactions WHERE ReservationID=" + res + " AND (Cancel_TransactionID IS NULL OR Amount < 0) ORDER BY Comments", r => r.GetString(0)));
            // 990 + 10 + 200 = 1200, left unchanged by the cancellation.
            Assert.Equal(1200m, TestDb.Value("SELECT Balance FROM SdReservations WHERE ReservationID={0}", res));
        }

        [Fact]
        public void PaymentIsStoredNegativeWithReceiptAndBalance()
        {
            int res = addReservation();
            new SdhTransaction { ReservationID = res, ProductID = 801, Amount = 300 }.SaveResTran(1);
            SdhTransaction payment = new SdhTransaction { ReservationID = res, PaymentTypeID = 800, Amount = 120 };

            // A payment is stored with a negative amount, the payment type's name as comment and a
            // receipt row tied to it.
            Assert.True(payment.SaveResTran(1));

            Assert.Equal(-120m, TestDb.Value("SELECT Amount FROM SdTransactions WHERE TransactionID={0}", payment.TransactionID));
            Assert.Equal("Card", TestDb.Value("SELECT Comments FROM SdTransactions WHERE TransactionID={0}", payment.TransactionID));
            Assert.True(payment.ReceiptID > 0);
            Assert.Equal(payment.ReceiptID, TestDb.Count("SELECT ReceiptID FROM SdTransactions WHERE TransactionID={0}", payment.TransactionID));
            Assert.Equal(1, TestDb.Count("SELECT COUNT(*) FROM SdReceipts WHERE ReceiptID={0} AND TransactionID={1}", payment.ReceiptID, payment.TransactionID));
            // 300 charged minus 120 paid leaves 180.
            Assert.Equal(180m, TestDb.Value("SELECT Balance FROM SdReservations WHERE ReservationID={0}", res));
        }

        [Fact]
        public void TransactionWithoutReservationContactOrAccountIsRefused()
        {
            // No reservation is made here, so Init is called directly; the counts before and after
            // prove that a refused save writes no row.
            TestDb.Init();
            int before = TestDb.Count("SELECT COUNT(*) FROM SdTransactions");

            Assert.False(new SdhTransaction { ProductID = 800, Amount = 50 }.SaveResTran(1));

            Assert.Equal(before, TestDb.Count("SELECT COUNT(*) FROM SdTransactions"));
        }

        [Fact]
        public void RetainedCreditExpenseBooksItsCounterEntryOnTheVenueAccount()
        {
            int res = addReservation();
            SdhTransaction expense = new SdhTransaction(Enums.TransactionTypes.Expense) { ReservationID = res, ExpenseTypeID = (int)Enums.ExpenseTypes.RetainedCredit, Amount = 75 };

            Assert.True(expense.SaveResTran(1));

            // The counter entry is -75 on account 800 with no reservation, linked by
            // RetainedCreditSource_TransactionID, and its comment names the reservation id and the
            // contact.
            Assert.Equal(-75m, TestDb.Value("SELECT Amount FROM SdTransactions WHERE RetainedCreditSource_TransactionID={0} AND AccountID=800 AND ReservationID IS NULL", expense.TransactionID));
            Assert.Equal("Retained credit - (" + res + " - Tess Guest)", TestDb.Value("SELECT Comments FROM SdTransactions WHERE RetainedCreditSource_TransactionID={0}", expense.TransactionID));
        }
    }

    public class DateTimeExtensionsTests
    {
        [Fact]
        public void EndOfDayAndEndOfMonth()
        {
            DateTime day = new DateTime(2024, 2, 10, 8, 30, 0);
            Assert.Equal(new DateTime(2024, 2, 10, 23, 59, 59), day.ToEndOfDay());
            // 2024 is a leap year, so the end of month from 10 February is 29 February; DateTime
            // equality compares ticks, so both results must be exactly 23:59:59 with no
            // milliseconds.
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59), day.ToEndOfMonth());
        }
    }
}
