// Stand-in for the app service (see Program.cs): the state it keeps in memory, seeded from data.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;

namespace AppService
{
    public partial class Store
    {
        public const int UnknownUser = 101;
        public const int WrongPassword = 102;
        public const int Duplicate = 103;
        public const int NotFound = 104;
        public const int InvalidSession = 105;

        public string SystemLocale { get; set; }
        public Dictionary<string, string> Resources { get; set; } = new Dictionary<string, string>();
        public SystemSettings SystemSettings { get; set; }
        public List<Role> Roles { get; set; } = new List<Role>();
        public List<StoredUser> Users { get; set; } = new List<StoredUser>();

        /// <summary>Signed-in sessions: access token to user name.</summary>
        [JsonIgnore]
        public Dictionary<string, string> Sessions { get; } = new Dictionary<string, string>();

        public static Store Load(string path)
        {
            return JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        }

        public StoredUser FindUser(string userName)
        {
            return Users.FirstOrDefault(u => string.Equals(u.User.UserName, userName, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A user's record: the user as messages carry it, and what only the service knows.</summary>
    public class StoredUser
    {
        public User User { get; set; }
        public string Password { get; set; }
        public int AvailableDays { get; set; }
        public bool ActivationCode { get; set; }
        public bool DeviceAssigned { get; set; }
        public int FailedLogins { get; set; }
        public List<SecurityQuestion> SecurityAnswers { get; set; } = new List<SecurityQuestion>();
        public FolderPreferences FolderPaths { get; set; }
    }
}
