using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    /// <summary>
    /// Renders without a session check. Unlike the WorkForce pages, no RoleId is passed.
    /// </summary>
    public class UserProfileController : Controller
    {
        // GET: UserProfile
        public ActionResult UserProfile()
        {
            return View();
        }
    }
}
