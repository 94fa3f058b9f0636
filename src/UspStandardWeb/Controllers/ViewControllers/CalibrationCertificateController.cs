/*
 * Returns the default view for Index, passing no model or view data.
 */
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class CalibrationCertificateController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
