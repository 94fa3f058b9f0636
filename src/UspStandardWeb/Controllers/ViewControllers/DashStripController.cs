/*
 * Renders the Index view after copying the session's UserRoleId into ViewData["RoleId"], which
 * stays null when the session has no such value.
 */
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class DashStripController : Controller
    {
        public ActionResult Index()
        {
            ViewData["RoleId"] = Session["UserRoleId"];
            return View();
        }
    }
}
