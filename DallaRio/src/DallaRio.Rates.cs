/*
 * Fetches the venue's rates from the web service and saves them one by one through the database
 * server. It counts the rates that saved, logs each one that failed, and clears the cached rate
 * names once any rate has saved.
 */
using System;
using BelraBex;
using SPMS2CRS;

namespace DallaRio
{
    public partial class DallaRio
    {
        #region Download Rates
        private void downloadRates(SdlVenueInfo pActiveVenue)
        {
            try
            {
                writeLog("Downloading Rates", null);

                CRSRate[] rates = SdlDB.PMS2WEB.GetVenueRates(pActiveVenue.VenueID);
                int saved = 0;
                foreach (CRSRate rate in rates)
                {
                    if (SdlDB.DBServer.SaveCRSRate(rate))
                        saved++;
                    else
                        writeLog("Could not save rate - (" + rate.RateName + " " + rate.Year + "/" + rate.Month + ")", null);
                }

                // The cache is dropped only when at least one rate has saved; if none saved, it
                // stays as it was.
                if (saved > 0)
                    SdlCache.RateNames = null;

                writeLog("Downloaded Rates - (" + saved + ")", null);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the download itself, is logged and not
                // rethrown; rates saved before the failure stay saved.
                writeLog("", ex);
            }
        }
        #endregion
    }
}
