/*
 * Returns the logout view and touches no session state; HomeController.RedirectHome is where the
 * session is abandoned.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class LogoutController : Controller
    {
        // GET: Logout
        public ActionResult Index()
        {
            return View();
        }
    }
}
