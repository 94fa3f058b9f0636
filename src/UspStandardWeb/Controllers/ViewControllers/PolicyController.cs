/*
 * Both actions render only when Session["User"] is set, passing Session["UserRoleId"], which may
 * be null, to the view as ViewData["RoleId"]. Otherwise they set TempData["PersonName"] to "false"
 * and redirect to Home, where that flag makes the landing page render with SessionValue "false".
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class PolicyController : Controller
    {
        // GET: Policy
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
        public ActionResult templatedetail()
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
