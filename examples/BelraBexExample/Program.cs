using System;
using System.IO;
using BelraBex;
using SBase;

namespace BelraBexExample
{
    /// <summary>Saves a charge and a payment on the example's reservation and prints what was stored.</summary>
    public static class Program
    {
        public static void Main()
        {
            SdlDB.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example-data.sql")));

            SdhTransaction charge = new SdhTransaction(Enums.TransactionTypes.Normal);
            charge.ReservationID = 900;
            charge.ProductID = 900;
            charge.Amount = 1150;
            charge.Tax1 = 150;
            Console.WriteLine("Charge saved: " + charge.SaveResTran(1));

            SdhTransaction payment = new SdhTransaction(Enums.TransactionTypes.Normal);
            payment.ReservationID = 900;
            payment.PaymentTypeID = 900;
            payment.Amount = 500;
            Console.WriteLine("Payment saved: " + payment.SaveResTran(1));

            Console.WriteLine("SdTransactions of reservation 900:");
            foreach (string row in SdlDB.Query("SELECT TransactionID, ProductID, PaymentTypeID, LevyID, Comments, Amount, Tax1, ReceiptID FROM SdTransactions WHERE ReservationID=900 ORDER BY TransactionID",
                         r => string.Format("  #{0} product={1} payment={2} levy={3} '{4}' amount={5:0.00} tax={6:0.00} receipt={7}",
                                            r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7])))
                Console.WriteLine(row);
            Console.WriteLine("Reservation 900 balance: " + Convert.ToDecimal(SdlDB.Scalar("SELECT Balance FROM SdReservations WHERE ReservationID=900")).ToString("0.00"));
        }
    }
}
