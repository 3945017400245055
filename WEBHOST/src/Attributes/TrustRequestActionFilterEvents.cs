/*
 * Decides whether a request is trusted by matching its Origin header against a fixed list of
 * hosts. The check only runs off a development PC or on the DEVBOX-PC machine. Elsewhere, or when
 * there is no Origin header, it returns false. Every Origin value is logged before matching, and
 * any exception is logged and also gives false.
 */
#region Usings
using BelraBex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
#endregion

namespace WEBHOST.Attributes
{
    public class TrustRequestActionFilterEvents
    {
        public static bool TrustedUserRequest(HttpRequestMessage pRequest)
        {
            try
            {
                if(!SdlCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
                {
                    /*
                     * Leave these here to check the URLS Used
                     */
                    if (pRequest.Headers.Contains("Origin"))
                    {
                        foreach(string Origin in pRequest.Headers.GetValues("Origin"))
                        {
                            SBase.Utils.WriteLog("PATH - " + Origin, SBase.Utils.LogType.Aurora);
                        }
                        string AbsoluteURL = pRequest.RequestUri.AbsoluteUri;
                        if(string.IsNullOrEmpty(AbsoluteURL))
                        {
                            return false;
                        }
                        List<string> Trusted = new List<string>();
                        string[] TrustedURLs =
                            {
                                "services.hostingportal.example/LordaliaWEB/",
                                "192.168.0.227/LordaliaWEBDebug/",
                                "192.168.0.227/LordaliaWEBDemo/",
                                "devgateway.example/LordaliaWEBDebug/",
                                "devgateway.example/LordaliaWEBDemo/",
                            };
                        foreach(string URL in TrustedURLs)
                        {
                            Trusted.Add(URL.ToLower());
                        }
                        return pRequest.Headers.GetValues("Origin").Any(Origin => Uri.TryCreate(Origin, UriKind.Absolute, out Uri OriginURL) && Trusted.Any(URL => URL.StartsWith(OriginURL.Authority.ToLower() + "/")));
                    }
                    else
                    {
                        SBase.Utils.WriteLog("No Origin", SBase.Utils.LogType.Aurora);
                    }
                }
            }
            catch(Exception pE)
            {
                SBase.Utils.WriteLog("Failed to Check Trusted URL", SBase.Utils.LogType.Aurora);
                SBase.Utils.WriteLog(pE, SBase.Utils.LogType.Aurora);
            }
            // This is reached with no Origin header, on other development PCs, or after an
            // exception, and each case is treated as untrusted.
            return false;
        }
    }
}
