/*
 * Answers questions about one product from the product list cached in SdlCache, and gives a
 * neutral answer when the id is not in that list. Levies are read straight from the database on
 * every call, joined through SdProductLevies. The transaction code uses the tax id and the levies
 * when it prices a charge.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public class SdhProduct
    {
        public int ProductID;
        public int ProductTypeID;
        public string Name;
        public string Description;
        public decimal RRP;
        public int Tax1ID;
        public bool IsAccommodation;
    }

    public class SdlLevy
    {
        public int LevyID;
        public string Name;
        public decimal Percentage;
    }

    /// <summary>Product lookups over SdlCache.Products and the products' levies.</summary>
    public static class SdhProducts
    {
        public static SdhProduct Get(int pProductID)
        {
            return SdlCache.Products.FirstOrDefault(p => p.ProductID == pProductID);
        }

        public static bool IsNonAccommodation(int pProductID)
        {
            SdhProduct product = Get(pProductID);
            // A product id missing from the cache counts as non-accommodation, so an unknown id
            // returns true.
            return product == null || !product.IsAccommodation;
        }

        public static int GetProductTypeID(int pProductID)
        {
            SdhProduct product = Get(pProductID);
            // -1 stands for an unknown product, the same "none" value used by the id fields
            // elsewhere.
            return product == null ? -1 : product.ProductTypeID;
        }

        public static int GetProductTaxID(int pProductID)
        {
            SdhProduct product = Get(pProductID);
            return product == null ? -1 : product.Tax1ID;
        }

        /// <summary>
        /// Nothing is cached here: each call runs the join again, and a product with no rows in
        /// SdProductLevies yields no levies.
        /// </summary>
        public static List<SdlLevy> GetLevies(int pProductID)
        {
            return SdlDB.Query("SELECT l.LevyID, l.Name, l.Percentage FROM SdProductLevies pl JOIN SdLevies l ON l.LevyID=pl.LevyID WHERE pl.ProductID=" + pProductID.ToString(),
                r => new SdlLevy { LevyID = SdlDB.GetInt(r, "LevyID"), Name = SdlDB.GetString(r, "Name"), Percentage = SdlDB.GetDecimal(r, "Percentage") });
        }
    }
}
