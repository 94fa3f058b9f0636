/*
 * Holds a single static property, MAXLENGTH, whose getter returns the same string on each read.
 */
using System.Web;

namespace UspStandardWeb.Models
{
    public class Constant
    {
        public static string MAXLENGTH
        {
            get
            {
                return "150";
            }
        }
    }
}
