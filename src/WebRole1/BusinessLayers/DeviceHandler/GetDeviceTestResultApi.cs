/*
 * Requests device test results of one test type. The model's serial number, product type and
 * paging values fill a GetDeviceTestResult message that ApiPost.SendMessage sends, and the reply
 * is returned as a JObject. It follows the same pattern as the datalog and event queries, except
 * for the numeric DeviceTestType. Any failure, including a test type that cannot be converted,
 * ends in null.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using System.Web;
using WebRole1.UIModels.GetDeviceModel;

namespace WebRole1.BusinessLayers.DeviceHandler
{
    public class GetDeviceTestResultApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public JObject GetDeviceTestResult(GetDeviceTestResultModel getDeviceTestResultModel)
        {
            try
            {
                GetDeviceTestResult getDeviceTestResult = new GetDeviceTestResult();
                getDeviceTestResult.SerialNumber = getDeviceTestResultModel.SerialNumber;
                // Convert.ToInt32 turns TestType into the integer the message needs; for instance,
                // if TestType holds the string "3", DeviceTestType becomes 3. A null value gives
                // 0, and a value that cannot be converted throws, which the catch turns into a
                // null return.
                getDeviceTestResult.DeviceTestType = Convert.ToInt32(getDeviceTestResultModel.TestType);
                getDeviceTestResult.ProductType = getDeviceTestResultModel.ProductType;
                getDeviceTestResult.QueryCondition = new BasicQueryCondition();
                getDeviceTestResult.QueryCondition.StartIndex = getDeviceTestResultModel.StartIndex;
                getDeviceTestResult.QueryCondition.IsRequireTotalCount = getDeviceTestResultModel.IsRequireTotalCount;
                getDeviceTestResult.QueryCondition.RequiredCount = getDeviceTestResultModel.RequiredCount;
                GetDeviceTestResultResponse getDeviceTestResultResponse = WebApplication.Utilities.ApiPost.SendMessage<GetDeviceTestResult, GetDeviceTestResultResponse>(getDeviceTestResult);
                if (getDeviceTestResultResponse != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(getDeviceTestResultResponse));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceTestResult", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceTestResultApi.cs", 45, "getDeviceTestResult Exception: " + ex.Message, "");
            }
            return null;
        }
    }
}
