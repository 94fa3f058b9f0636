/*
 * Renders the reset-password view for any request, with no session check.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class ResetPasswordController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
