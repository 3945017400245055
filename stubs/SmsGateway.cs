// Stand-in for the SMS gateway that the PMS sends guests' text messages through.
// It sends nothing: each message is appended, with its number, to the outbox file
// named by the appSetting SmsOutbox (default sms-outbox.txt beside the program).
using System;
using System.IO;

namespace SmsGateway
{
    public static class SmsGatewayClient
    {
        public static string Outbox
        {
            get { return SBase.Utils.GetSetting("SmsOutbox", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sms-outbox.txt")); }
        }

        public static bool Send(string pNumber, string pText)
        {
            if (string.IsNullOrEmpty(pNumber)) return false;
            File.AppendAllText(Outbox, pNumber + "\t" + pText.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
            return true;
        }
    }
}
