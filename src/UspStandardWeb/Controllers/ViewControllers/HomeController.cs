/*
 * Chooses between rendering the landing page and forwarding a signed-in user to Index/Index;
 * RedirectHome abandons the session and sends the browser back here.
 */
using log4net;
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            // A TempData value of "false" renders the view with SessionValue "false" even when a
            // session exists; any other value, such as IndexController's "null", falls through to
            // the session check.
            if ((string)TempData["PersonName"] == "false")
            {
                ViewData["SessionValue"] = "false";
                return View();
            }
            else if (Session["User"] != null)
            {
                return RedirectToAction("Index", "Index");
            }
            else
                return View();
        }
        public ActionResult RedirectHome()
        {
            Session.Abandon();
            return RedirectToAction("Index", "Home");
        }
    }
}
