/*
 * Shows the change-password view only when the session holds a "changepassword" value. It clears
 * that value before rendering, so a second visit without it being set again redirects to Home's
 * Index.
 */
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class ChangePasswordController : Controller
    {
        public ActionResult Index()
        {
            if (Session["changepassword"] != null)
            {
                Session["changepassword"] = null;
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
        }
    }
}
