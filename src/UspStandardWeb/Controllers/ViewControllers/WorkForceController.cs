/*
 * Serves four user-management pages, each behind the same session gate. When Session["User"] is
 * set, the view receives Session["UserRoleId"] as ViewData["RoleId"]; otherwise
 * TempData["PersonName"] becomes "false" and the request is redirected to Home.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class WorkForceController : Controller
    {
        public ActionResult UserDetail()
        {
            if (Session["User"] != null)
            {
                // Only Session["User"] is checked, so a missing role id reaches the view as a null
                // RoleId, whereas IndexController redirects in that case.
                ViewData["RoleId"] = Session["UserRoleId"];
                return View();
            }
            else
            {
                // Home's Index reads this one-request flag and renders the landing page with
                // SessionValue "false" instead of forwarding on.
                TempData["PersonName"] = "false";
                return RedirectToAction("Index", "Home");
            }
        }
        public ActionResult updateuser()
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
        public ActionResult adduser()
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

        public ActionResult UserRoleManagement()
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
