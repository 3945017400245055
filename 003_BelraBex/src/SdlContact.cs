using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A guest or a company's contact person, one row of SdContacts.</summary>
    public partial class SdlContact
    {
        public int ContactID { get; set; } = -1;
        public int VenueID { get; set; } = -1;
        public int accountID { get; set; } = -1;
        public string Firstname { get; set; } = "";
        public string Lastname { get; set; } = "";
        public string EmailAddress { get; set; } = "";
        public string TelNumberCell { get; set; } = "";

        public SdlContact() { }

        public SdlContact(int pContactID)
        {
            SdlDB.LoadRow(this, "SdContacts", "ContactID=" + pContactID.ToString());
        }
    }

    /// <summary>A company, agent or other account, one row of SdAccounts.</summary>
    public partial class SdlAccount
    {
        public int AccountID { get; set; } = -1;
        public string Name { get; set; } = "";
        public string AccountNumber { get; set; } = "";
        public string emailAddress { get; set; } = "";

        public SdlAccount() { }

        public SdlAccount(int pAccountID)
        {
            SdlDB.LoadRow(this, "SdAccounts", "AccountID=" + pAccountID.ToString());
        }

        /// <summary>The contact people of the account.</summary>
        public static List<SdlContact> GetContacts(int pAccountID)
        {
            List<int> ids = SdlDB.Query("SELECT ContactID FROM SdContacts WHERE AccountID=" + pAccountID.ToString() + " ORDER BY ContactID", r => r.GetInt32(0));
            return ids.ConvertAll(id => new SdlContact(id));
        }
    }
}
