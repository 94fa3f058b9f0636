// Stand-in for the app service: a server that commands docking stations and instruments and keeps
// users, devices and their records. It answers the web app's SendMessage calls on 127.0.0.1 from
// state kept in memory, seeded from data.json. Usage: AppService.exe <settings.ini> [data.json]
using System;
using System.IO;
using com.honeywell.usp.Fog.IniConfig;
using Mono.Unix;
using Mono.Unix.Native;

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
            using (Start(args[0], dataFile))
            {
                Console.WriteLine("App service stand-in listening where " + args[0] + " says");
                // Stops on SIGTERM (./run's kill) or SIGINT, so that the INI's ready flag goes back to 0.
                UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) });
            }
            return 0;
        }

        /// <summary>Starts the stand-in where the INI's ApiService says, with that INI as its SettingsFile.</summary>
        public static AppServiceHost Start(string settingsFile, string dataFile)
        {
            string url = "";
            IniUtil.GetKey(CommonConstants.guid, settingsFile, CommonConstants.iniFileSotera, CommonConstants.iniFileApiService, ref url, "");
            var host = new AppServiceHost(url, Store.Load(dataFile)) { SettingsFile = settingsFile };
            host.Start();
            return host;
        }
    }
}
