/*
 * Renders the view named after its single action for any request, with no session check.
 */
using System.Web;
using System.Web.Mvc;
namespace UspStandardWeb.Controllers.ViewControllers
{
    public class TempController : Controller
    {
        public ActionResult abcxyz_Mytempcontroller_chageService_uri()
        {
            return View();
        }
    }
}
