// Stand-in for the app service (see Program.cs): system settings messages.
using com.honeywell.usp.message.operations.systemsettings;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterSystemHandlers()
        {
            On<GetSystemSettings, GetSystemSettingsResponse>((request, token) =>
                new GetSystemSettingsResponse { SystemSettings = Store.SystemSettings });
        }
    }
}
