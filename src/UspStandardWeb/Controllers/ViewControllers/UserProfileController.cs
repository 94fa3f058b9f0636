using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    /// <summary>
    /// Requires Session["User"], as the WorkForce pages do; unlike them, no RoleId is passed.
    /// </summary>
    public class UserProfileController : Controller
    {
        // GET: UserProfile
        public ActionResult UserProfile()
        {
            if (Session["User"] != null)
            {
                return View();
            }
            TempData["PersonName"] = "false";
            return RedirectToAction("Index", "Home");
        }
    }
}
