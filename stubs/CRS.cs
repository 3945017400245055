// Stand-in for the CRS (central reservation system) web service: its contract classes and its PMS2WEB client.
// It talks to no server. Its data lives in the folder that the CRS address names (SdInterfaces.CRSAddress):
//   reviews.json   the Booking.com guest reviews that the CRS holds (a JSON array of BDCGuestReview), written by a tester.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SPMS2CRS
{
    [Serializable]
    public class BDCGuestReview
    {
        public int ReviewID;
        public int VenueID;
        public int CRSFolio;
        public DateTime ReviewDate;
        public decimal Score;
        public string Comments;
    }

    public class PMS2WEB
    {
        private readonly string mFolder;

        public PMS2WEB(string pAddress)
        {
            if (!Directory.Exists(pAddress)) throw new Exception("The CRS at " + pAddress + " cannot be reached");
            mFolder = pAddress;
        }

        private List<T> readList<T>(string pFile)
        {
            string path = Path.Combine(mFolder, pFile);
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) : new List<T>();
        }

        /// <summary>The Booking.com reviews that the CRS holds for the venue.</summary>
        public BDCGuestReview[] GetBDCGuestReviews(int pVenueID)
        {
            return readList<BDCGuestReview>("reviews.json").Where(r => r.VenueID == pVenueID).ToArray();
        }
    }
}
