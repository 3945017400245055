using System;
using System.Threading;
using System.Web.Http;
using System.Web.Http.SelfHost;

namespace WEBHOST
{
    /// <summary>Self-hosts WEBController under LordaliaServer/web/ on the base address of the first argument, else of the appSetting BaseAddress.</summary>
    public static class Program
    {
        public static HttpSelfHostConfiguration CreateConfiguration(string pBaseAddress)
        {
            HttpSelfHostConfiguration config = new HttpSelfHostConfiguration(pBaseAddress);
            // Every action goes by its method name to the single WEB controller, and there is no
            // id segment.
            config.Routes.MapHttpRoute("web", "LordaliaServer/web/{action}", new { controller = "WEB" });
            // Mono's HttpListener holds a pool thread for every pending request; the default (100 per processor) uses the whole pool up.
            config.MaxConcurrentRequests = 8;
            return config;
        }

        public static void Main(string[] args)
        {
            // A command-line argument wins over the setting. It should end in a slash, because the
            // console line appends the route path to it directly.
            string baseAddress = args.Length > 0 ? args[0] : SBase.Utils.GetSetting("BaseAddress", "http://127.0.0.1:8090/");
            using (HttpSelfHostServer server = new HttpSelfHostServer(CreateConfiguration(baseAddress)))
            {
                server.OpenAsync().Wait();
                Console.WriteLine("WEBHOST listening on " + baseAddress + "LordaliaServer/web/");
                // The server stays open until the process ends.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
