// Stand-in for the app service (see Program.cs): the user accounts' state beside the user records of
// Store.cs: the security questions to choose from, password reset tokens, the mail it sends and the
// user import from a spreadsheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.honeywell.usp.message.models.user;
using ExcelDataReader;
using Newtonsoft.Json;

namespace AppService
{
    public partial class Store
    {
        public const int UserExists = 100;
        public const int InvalidInput = 106;
        public const int AccountLocked = 107;
        public const int AccountInactive = 108;
        public const int PasswordMismatch = 109;
        public const int WrongAnswers = 110;

        /// <summary>User import answers: those the web app's ImportUsers maps to its messages.</summary>
        public const int ImportInProgress = 100;
        public const int ImportFailed = 1;
        public const int ImportFileInUse = 90;
        public const int ImportNoFile = 91;
        public const int ImportNoAccess = 92;
        public const int ImportColumnsDiffer = 501;
        public const int ImportNoRows = 502;
        public const int ImportNoSheet = 504;
        public const int ImportRowLimit = 500;
        public const string ImportSheet = "userimport";
        public static readonly string[] ImportColumns = { "UserName", "FirstName", "MiddleName", "LastName", "Email", "Phone", "Role", "Supervisor" };

        /// <summary>User status as the user list filters it.</summary>
        public const int Active = 0;
        public const int Locked = 1;
        public const int Inactive = 2;
        public const int LockAfterFailedLogins = 3;

        /// <summary>The questions a user chooses from.</summary>
        public List<SecurityQuestion> SecurityQuestions { get; set; } = new List<SecurityQuestion>();

        /// <summary>Tokens that right answers to the security questions give: token to user name.</summary>
        [JsonIgnore]
        public Dictionary<string, string> ResetTokens { get; } = new Dictionary<string, string>();

        /// <summary>The mails sent, newest last.</summary>
        [JsonIgnore]
        public List<SentMail> Outbox { get; } = new List<SentMail>();

        /// <summary>The last import: ImportInProgress while it runs, then 0, or ImportFailed when a row was refused.</summary>
        [JsonIgnore]
        public int ImportStatus { get; set; }

        public StoredUser SessionUser(string accessToken)
        {
            string userName;
            return accessToken != null && Sessions.TryGetValue(accessToken, out userName) ? FindUser(userName) : null;
        }

        /// <summary>Checks a user's email and roles, and fills in each role's name.</summary>
        public int CheckUser(User user)
        {
            if (user == null || string.IsNullOrWhiteSpace(user.UserName) || string.IsNullOrWhiteSpace(user.Email) || user.Role.Count == 0)
            {
                return InvalidInput;
            }
            foreach (Role role in user.Role)
            {
                Role known = Roles.FirstOrDefault(r => r.RoleId == role.RoleId);
                if (known == null)
                {
                    return InvalidInput;
                }
                role.RoleName = known.RoleName;
            }
            return 0;
        }

        /// <summary>Adds a user with a password nobody knows yet, to be activated at first sign-in.</summary>
        public int AddNewUser(User user)
        {
            int check = CheckUser(user);
            if (check != 0)
            {
                return check;
            }
            if (FindUser(user.UserName) != null)
            {
                return Duplicate;
            }
            user.UserStatus = Active;
            user.UserProfile = user.UserProfile ?? new UserProfile();
            user.UserProfile.Picture = user.UserProfile.Picture ?? new byte[0];
            Users.Add(new StoredUser { User = user, Password = NewPassword(), AvailableDays = 90, ActivationCode = true });
            return 0;
        }

        public static string NewPassword()
        {
            return "Tmp#" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Reads the users from the spreadsheet's userimport sheet, whose first row must hold
        /// ImportColumns. Returns 0 and the rows, or the import's error code.
        /// </summary>
        public static int ReadUserImport(string path, List<string[]> rows)
        {
            if (!File.Exists(path))
            {
                return ImportNoFile;
            }
            try
            {
                using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
                {
                    do
                    {
                        if (!string.Equals(reader.Name, ImportSheet, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        if (!reader.Read() || !ImportColumns.SequenceEqual(Cells(reader, ImportColumns.Length)))
                        {
                            return ImportColumnsDiffer;
                        }
                        while (reader.Read())
                        {
                            string[] row = Cells(reader, ImportColumns.Length);
                            if (row.Any(c => c.Length > 0))
                            {
                                rows.Add(row);
                            }
                        }
                        return rows.Count == 0 || rows.Count > ImportRowLimit ? ImportNoRows : 0;
                    }
                    while (reader.NextResult());
                    return ImportNoSheet;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return ImportNoAccess;
            }
            catch (IOException)
            {
                return ImportFileInUse;
            }
            catch (Exception)
            {
                return ImportFailed;
            }
        }

        private static string[] Cells(IExcelDataReader reader, int count)
        {
            return Enumerable.Range(0, count).Select(i => i < reader.FieldCount ? Convert.ToString(reader.GetValue(i)).Trim() : "").ToArray();
        }

        /// <summary>Adds one imported row as a new user; roles are named, comma separated.</summary>
        public int ImportUser(string[] row)
        {
            var user = new User
            {
                UserName = row[0],
                Email = row[4],
                Supervisor = row[7],
                UserProfile = new UserProfile { FirstName = row[1], MiddleName = row[2], LastName = row[3], Phone = row[5] }
            };
            foreach (string name in row[6].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Role role = Roles.FirstOrDefault(r => string.Equals(r.RoleName, name.Trim(), StringComparison.OrdinalIgnoreCase));
                user.Role.Add(new Role { RoleId = role == null ? 0 : role.RoleId });
            }
            return AddNewUser(user);
        }
    }

    public class SentMail
    {
        public string To { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
