/*
 * Guards the main application page. It renders only when Session["User"] is set and
 * Session["UserRoleId"] is neither null nor an empty string, passing the role id to the view;
 * every other case redirects to Home.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class IndexController : Controller
    {
        // GET: Index
        [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
        public ActionResult Index()
        {
            if (Session["User"] != null)
            {
                //if user with no role navigate back to login page.
                if (Session["UserRoleId"] != null && !String.Equals(Session["UserRoleId"], ""))
                {
                    ViewData["RoleId"] = Session["UserRoleId"];
                    return View();
                }
                else
                {
                    return RedirectToAction("Index", "Home");
                }
            }
            else if (Session["User"] == null)
            {
                // Marks TempData with "null". HomeController reacts only to "false", so for a
                // visitor without a session Home simply renders its landing view.
                TempData["PersonName"] = "null";
                return RedirectToAction("Index", "Home");
            }
            else
            {
                TempData["PersonName"] = "false";
                return RedirectToAction("Index", "Home");
            }
        }
    }
}
