/*
 * Pulls guest reviews through SdlContact when the interface settings hold a CRS address. A missing
 * address counts as success. Exceptions are logged and end in false after the same abort-and-reset
 * step as the other sync methods.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SPMS2CRS;

namespace BelraBex
{
    public class SyncBDCReviews
    {
        public static bool Sync()
        {
            try
            {
                if (String.IsNullOrEmpty(SdlCache.Interfaces.CRSAddress))
                    return true;

                string errorMsg;
                // The retrieval's own result is returned, and its error message is discarded.
                return SdlContact.RetrieveBDCGuestReviews(out errorMsg);
            }
            catch (Exception ex)
            {
                SdlDB.APIWriteLog(SdlCache.ActiveVenue.VenueID, ex, SdlDB.LogType.DataSync);
            }

            try
            {
                Thread.CurrentThread.Abort();
            }
            catch (ThreadAbortException)
            {
                Debug.Print("Thread Aborted!");
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                SdlDB.APIWriteLog(SdlCache.ActiveVenue.VenueID, ex, SdlDB.LogType.DataSync);
            }
            return false;
        }
    }
}
