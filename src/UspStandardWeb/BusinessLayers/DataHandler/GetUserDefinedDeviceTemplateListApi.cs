/*
 * Requests one page of user-defined device templates, optionally filtered by product names, and
 * returns the response re-expressed as a Json.NET JObject. The method builds the query, sends it
 * through ApiPost.SendMessage, and converts a non-null response by serializing it and then parsing
 * it. A null response or any exception yields null, and exceptions are logged.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using WebApplication.Utilities;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.common;
using log4net;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class GetUserDefinedDeviceTemplateListApi
    {
        public JObject GetTemplateList(int startIndex, int requiredCount, int sortBy, bool order, List<string> ProductName)
        {
            try
            {
                GetUserDefinedDeviceTemplateList Getcertificate_template = new GetUserDefinedDeviceTemplateList();
                Getcertificate_template.QueryCondition = new BasicQueryCondition();
                Getcertificate_template.QueryCondition.StartIndex = startIndex;
                Getcertificate_template.QueryCondition.RequiredCount = requiredCount;
                Getcertificate_template.QueryCondition.IsRequireTotalCount = true;
                Getcertificate_template.OrderBy = new UserDefinedDeviceTemplateOrderBy();
                Getcertificate_template.OrderBy.OrderByOption = default(UserDefinedDeviceTemplateOrderByOption);
                // sortBy is cast straight to the ordering enum with no range check, so a number
                // outside its members still passes through. When order is true, IsAsc is set to
                // true.
                Getcertificate_template.OrderBy.OrderByOption = (UserDefinedDeviceTemplateOrderByOption)sortBy;
                Getcertificate_template.OrderBy.IsAsc = order;

                // Empty strings are dropped: for ["A", "", "B"], only A and B are added. A null
                // list throws at Count and ends in the logged null result.
                if (ProductName.Count > 0)
                {
                    for (int i = 0; i < ProductName.Count; i++)
                    {
                        if (!ProductName[i].Equals(""))
                        {
                            Getcertificate_template.ProductName.Add(ProductName[i]);
                        }
                    }
                }



                var template_rsp = ApiPost.SendMessage<GetUserDefinedDeviceTemplateList, GetUserDefinedDeviceTemplateListResponse>(Getcertificate_template);

                if (template_rsp != null)
                {

                    // Round-tripping through a JSON string gives callers a JObject whose shape
                    // follows the response's serialized property names.
                    var JsonobjStr = JsonConvert.SerializeObject(template_rsp);
                    JObject objJson = JObject.Parse(JsonobjStr);
                    return objJson;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetTemplateList", "", 56, "GetUserDefinedDeviceTemplateList Exception: " + ex.Message, "");
            }
            return null;
        }
        /// <summary>
        /// The declaring type is resolved through reflection, so log4net names the logger after
        /// this class.
        /// </summary>
        private static readonly log4net.ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
