/*
 * Serves the device list page and a set of detail pages that differ only in the view each renders.
 * Every action applies the same gate, checking only that Session["User"] is non-null. It then
 * copies Session["UserRoleId"] into ViewData["RoleId"] and renders the view named after the
 * action. Without a user it stores "false" in TempData["PersonName"] and redirects to Home/Index,
 * which reads that flag on the next request and renders the landing page with SessionValue
 * "false".
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class deviceController : Controller
    {
        /// <summary>
        /// Device list page. The role id is read as-is, so a signed-in user without
        /// Session["UserRoleId"] gets a null RoleId rather than a redirect.
        /// </summary>
        public ActionResult Index()
        {
            if (Session["User"] != null)
            {
                // ViewData holds the role id as an object, so the view must cast or convert it,
                // and the type stored in session decides which cast works.
                ViewData["RoleId"] = Session["UserRoleId"];
                return View();
            }
            else
            {
                // TempData lasts only until it is read on a following request, so the flag reaches
                // HomeController.Index once and is then cleared.
                TempData["PersonName"] = "false";
                // RedirectToAction builds the Home/Index URL from the route table and answers with
                // an HTTP redirect, so the browser makes a fresh request there.
                return RedirectToAction("Index", "Home");
            }
        }

        /// <summary>
        /// Generic detail page; by MVC convention the action name selects the view file, so
        /// renaming the method means renaming its view.
        /// </summary>
        public ActionResult DeviceDetail()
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

        /// <summary>
        /// Like every action in this controller, this one repeats the Index gate, so any change to
        /// the access rule has to be made in each of them.
        /// </summary>
        public ActionResult BwMicroDeviceDetail()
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
        /// <summary>
        /// Only the presence of Session["User"] is tested; the object it holds is not inspected
        /// here.
        /// </summary>
        public ActionResult BwSoloDeviceDetail()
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
        /// <summary>
        /// The method name is the action's URL segment and its view's name; MVC routing matches the
        /// URL segment without regard to case.
        /// </summary>
        public ActionResult bwGasAlertQuattroIR()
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
        /// <summary>
        /// No HTTP verb attribute is applied, so this action and the others answer GET, POST or any
        /// other method alike.
        /// </summary>
        public ActionResult BleSoloDeviceDetail()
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
        /// <summary>
        /// Unlike IndexController.Index, these actions carry no OutputCache attribute, so this
        /// controller sets no no-store caching rule.
        /// </summary>
        public ActionResult BwClip4DeviceDetail()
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
        /// <summary>
        /// The returned ViewResult is rendered after the action finishes, so ViewData must be
        /// filled before the return, as it is here.
        /// </summary>
        public ActionResult BwUltraDeviceDetail()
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

        public ActionResult BWRaccoonIR()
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

        public ActionResult BwUltraIdoxDetail()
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
        /// <summary>
        /// Served under the same conditions as DeviceDetail; only the view name differs.
        /// </summary>
        public ActionResult GAMaxXTIdoxDetail()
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

        public ActionResult BwGAQuattroDetail()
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
        public ActionResult BwGAAlertMicro5Detail()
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
        public ActionResult gaMaxXTDeviceDetail()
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
        /// <summary>
        /// ControllerDetail here is an action name and view name like the others; it is guarded by
        /// the same Session["User"] check.
        /// </summary>
        public ActionResult ControllerDetail()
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

        public ActionResult CradleDetail()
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

        public ActionResult bwMaxxtIR()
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
        public ActionResult bwGAExtremeDetail()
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

        public ActionResult bwFlexIR()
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
        //idox
        public ActionResult BwRaccoonIDoXDetail()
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

        public ActionResult BwFlexIDoXDetail()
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
        /// <summary>
        /// Last page served here. A new page has to copy this gate, since no filter attribute on
        /// this controller applies it.
        /// </summary>
        public ActionResult DataResults()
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
