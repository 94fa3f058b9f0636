/*
 * Renders the session view for any request, without a session check of its own.
 */
using log4net;
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class SessionController : Controller
    {
        public ActionResult Index()
        {

            return View();
        }
    }
}
