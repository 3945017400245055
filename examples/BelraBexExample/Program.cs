/*
 * Sets up the example database and output folders, then saves a charge and a payment on
 * reservation 900 through SdhTransaction.SaveResTran and prints the stored rows and the balance.
 * It then runs SyncAutoDocs, SyncBDCReviews and SyncSHD in turn, printing what each sync returns
 * and the outbox, PDF, mail, review, venue and JSON output that the program reads back from disk
 * and from the database.
 */
using System;
using System.IO;
using BelraBex;
using SBase;

namespace BelraBexExample
{
    /// <summary>Saves a charge and a payment on the example's reservation, runs the three data syncs, and prints what each stored or sent.</summary>
    public static class Program
    {
        public static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The SQL script is run at the start of each run, so every run starts from the rows it
            // sets up.
            SdlDB.Execute(File.ReadAllText(Path.Combine(folder, "example-data.sql")));
            // example-out is relative to the working directory rather than the base directory, and
            // it is emptied so that only this run's SMS outbox, documents and SHD record are
            // printed.
            if (Directory.Exists("example-out")) Directory.Delete("example-out", true);
            Directory.CreateDirectory("example-out");
            // The mail folder is emptied for the same reason, so the loop further down lists only
            // mails written during this run.
            string mail = "/tmp/pms-example-mail";
            if (Directory.Exists(mail)) Directory.Delete(mail, true);
            Directory.CreateDirectory(mail);

            SdhTransaction charge = new SdhTransaction(Enums.TransactionTypes.Normal);
            charge.ReservationID = 900;
            charge.ProductID = 900;
            charge.Amount = 1150;
            charge.Tax1 = 150;
            // SaveResTran(1) returns a value that is printed as is; this charge sets ProductID and
            // Tax1, while the payment below sets PaymentTypeID instead.
            Console.WriteLine("Charge saved: " + charge.SaveResTran(1));

            SdhTransaction payment = new SdhTransaction(Enums.TransactionTypes.Normal);
            payment.ReservationID = 900;
            payment.PaymentTypeID = 900;
            payment.Amount = 500;
            Console.WriteLine("Payment saved: " + payment.SaveResTran(1));

            Console.WriteLine("SdTransactions of reservation 900:");
            // Ordering by TransactionID lists the rows in the order they were inserted.
            foreach (string row in SdlDB.Query("SELECT TransactionID, ProductID, PaymentTypeID, LevyID, Comments, Amount, Tax1, ReceiptID FROM SdTransactions WHERE ReservationID=900 ORDER BY TransactionID",
                         r => string.Format("  #{0} product={1} payment={2} levy={3} '{4}' amount={5:0.00} tax={6:0.00} receipt={7}",
                                            r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7])))
                Console.WriteLine(row);
            Console.WriteLine("Reservation 900 balance: " + Convert.ToDecimal(SdlDB.Scalar("SELECT Balance FROM SdReservations WHERE ReservationID=900")).ToString("0.00"));

            // This charge on reservation 903 is saved before SyncAutoDocs runs, so its row is
            // already in the database when the sync is called.
            new SdhTransaction { ReservationID = 903, ProductID = 900, Amount = 800 }.SaveResTran(1);
            Console.WriteLine();
            Console.WriteLine("SyncAutoDocs: " + SyncAutoDocs.Sync());
            Console.WriteLine("  SMS outbox (example-out/sms-outbox.txt):");
            foreach (string line in File.ReadAllLines("example-out/sms-outbox.txt")) Console.WriteLine("    " + line);
            foreach (string file in Directory.GetFiles("example-out/documents")) Console.WriteLine("  PDF: " + file + " (" + new FileInfo(file).Length + " bytes)");
            foreach (string file in Directory.GetFiles(mail))
            {
                Console.WriteLine("  Mail: " + file);
                foreach (string line in File.ReadAllLines(file))
                    if (line.StartsWith("To:") || line.StartsWith("Cc:") || line.StartsWith("Subject:")) Console.WriteLine("    " + line);
            }
            Console.WriteLine("  Reservation 903 (deposit overdue) cancelled: " + SdlDB.Scalar("SELECT IsCancelled FROM SdReservations WHERE ReservationID=903"));

            Console.WriteLine();
            Console.WriteLine("SyncBDCReviews without a CRS address: " + SyncBDCReviews.Sync());
            // Utils.SQLString puts the path into the SQL text, and the UPDATE gives venue 900 a
            // CRS address before the second sync.
            SdlDB.Execute("UPDATE SdInterfaces SET CRSAddress=" + Utils.SQLString(Path.Combine(folder, "crs"), false) + " WHERE VenueID=900");
            // The cache is reset after the direct UPDATE, so later reads through SdlCache use the
            // changed row instead of values loaded earlier.
            SdlCache.ResetAll();
            Console.WriteLine("SyncBDCReviews with the CRS at " + SdlCache.Interfaces.CRSAddress + ": " + SyncBDCReviews.Sync());
            foreach (string row in SdlDB.Query("SELECT ReviewID, ReservationID, ContactID, Score, Comments FROM SdGuestReviews WHERE VenueID=900 ORDER BY ReviewID",
                         r => string.Format("  review {0}: reservation {1}, contact {2}, score {3:0.0}, '{4}'", r[0], r[1], r[2], r[3], r[4])))
                Console.WriteLine(row);

            Console.WriteLine();
            Console.WriteLine("SyncSHD: " + SyncSHD.Sync());
            // Query returns a list and [0] takes its first row, so this line fails if venue 900
            // has no row.
            Console.WriteLine("  " + SdlDB.Query("SELECT Version, NumberOfRooms, NumberOfWorkstations FROM SdVenues WHERE VenueID=900",
                                                  r => string.Format("SdVenues 900: Version={0} NumberOfRooms={1} NumberOfWorkstations={2}", r[0], r[1], r[2]))[0]);
            Console.WriteLine("  SHD record (example-out/shd-record.json): " + File.ReadAllText("example-out/shd-record.json").Trim());
        }
    }
}
