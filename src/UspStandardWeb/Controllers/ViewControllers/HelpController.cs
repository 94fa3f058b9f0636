/*
 * Returns the help view for every request, with no session or role check.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class HelpController : Controller
    {
        // GET: Help
        public ActionResult Index()
        {
            return View();
        }
    }
}
