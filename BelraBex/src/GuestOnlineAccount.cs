using SmsGateway;

namespace BelraBex
{
    public static class GuestOnlineAccount
    {
        /// <summary>Sends the text to the cell number of the reservation's guest through the SMS gateway.</summary>
        public static bool SendSMS(SdhReservation pReservation, string pText, int pUserID)
        {
            SdlContact guest = new SdlContact(pReservation.ContactID);
            // The result is logged whether or not the SMS went. The user appears only in the log.
            bool sent = SmsGatewayClient.Send(guest.TelNumberCell, pText);
            SdlDB.WriteLog((sent ? "SMS sent to " : "No SMS sent to ") + guest.TelNumberCell + " for reservation " + pReservation.ReservationID + " by user " + pUserID, SdlDB.LogType.DataSync);
            return sent;
        }
    }
}
