using System;
using System.Web;
using System.Web.Mvc;

namespace UspStandardWeb.Controllers.ViewControllers
{
    /// <summary>
    /// These pages are gated on Session["tempPswd"], not on "User", so they are reachable before
    /// sign-in completes. Without that entry, each page redirects to login.
    /// </summary>
    public class NewUserController : Controller
    {
        // GET: NewUser
        public ActionResult Index()
        {
            //checking the session variable if it's there then
            if ((Session["tempPswd"]) != null)
            {
                Response.Charset = "UTF-8";
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

        }


        /// <summary>
        /// Same tempPswd gate as Index. The charset is set to UTF-8 before rendering.
        /// </summary>
        public ActionResult SecurityQuestions()
        {
            //checking the session variable if it's there then
            if ((Session["tempPswd"]) != null)
            {
                Response.Charset = "UTF-8";
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
        }

        public ActionResult ThirdPartyAgreement()
        {
            //checking the session variable if it's there then
            if ((Session["tempPswd"]) != null)
            {
                Response.Charset = "UTF-8";
                return View();
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

        }


    }
}
