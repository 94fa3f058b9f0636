/*
 * Shows system settings only to a signed-in user, copying Session["UserRoleId"] into
 * ViewData["RoleId"]; without Session["User"] it sets TempData["PersonName"] to "false" and
 * redirects Home.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class SystemSettingsController : Controller
    {
        public ActionResult Index()
        {
            if (Session["User"] != null)
            {
                ViewData["RoleId"] = Session["UserRoleId"];
                return View();
            }
            else
            {
                TempData["PersonName"] = "false";
                return RedirectToAction("Index", "Home");
            }
        }
    }
}
