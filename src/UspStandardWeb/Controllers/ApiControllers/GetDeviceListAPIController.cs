namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Constructed by ConfigurationController.SetDockConfigurationToFile and by REPORThub, neither of
    /// which calls a member of it.
    /// </summary>
    public class GetDeviceListAPIController
    {
    }
}
