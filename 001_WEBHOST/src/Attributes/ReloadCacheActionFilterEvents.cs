#region Usings
using SBase;
using GarletorBase.LordaliaWCF.Enums;
using GarletorBase;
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
                    if (!GarletorCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
                    {
                        string AbsoluteURL = pRequest.RequestUri.AbsoluteUri;
                        string Method = pRequest.Method.Method.ToUpper();
                        bool Debug = AbsoluteURL.Contains("/LordaliaWEBDebug/") || AbsoluteURL.Contains("/LordaliaWEBDemo/") || AbsoluteURL.Contains("/localhost:");
                        if (Debug)
                        {
                            SBase.Utils.WriteLog("Attempting Cache Reload", SBase.Utils.LogType.Aurora);
                            SBase.Utils.WriteLog(Method + " - " + AbsoluteURL, SBase.Utils.LogType.Aurora);
                        }
                        if (!GarletorBase.GarletorDB.Active)
                        {
                            GarletorBase.GarletorDB.WriteLog("Server Started", GarletorBase.GarletorDB.LogType.Aurora);
                            new GarletorBase.GarletorDB(ShAppTypes.WEBHOST);
                            GarletorBase.GarletorDB.Active = true;
                        }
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
                            List<string> IgnoreReload = new List<string>();
                            foreach (string URL in _IgnoreReload)
                            {
                                IgnoreReload.Add(URL.ToLower());
                            }
                            if (!IgnoreReload.Contains(AbsoluteURL.ToLower()))
                            {
                                if (Debug)
                                {
                                    GarletorBase.GarletorDB.WriteLog("Cache Reloaded - " + AbsoluteURL, GarletorBase.GarletorDB.LogType.Aurora);
                                }
                                GarletorDB.DBServer.ResetCache();
                            }
                        }
                    }
                }
                GarletorCache.ResetAll();
            }
            catch (Exception pE)
            {
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Error);
            }
        }
    }
}
