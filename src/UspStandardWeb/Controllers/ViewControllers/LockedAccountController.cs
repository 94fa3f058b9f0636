/*
 * Serves four static views about locked or deactivated accounts; none of them reads session state,
 * so they render for visitors without a session.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class LockedAccountController : Controller
    {

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult worker()
        {
            return View();
        }

        public ActionResult deactivate()
        {
            return View();
        }
        public ActionResult adminLocked()
        {
            return View();
        }
    }
}
