/*
 * Names tables and columns as constants so SQL text can be built from them, and wraps the Utils
 * helpers that turn a string into SQL literal text or a parameter value. Each constant must equal
 * its database name exactly, since it is placed into SQL as it stands. The nested classes group
 * the names by table.
 */
namespace SBase
{
    /// <summary>Table and column names, and SQL text for their values.</summary>
    public static class Tables
    {
        /// <summary>
        /// Delegates to Utils.SQLString: O'Brien gives 'O''Brien', and an empty or null value gives
        /// NULL when allowNull is set, else the empty literal ''.
        /// </summary>
        public static string SQLString(string table, string field, string value, bool allowNull)
        {
            return Utils.SQLString(value, allowNull);
        }

        /// <summary>
        /// Delegates to Utils.SQLStringPar to give a command parameter value: an empty value gives
        /// DBNull.Value when nulls are allowed and an empty string otherwise; any other value
        /// passes unchanged.
        /// </summary>
        public static object SQLStringParm(string table, string field, string value, bool allowNull)
        {
            return Utils.SQLStringPar(value, allowNull);
        }

        /// <summary>
        /// Names for SdAccounts: Database is the table name and pkeyid its key column, AccountID.
        /// </summary>
        public static class SdAccounts
        {
            public const string Database = "SdAccounts";
            public const string pkeyid = "AccountID";
            public const string Name = "Name";
            public const string AccountNumber = "AccountNumber";
        }

        /// <summary>
        /// Names for SdVenues, the venue's row: Database is the table name and each other constant
        /// a column read or written by name.
        /// </summary>
        public static class SdVenues
        {
            public const string Database = "SdVenues";
            public const string AccountNumber = "AccountNumber";
            /// <summary>
            /// The postal and the work address each span four columns: address, city, code and
            /// Prov.
            /// </summary>
            public const string AddressPostalAddress = "AddressPostalAddress";
            public const string AddressPostalCity = "AddressPostalCity";
            public const string AddressPostalCode = "AddressPostalCode";
            public const string AddressPostalProv = "AddressPostalProv";
            public const string AddressWorkAddress = "AddressWorkAddress";
            public const string AddressWorkCity = "AddressWorkCity";
            public const string AddressWorkCode = "AddressWorkCode";
            public const string AddressWorkProv = "AddressWorkProv";
            public const string AdminFirstName = "AdminFirstName";
            public const string AdminLastName = "AdminLastName";
            public const string AirportCode = "AirportCode";
            public const string AirportName = "AirportName";
            public const string AnniversaryEmailSubject = "AnniversaryEmailSubject";
            public const string AnniversaryMessage = "AnniversaryMessage";
            public const string Attractions = "Attractions";
            public const string AutomatedEmailMessage = "AutomatedEmailMessage";
            /// <summary>
            /// The venue's bank details are split over six columns, from BankAccountHolder to
            /// BankSwiftCode.
            /// </summary>
            public const string BankAccountHolder = "BankAccountHolder";
            public const string BankAccountNumber = "BankAccountNumber";
            public const string BankBranchCode = "BankBranchCode";
            public const string BankBranchName = "BankBranchName";
            public const string BankName = "BankName";
            public const string BankSwiftCode = "BankSwiftCode";
            public const string BirthdayEmailSubject = "BirthdayEmailSubject";
            public const string BirthdayMessage = "BirthdayMessage";
            public const string CCardCVVCode = "CCardCVVCode";
            public const string CCardHolderName = "CCardHolderName";
            public const string CCardNumber = "CCardNumber";
            /// <summary>
            /// Policies have several columns: cancellation has a conference column and two web
            /// columns further down, and the child policy has two columns.
            /// </summary>
            public const string CancellationPolicy = "CancellationPolicy";
            public const string CancellationPolicyConference = "CancellationPolicyConference";
            public const string ChildPolicy = "ChildPolicy";
            public const string ChildPolicy2 = "ChildPolicy2";
            public const string CompanyName = "CompanyName";
            public const string CompanyRegNo = "CompanyRegNo";
            public const string ContactDatabaseName = "ContactDatabaseName";
            public const string ContactDatabaseServer = "ContactDatabaseServer";
            /// <summary>
            /// Header and message columns come in pairs: Deposit, Invoice, ProForma, Quotation and
            /// Waitlist each have a Header and a Message constant.
            /// </summary>
            public const string DepositHeader = "DepositHeader";
            public const string DepositMessage = "DepositMessage";
            public const string Directions = "Directions";
            public const string DistFromAirport = "DistFromAirport";
            public const string EmailManager = "EmailManager";
            public const string EventsActivities = "EventsActivities";
            public const string GDCCharacter = "GDCCharacter";
            public const string InvoiceHeader = "InvoiceHeader";
            public const string InvoiceMessage = "InvoiceMessage";
            public const string JourneyTime = "JourneyTime";
            public const string LanguagesSpoken = "LanguagesSpoken";
            public const string LevyHeading = "LevyHeading";
            public const string MerchantNumber = "MerchantNumber";
            /// <summary>
            /// SdVenues.Name and SdAccounts.Name hold the same text, so qualifying by class is what
            /// shows which table a query means.
            /// </summary>
            public const string Name = "Name";
            public const string PetsPolicy = "PetsPolicy";
            public const string ProFormaHeader = "ProFormaHeader";
            public const string ProFormaMessage = "ProFormaMessage";
            public const string QuotationHeader = "QuotationHeader";
            public const string QuotationMessage = "QuotationMessage";
            public const string ReportServers = "ReportServers";
            public const string SagePassword = "SagePassword";
            public const string SageUserName = "SageUserName";
            public const string TelAfterHours = "TelAfterHours";
            public const string TelBusiness = "TelBusiness";
            public const string TelFax = "TelFax";
            public const string TransportType = "TransportType";
            public const string VATRegNo = "VATRegNo";
            public const string VenueType = "VenueType";
            public const string WaitlistHeader = "WaitlistHeader";
            public const string WaitlistMessage = "WaitlistMessage";
            public const string WebCancellationPolicy = "WebCancellationPolicy";
            public const string WebCancellationPolicy2 = "WebCancellationPolicy2";
            public const string WebDescriptionShort = "WebDescriptionShort";
            public const string WebSite = "WebSite";
        }
    }
}
