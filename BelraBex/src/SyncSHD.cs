/*
 * Refreshes the active venue's support data, then pushes venue information through PMS2SHD along
 * with the GuestRevu and Majestic interface flags. Returns true when both calls complete. An
 * exception in either call is logged against the venue and yields false after the abort-and-reset
 * step.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SPMS2CRS;
using System.Windows.Forms;
using BelraBex;
using BelraBex.SHD;

namespace BelraBex
{
    public class SyncSHD
    {
        public static bool Sync()
        {
            try
            {
                // Runs before the push, so the venue's support data is updated before PMS2SHD is
                // called.
                SdlCache.ActiveVenue.UpdateVenueSupport();
                PMS2SHD.UpdateVenueInfo(SdlCache.Interfaces.GuestRevuActive, SdlCache.Interfaces.MajesticActive);
                return true;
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
