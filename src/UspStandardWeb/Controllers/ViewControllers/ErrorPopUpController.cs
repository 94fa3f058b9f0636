/*
 * Renders the error pop-up view for any visitor, without reading session state.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class ErrorPopUpController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
