// Stand-in for the Windows service "IGCCService" that the tray reaches through IGCCClient
// (PellaRel.ZALSAREL.Proxies). It hosts IIGCC on http://127.0.0.1:IGCC_SERVICE_PORT/IGCC (default
// 47321, loopback only) over BasicHttpBinding, the endpoint the tray's config names, prints each call
// it serves and runs until Enter is pressed or stdin ends (or for ever with --wait).
using System;
using System.ServiceModel;
using System.Threading;
using PellaRel.ZALSAREL.Proxies;

namespace IGCCService
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("IGCC_SERVICE_PORT"), out port))
                port = 47321;
            var address = new Uri($"http://127.0.0.1:{port}/IGCC");
            var host = new ServiceHost(new IGCCService(), address);
            host.AddServiceEndpoint(typeof(IIGCC), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine($"IGCCService stand-in listening on {address}");
            if (Array.IndexOf(args, "--wait") >= 0)
                Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            host.Close();
            return 0;
        }
    }
}
