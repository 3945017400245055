// Stand-in for the client of the SHD support-desk web service. It talks to no server: each venue update it is
// asked to send is appended as one JSON line to the file of the appSetting SHDRecord (default shd-record.json beside the program).
using System;
using System.IO;
using Newtonsoft.Json;

namespace BelraBex.SHD
{
    public static class PMS2SHD
    {
        public static string RecordFile
        {
            get { return SBase.Utils.GetSetting("SHDRecord", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shd-record.json")); }
        }

        public static bool UpdateVenueInfo(bool pGuestRevuActive, bool pMajesticActive)
        {
            SdlVenueInfo venue = SdlCache.ActiveVenue;
            var info = new
            {
                venue.VenueID, venue.Name, venue.AccountNumber, venue.Version, venue.NumberOfRooms, venue.NumberOfWorkstations,
                GuestRevuActive = pGuestRevuActive, MajesticActive = pMajesticActive, Sent = DateTime.Now
            };
            File.AppendAllText(RecordFile, JsonConvert.SerializeObject(info) + Environment.NewLine);
            return true;
        }
    }
}
