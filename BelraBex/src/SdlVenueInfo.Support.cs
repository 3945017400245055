using System.Linq;

namespace BelraBex
{
  public partial class SdlVenueInfo {
    public string AccountNumber { get { return mAccountNumber; } }
    public int DepositDue { get { return mDepositDue; } }
    public int CurrencyNumber { get { return mCurrencyNumber; } }
    public int PrimaryTaxCode { get { return mPrimaryTaxCode; } }
    public decimal DepositPercentage { get { return mDepositPercentage; } }
    public string Version { get { return mVersion; } }
    public int NumberOfRooms { get { return mNumberOfRooms; } }
    public int NumberOfWorkstations { get { return mNumberOfWorkstations; } }

    /// <summary>
    /// Brings the venue's support details up to what this installation has (the program's version,
    /// its rooms and its workstations) and saves the venue.
    /// </summary>
    public bool UpdateVenueSupport() {
      mVersion = typeof(SdlVenueInfo).Assembly.GetName().Version.ToString();
      // Rooms are counted as the cached products flagged IsAccommodation, so this figure follows
      // the product list.
      mNumberOfRooms = SdlCache.Products.Count(p => p.IsAccommodation);
      mNumberOfWorkstations = System.Convert.ToInt32(SdlDB.Scalar("SELECT COUNT(*) FROM SdPosTerminals"));
      // This always saves as an update of the existing row. NumberOfSites keeps whatever value the
      // object already holds.
      return doSave(mVenueID, false);
    }
  }
}
