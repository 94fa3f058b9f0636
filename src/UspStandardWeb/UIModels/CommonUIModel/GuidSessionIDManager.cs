/*
 * Issues ASP.NET session IDs as new Guids in "X" form and URL-encodes them, since that form
 * contains braces and commas.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace UspStandardWeb.UIModels.CommonUIModel
{
    public class GuidSessionIDManager : SessionIDManager
    {
        public override string CreateSessionID(HttpContext context) { return Guid.NewGuid().ToString("X"); }
        public override Boolean Validate(string id)
        {
            // Converting back to "X" form rejects every other Guid spelling, and input that cannot
            // be parsed throws and ends at false.
            try { Guid guid = new Guid(id); if (id == guid.ToString("X")) { return true; } }
            catch { } return false;
        }
        public override string Encode(string id) { return HttpUtility.UrlEncode(id); }
        public override string Decode(string id) { return HttpUtility.UrlDecode(id); }
    }
}
