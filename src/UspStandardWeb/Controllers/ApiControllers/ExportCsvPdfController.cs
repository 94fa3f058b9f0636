/*
 * Numeric model codes and a private ModelTypes enum built from them, so an integer code and an
 * enum value convert to each other by a cast.
 */
using System.Web;
using System.Web.Http;
using System.Web.Http.Tracing;
using System.Web.Mvc;
using log4net;
using NReco.PdfGenerator;
using Microsoft.AspNet.SignalR;
using System.Web.Hosting;
using System.Net.Mail;


namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : System.Web.Mvc.Controller
    {
       
        /// <summary>
        /// The codes run from 1 to 9 with no gaps, and 0 matches no model.
        /// </summary>
        private const int BWCLIP = 1;
        private const int BWCLIP4 = 2;
        private const int BWGASALERTMICROCLIP = 3;
        private const int BWGASALERTMAXXT = 4;
        private const int BWGASALERTQUATTRO = 5;
        private const int BWGASALERTMICRO5 = 6;
        private const int BWSOLO = 7;
        private const int BWULTRA = 8;
        private const int BWGASALERTEXTREME = 9;

        /// <summary>
        /// Casting 5 gives Quattro; casting a code outside 1 to 9 gives an unnamed value, not an
        /// error.
        /// </summary>
        private enum ModelTypes { BWClip = BWCLIP, BWClip4 = BWCLIP4, MicroClip = BWGASALERTMICROCLIP, MaxXT = BWGASALERTMAXXT, Quattro = BWGASALERTQUATTRO, Micro5 = BWGASALERTMICRO5, Solo = BWSOLO, Ultra = BWULTRA, Extreme = BWGASALERTEXTREME }
    }
}
