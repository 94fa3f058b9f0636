/*
 * Index requires Session["User"] and otherwise redirects Home with the "false" TempData flag,
 * while CreateReport renders its view with no session check.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class ReportsController : Controller
    {
        // GET: Reports
        public ActionResult Index()
        {
            if (Session["User"] != null)
            {
                return View();
            }
            else
            {
                TempData["PersonName"] = "false";
                return RedirectToAction("Index", "Home");
            }
        }
        public ActionResult CreateReport()
        {
            return View();
        }
    }
}
