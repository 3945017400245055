/*
 * Declares the enumerations the PMS shares, most of them nested in Enums; a member's explicit
 * number is its integer value in casts and comparisons.
 */
namespace SBase
{
    /// <summary>The PMS's programs, each starting the database side for itself.</summary>
    public enum ShAppTypes { PMS, WEBHOST }

    public static class Enums
    {
        public enum TransactionTypes { Normal = 0, Income = 1, Expense = 2, OpenBalance = 3 }
        public enum PaymentTypes { OnlineCommission = 20 }
        public enum ExpenseTypes { RetainedCredit = 3 }
        public enum FiscalDevice { None = 0, ZIMRA = 1 }
        public enum TaxLabels { C2 }
        public enum SkinTypes { Default = 0, Skin1 = 1 }
        public enum AutomatedCorrespondenceType { ResConfirmation, Transactions }
        public enum HTMLDocType { Custom }
        public enum InvoiceType { Custom }
        public enum ActivityCategory { ModSetup }
        public enum AccountTypes { IntGroundHandler }
        public enum CreditCardTypes { Unknown, MasterCard, Visa, Amex, Diners }
        /// <summary>
        /// Loyalty is 1 and each later member counts on by one, so Staah is 2 and HostelWorld is
        /// 12; adding a member mid-list renumbers every member after it.
        /// </summary>
        public enum ExternalBookingSource { Loyalty = 1, Staah, Synxis, Booking, NightsBridge, Expedia, Agoda, TripAdvisor, Sabre, MyAllocator, TravelBook, HostelWorld }
    }
}
