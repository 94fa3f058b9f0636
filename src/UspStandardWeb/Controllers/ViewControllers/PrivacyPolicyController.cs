/*
 * Renders the privacy policy view for any visitor, without a session check.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class PrivacyPolicyController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
