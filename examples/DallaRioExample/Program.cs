/*
 * Loads the example data and copies every JSON file under crs/ into example-crs, keeping the
 * subfolders, so that the interface changes only the copy. It then points venue 950 at the copy
 * and attaches console handlers to the static DallaRio events. After that it runs doInterface once
 * and polls a private busy flag until the run ends. Finally it prints the reservations,
 * transactions and month rates it finds for the venue, along with the JSON files still left in the
 * copy.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using BelraBex;

namespace DallaRioExample
{
    /// <summary>
    /// Runs the CRS interface once, as the PMS's timer would, on a fresh copy (example-crs) of the CRS folder crs/,
    /// and prints its progress and what it stored.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            SdlDB.Execute(File.ReadAllText(Path.Combine(folder, "example-data.sql")));
            string crsFolder = Path.Combine(folder, "example-crs");
            // The old copy is deleted first, so files removed by a previous run are restored from
            // crs/.
            if (Directory.Exists(crsFolder)) Directory.Delete(crsFolder, true);
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "crs"), "*.json", SearchOption.AllDirectories))
            {
                // Swapping the folder prefix maps, for example, folder/crs/a/b.json to
                // folder/example-crs/a/b.json, and the next line creates that subfolder.
                string copy = file.Replace(Path.Combine(folder, "crs"), crsFolder);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            SdlDB.Execute("UPDATE SdInterfaces SET CRSAddress=" + SBase.Utils.SQLString(crsFolder, false) + " WHERE VenueID=950");
            // The cache is reset after the UPDATE, so the line below and the interface read the
            // new CRS address.
            SdlCache.ResetAll();
            Console.WriteLine("Venue " + SdlCache.ActiveVenue.Name + ", CRS at " + SdlCache.Interfaces.CRSAddress);

            // Both handlers are attached to static events before the instance is created; the
            // redraw handler only prints a line and returns true.
            DallaRio.DallaRio.evShowTextMessage += message => Console.WriteLine("  > " + message);
            DallaRio.DallaRio.evReservationsCalendarRedraw += (products, bookings) => { Console.WriteLine("  (calendar redraw)"); return true; };
            DallaRio.DallaRio crs = new DallaRio.DallaRio();
            crs.doInterface();
            // The loop reads the private field mCRSIsBusy through reflection every 100 ms and
            // stops once it is false, so the printing starts only after the run has finished.
            FieldInfo busy = typeof(DallaRio.DallaRio).GetField("mCRSIsBusy", BindingFlags.NonPublic | BindingFlags.Instance);
            while ((bool)busy.GetValue(crs)) Thread.Sleep(100);

            Console.WriteLine("SdReservations of venue 950:");
            // The subquery joins each reservation's contact names in SortOrder into a single
            // column, which is printed as contacts.
            foreach (string row in SdlDB.Query("SELECT r.ReservationID, r.CRSFolio, r.ProductID, r.DateArrival, r.DateDepart, r.IsActive, r.IsTempStorage, r.OtherAccID, r.Balance," +
                                               " (SELECT GROUP_CONCAT(CONCAT(c.Firstname,' ',c.Lastname) ORDER BY rc.SortOrder) FROM SdReservationContacts rc JOIN SdContacts c ON c.ContactID=rc.ContactID WHERE rc.ReservationID=r.ReservationID)" +
                                               " FROM SdReservations r WHERE r.VenueID=950 ORDER BY r.ReservationID",
                         r => string.Format("  #{0} folio={1} room={2} {3:yyyy-MM-dd}..{4:yyyy-MM-dd} active={5} temp={6} account={7} balance={8:0.00} contacts={9}", r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9])))
                Console.WriteLine(row);
            Console.WriteLine("SdTransactions of venue 950:");
            foreach (string row in SdlDB.Query("SELECT ReservationID, DateEffective, ProductID, PaymentTypeID, Comments, Amount, Tax1, CRS_TransactionID, Cancel_TransactionID FROM SdTransactions WHERE VenueID=950 ORDER BY TransactionID",
                         r => string.Format("  res {0} {1:yyyy-MM-dd} product={2} payment={3} '{4}' amount={5:0.00} tax={6:0.00} crs={7} cancel={8}", r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8])))
                Console.WriteLine(row);
            // Only the month rates of rate names 950 and 951 are listed, each as name, year/month,
            // type and amount.
            Console.WriteLine("Rates: " + string.Join("; ", SdlDB.Query("SELECT CONCAT(n.Name,' ',m.RateYear,'/',m.RateMonth,' type ',m.RateType,' = ',m.Amount) FROM SdMonthRates m JOIN SdRateNames n ON n.RateNameID=m.RateNameID WHERE m.RateNameID IN (950,951)", r => r.GetString(0))));
            foreach (string file in Directory.GetFiles(crsFolder, "*.json", SearchOption.AllDirectories))
                Console.WriteLine("CRS folder: " + file.Substring(crsFolder.Length + 1));
        }
    }
}
