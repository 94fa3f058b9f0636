/*
 * Declares two enums; ExportDeviceLogType members take the implicit values 0 through 3.
 */
using System.Web;

namespace UspStandardWeb.Models
{
    public enum ExportDeviceLogType
    {
        HTML, PDF, EXCEL, CSV
    }
    public enum ExportDeviceLogFor
    {
        BUMPTEST=0,CALIBRATION=1,DATALOG=2,EVENTLOG=3
    }
}
