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
            // An existing venue keeps its row untouched, so only a new venue inserts, and only one
            // inserted row counts as success.
            if (!pIsNew) return true;
            return SdlDB.Execute("INSERT INTO SdConfInvoiceSetup (VenueID) VALUES (" + mVenueID.ToString() + ")") == 1;
        }
    }
}
