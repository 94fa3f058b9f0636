/*
 * Shows the forgot-password start page to anyone, but shows the security-question page only while
 * Session["forgotPasswordUserId"] is set, redirecting to Home otherwise.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    public class ForgotPasswordController : Controller
    {
        // GET: ForgotPassword
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult SecurityQuestion()
        {
            //checking the session variable if it's there then
            if ((Session["forgotPasswordUserId"]) != null)
            {
                Response.Charset = "UTF-8";
                // Clears Session["ChangingPassword"] each time the security-question page is
                // shown.
                Session["ChangingPassword"] = null;
                return View();
            }
            else
                return RedirectToAction("Index", "Home");

        }
    }
}
