using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The venue's conference invoice setup, one row of SdConfInvoiceSetup per venue.</summary>
    public class SdlConfInvoiceSetup
    {
        private readonly int mVenueID;

        public SdlConfInvoiceSetup(int pVenueID)
        {
            mVenueID = pVenueID;
        }

        /// <summary>A new venue gets its setup row; an existing one keeps the row it has.</summary>
        public bool Save(bool pIsNew)
        {
            if (!pIsNew) return true;
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("INSERT INTO SdConfInvoiceSetup (VenueID) VALUES (" + mVenueID.ToString() + ")");
                return db.ExecuteNonQuery() == 1;
            }
        }
    }
}
