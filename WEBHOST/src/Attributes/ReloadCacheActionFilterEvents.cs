/*
 * Prepares the database and caches for each request. Outside a shared server, and either off a
 * development PC or on the DEVBOX-PC machine, it creates the SdlDB instance once. For POST, PUT or
 * DELETE requests whose path is not on an exclusion list, it also resets the database server
 * cache. SdlCache.ResetAll then runs whenever the earlier steps have not thrown. Any exception is
 * logged as an error and swallowed, so the request still goes on to its action.
 */
#region Usings
using SBase;
using BelraBex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
#endregion

namespace WEBHOST.Attributes
{
    public class ReloadCacheActionFilterEvents
    {
        public static void ReloadCache(HttpRequestMessage pRequest)
        {
            try
            {
                if (!SBase.Utils.IsSharedServer())
                {
                    // Development PCs other than DEVBOX-PC skip the database setup and the reset,
                    // but still reach ResetAll below.
                    if (!SdlCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
                    {
                        string AbsoluteURL = pRequest.RequestUri.AbsoluteUri;
                        string Method = pRequest.Method.Method.ToUpper();
                        bool Debug = AbsoluteURL.Contains("/LordaliaWEBDebug/") || AbsoluteURL.Contains("/LordaliaWEBDemo/") || AbsoluteURL.Contains("/localhost:");
                        if (Debug)
                        {
                            SBase.Utils.WriteLog("Attempting Cache Reload", SBase.Utils.LogType.Aurora);
                            SBase.Utils.WriteLog(Method + " - " + AbsoluteURL, SBase.Utils.LogType.Aurora);
                        }
                        // SdlDB.Active is a static flag. The first request to get here constructs
                        // SdlDB for the WEBHOST app type, and the flag makes later requests skip
                        // this step.
                        if (!SdlDB.Active)
                        {
                            SdlDB.WriteLog("Server Started", SdlDB.LogType.Aurora);
                            new SdlDB(ShAppTypes.WEBHOST);
                            SdlDB.Active = true;
                        }
                        // Only these changing verbs reset the database cache. GET requests leave
                        // it as it is.
                        if (Method == "POST" || Method == "PUT" || Method == "DELETE")
                        {
                            string[] _IgnoreReload =
                                    {
                                        "/LordaliaServer/web/SaveReservation",
                                        "/LordaliaServer/web/SaveReservationTransaction",
                                        "/LordaliaServer/web/RemoveReservation",
                                        "/LordaliaServer/web/SaveWizardReservation",
                                        "/LordaliaServer/web/ReservationExist",
                                        "/LordaliaServer/web/SaveInvoice",
                                        /*
                                         * Send Email
                                         */
                                        "/LordaliaServer/web/SaveHTMLDoc",
                                        "/LordaliaServer/web/LoadHTMLDocWithVariables",
                                        "/LordaliaServer/web/UserExist",
                                        "/LordaliaServer/web/SendEmail",
                                        /*
                                         * Contact Logging
                                         */
                                        "/LordaliaServer/web/SaveContact",
                                        "/LordaliaServer/web/SearchContact",
                                        "/LordaliaServer/web/ContactSearchSave"
                                    };
                            // The entries are lowercased, and the request path is lowercased too,
                            // so the match ignores case. It compares the whole AbsolutePath, which
                            // has no query string. So a POST to
                            // "/LordaliaServer/web/SaveInvoice?id=1" matches and does not reset,
                            // but a path with a trailing slash added would not match.
                            List<string> IgnoreReload = new List<string>();
                            foreach (string URL in _IgnoreReload)
                            {
                                IgnoreReload.Add(URL.ToLower());
                            }
                            if (!IgnoreReload.Contains(pRequest.RequestUri.AbsolutePath.ToLower()))
                            {
                                if (Debug)
                                {
                                    SdlDB.WriteLog("Cache Reloaded - " + AbsoluteURL, SdlDB.LogType.Aurora);
                                }
                                SdlDB.DBServer.ResetCache();
                            }
                        }
                    }
                }
                // ResetAll sits outside every condition, so it also runs on shared servers, on
                // development PCs and for GET requests.
                SdlCache.ResetAll();
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
            }
        }
    }
}
