// Stand-in for the app service: a server that commands docking stations and instruments and keeps
// users, devices and their records. It answers the web app's SendMessage calls on 127.0.0.1 from
// state kept in memory, seeded from data.json. Usage: AppService.exe <settings.ini> [data.json]
using System;
using System.IO;
using System.Threading;
using com.honeywell.usp.Fog.IniConfig;

namespace AppService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AppService.exe <settings.ini> [data.json]");
                return 2;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            string url = "";
            IniUtil.GetKey(CommonConstants.guid, args[0], CommonConstants.iniFileSotera, CommonConstants.iniFileApiService, ref url, "");
            using (var host = new AppServiceHost(url, Store.Load(dataFile)))
            {
                host.Start();
                Console.WriteLine("App service stand-in listening on " + url);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
