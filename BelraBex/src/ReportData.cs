using System;

namespace BelraBex
{
    /// <summary>The day-end's ledgers: what each ledger report is asked for.</summary>
    public class DayEndAnalysisClass
    {
        /// <summary>The deposits held, at the end of LedgerDate, for reservations arriving after it.</summary>
        public class DepositLedgerPrintingData
        {
            public DateTime LedgerDate;
        }

        /// <summary>The accounts' balances at the end of LedgerDate; of one account when AccountID is given.</summary>
        public class DebtorLedgerPrintingData
        {
            public DateTime LedgerDate;
            /// <summary>
            /// Unset fields keep their defaults: 0 here and DateTime.MinValue for LedgerDate.
            /// </summary>
            public int AccountID;
        }

        /// <summary>The guests' (reservations') balances at the end of LedgerDate; those at nil too when asked.</summary>
        public class GuestLedgerPrintingData
        {
            public DateTime LedgerDate;
            /// <summary>
            /// Defaults to false, so nil balances are left out unless it is set.
            /// </summary>
            public bool IncludeZeroBalances;
        }
    }

    public class CashupManagement
    {
        /// <summary>A user whose cashups the management summary lists.</summary>
        public class ManagementUsersData
        {
            /// <summary>
            /// Defaults to 0 when not set.
            /// </summary>
            public int UserID;
        }
    }
}
