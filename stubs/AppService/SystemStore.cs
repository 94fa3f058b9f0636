// Stand-in for the app service (see Program.cs): the state of system settings, licences,
// registration, migrations and log uploads, seeded from data.json (SystemSettings and the keys below).
using System.Collections.Generic;
using com.honeywell.usp.message.device.operations;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;

namespace AppService
{
    public partial class Store
    {
        /// <summary>Every licence and registration request: the licence server refuses them all.</summary>
        public const int LicenceRefused = 120;
        public const int InvalidSetting = 121;
        /// <summary>A test e-mail or a proxy check that could not reach its server.</summary>
        public const int NotReachable = 122;

        public EmailSettings EmailSettings { get; set; }
        public ProxyServerConfiguration ProxyServer { get; set; }
        public RTMConfig RTMConfig { get; set; }
        public IqMigrationConfig IqMigrationConfig { get; set; }
        public int MigrationReminder { get; set; }

        /// <summary>Network parameters sent to devices, by serial number.</summary>
        public Dictionary<string, DeviceCommonInfo> NetworkParams { get; set; } = new Dictionary<string, DeviceCommonInfo>();

        [JsonIgnore]
        public List<QueuedJob> Migrations { get; } = new List<QueuedJob>();

        [JsonIgnore]
        public Dictionary<string, QueuedJob> LogUploads { get; } = new Dictionary<string, QueuedJob>();

        public bool IsSignedIn(string accessToken)
        {
            return accessToken != null && Sessions.ContainsKey(accessToken);
        }
    }

    /// <summary>
    /// A queued migration or log upload: each status read works off one item, so later reads
    /// report progress and, at the end, what was done and what failed.
    /// </summary>
    public class QueuedJob
    {
        public string RequestId { get; } = System.Guid.NewGuid().ToString();
        /// <summary>The MessageGUID of the envelope that started it; its request result reads the job.</summary>
        public string MessageGUID { get; set; }
        public List<string> Items { get; set; } = new List<string>();
        public int Done { get; set; }
        public List<string> Succeeded { get; } = new List<string>();
        public List<string> Failed { get; } = new List<string>();

        public bool IsFinished
        {
            get { return Done >= Items.Count; }
        }

        public int Progress
        {
            get { return Items.Count == 0 ? 100 : Done * 100 / Items.Count; }
        }

        public string Status
        {
            get { return !IsFinished ? "InProgress" : Failed.Count == 0 ? "Completed" : Succeeded.Count == 0 ? "Failed" : "CompletedWithErrors"; }
        }

        /// <summary>Works off the next item with step, which tells whether it succeeded.</summary>
        public void Step(System.Func<string, bool> step)
        {
            if (IsFinished)
            {
                return;
            }
            string item = Items[Done++];
            (step(item) ? Succeeded : Failed).Add(item);
        }
    }
}
