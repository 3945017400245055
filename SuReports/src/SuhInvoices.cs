/*
 * Declares part of an invoice report form: a numbered list of report kinds and two small value
 * types pairing an ID with a product ID or a name.
 */
using System.Windows.Forms;
using BelraBex;
using SPMS2CRS;


namespace SuReports
{
    public partial class SuhInvoices : FormTemplate
    {
        /// <summary>
        /// A default instance has both IDs set to zero.
        /// </summary>
        private struct FunctionIDProductID
        {
            public int mProductID;
            public int mFunctionID;
        }

        /// <summary>
        /// Values are explicit and skip 4, 6, 7, 9–12 and 19, so casting 4 gives an unnamed
        /// ReportName.
        /// </summary>
        public enum ReportName
        {
            ActiveInvoicesDetailed = 0,
            CancelledInvoicesDetailed = 1,
            DailyActiveInvoicesProd = 2,
            DailyActiveInvoicesProdType = 3,
            AgedAnalInvoices = 5,
            Invoices = 8,
            InvDepartmental = 13,
            DetailedActiveCompanyInvoices = 14,
            DetailedCancelledCompanyInvoices = 15,
            DetailedActiveAccountInvoices = 16,
            DetailedCancelledAccountInvoices = 17,
            InvoiceByGLCode = 18,
            ConferenceInvoices = 20,
            DetailedSumInvoicesActive = 21,
            DetailedSumInvoicesCanc = 22,
            ReservationInvoices = 23,
            TaxReturn = 24,
            CreditNotes = 25
        }

        /// <summary>
        /// In a default instance mID is zero and mName is null.
        /// </summary>
        public struct myNameIDItem {
            public int mID;
            public string mName;
        }
    }

}
