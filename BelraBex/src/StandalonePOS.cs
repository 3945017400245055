/*
 * Row types and loaders for a stand-alone POS's lists: terminals, the categories linked to a
 * terminal, subcategories, products, modifiers, active users, tabs and rate names. Each loader
 * passes one fixed query and the row type to SdlDB.LoadRows and returns the list, with no state
 * shared between calls, so they can run in any order. The lists are related through ids: a
 * subcategory names its category, a product names its subcategory, and a modifier names its
 * product.
 */
using System.Collections.Generic;

namespace BelraBex
{
    public class POSTerminal
    {
        public int POSTerminalID { get; set; }
        public string TerminalNo { get; set; }
        public string Name { get; set; }
        public int RevGroup { get; set; }
    }

    public class POSCategory
    {
        public int POSCategoryID { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
    }

    public class POSSubCategory
    {
        public int POSSubCategoryID { get; set; }
        public int POSCategoryID { get; set; }
        public string Name { get; set; }
    }

    public class POSProduct
    {
        public int ProductID { get; set; }
        public int POSSubCategoryID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }

    public class POSModifier
    {
        public int POSModifierID { get; set; }
        public int ProductID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>The lists that a stand-alone POS works from, read from their tables.</summary>
    public static class StandalonePOS
    {
        public class User
        {
            public int UserID { get; set; }
            public string Firstname { get; set; }
            public string Lastname { get; set; }
            public string LoginName { get; set; }
        }

        public class Table
        {
            public int PosTabID { get; set; }
            public string TableNo { get; set; }
            public int UserID { get; set; }
            public System.DateTime DateOpened { get; set; }
            /// <summary>
            /// Tables.LoadAll filters on this flag, leaving closed tabs out unless asked for.
            /// </summary>
            public bool IsClosed { get; set; }
        }

        public class RateName
        {
            public int RateNameID { get; set; }
            public string Name { get; set; }
            public bool IsPackage { get; set; }
        }

        /// <summary>
        /// Terminals come in id order.
        /// </summary>
        public static List<POSTerminal> GetPOSTerminals() { return SdlDB.LoadRows<POSTerminal>("SELECT * FROM SdPosTerminals ORDER BY POSTerminalID"); }

        /// <summary>The categories the terminal shows.</summary>
        public static List<POSCategory> GetPOSCategories(int pPOSTerminalID)
        {
            // The inner join with the link table keeps only the categories linked to this
            // terminal, so a terminal with no links gets an empty list; SortOrder ranks them, and
            // Name breaks ties.
            return SdlDB.LoadRows<POSCategory>("SELECT c.* FROM SdPosCategories c JOIN SdPosTerminalCategories tc ON tc.POSCategoryID=c.POSCategoryID" +
                                               " WHERE tc.POSTerminalID=" + pPOSTerminalID + " ORDER BY c.SortOrder, c.Name");
        }

        /// <summary>
        /// Sorting on POSCategoryID first keeps each category's subcategories next to each other.
        /// </summary>
        public static List<POSSubCategory> GetPOSSubCategories() { return SdlDB.LoadRows<POSSubCategory>("SELECT * FROM SdPosSubCategories ORDER BY POSCategoryID, Name"); }

        public static List<POSProduct> GetPOSProducts()
        {
            // Name comes from SdProducts and Price from SdPosProducts, and the four selected
            // columns match POSProduct's four properties; the inner join drops any POS product row
            // with no product row.
            return SdlDB.LoadRows<POSProduct>("SELECT pp.ProductID, pp.POSSubCategoryID, p.Name, pp.Price FROM SdPosProducts pp JOIN SdProducts p ON p.ProductID=pp.ProductID ORDER BY p.Name");
        }

        /// <summary>
        /// Sorting on ProductID first keeps each product's modifiers next to each other.
        /// </summary>
        public static List<POSModifier> GetPOSModifiers() { return SdlDB.LoadRows<POSModifier>("SELECT * FROM SdPosModifiers ORDER BY ProductID, Name"); }

        public static class Users
        {
            /// <summary>The active users.</summary>
            public static List<User> LoadAll() { return SdlDB.LoadRows<User>("SELECT * FROM SdUsers WHERE IsActive=1 ORDER BY UserID"); }
        }

        public static class Tables
        {
            /// <summary>The open tables (the closed too when asked), of the user when one is given.</summary>
            public static List<Table> LoadAll(bool pShowClosed, int pActiveUserID)
            {
                // Both switches are written into the SQL. When the text from SdlDB.SQLBoolean
                // reads true, closed tabs pass as well. A user id of 0 or less turns the second
                // test into, say, "0<=0 OR UserID=0", which is true for every row, so all users'
                // tabs are listed; 7 gives "7<=0 OR UserID=7", which keeps only user 7's tabs.
                return SdlDB.LoadRows<Table>("SELECT * FROM SdPosTabs WHERE (" + SdlDB.SQLBoolean(pShowClosed) + " OR IsClosed=0) AND (" + pActiveUserID + "<=0 OR UserID=" + pActiveUserID + ") ORDER BY PosTabID");
            }
        }

        public static class Rates
        {
            /// <summary>
            /// Rate names come in alphabetical order.
            /// </summary>
            public static List<RateName> LoadAll() { return SdlDB.LoadRows<RateName>("SELECT * FROM SdRateNames ORDER BY Name"); }
        }
    }
}
