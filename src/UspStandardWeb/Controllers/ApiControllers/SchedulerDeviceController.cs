/*
 * Turns JSON strings sent by the browser into schedule request messages, forwards them through
 * ApiPost.SendMessage, and returns the reply re-serialized as a JObject. The create actions build
 * a ScheduleDownloadData from fields such as ScheduleId, Occurence and start_date_time, while the
 * delete, cancel, list and history actions wrap one or two fields in their own request types.
 * Every public action catches all exceptions, logs them and returns an object whose ErrorCode is
 * 999999; a null reply from SendMessage becomes a null result. GetSchedulerByReportNameTemplateId
 * alone uses the private template helpers, to fill in a missing template id before it searches the
 * returned schedules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.Controllers.ApiControllers
{
	public class SchedulerDeviceController : Controller
	{
		/// <summary>
		/// Builds a device schedule and always stamps ScheduleType 0, whereas CreateReportSchedule
		/// sends 1 or 2. Example: {"ScheduleId":0,"Occurence":5,"day_interval":3,...} leaves
		/// ScheduleId at its default and sets OccurInDays to 3.
		/// </summary>
		[HttpPost]
		public JObject createSchedule(string getScheduleDatajson)
		{
			try
			{
				var jObject = JObject.Parse(getScheduleDatajson);
				var getScheduleDataForMultiple = new ScheduleDownloadData();
				// A missing ScheduleId token converts to 0, so only a positive id is copied into
				// the message.
				var num = Convert.ToInt32(jObject["ScheduleId"]);
				if (num > 0)
				{
					getScheduleDataForMultiple.ScheduleId = num;
				}
				// DeviceCommonInfo must be present. If it is absent the indexer yields null,
				// ToObject throws, and the outer catch returns the error object.
				var devices = jObject["DeviceCommonInfo"].ToObject<IList<DeviceCommonInfo>>();
				getScheduleDataForMultiple.Occurence = Convert.ToInt32(jObject["Occurence"]);
				var flag = getScheduleDataForMultiple.Occurence == 5;
				// Only Occurence 5 reads day_interval; any other value gives OccurInDays -1. For
				// example, Occurence 2 gives -1 even when day_interval is sent.
				getScheduleDataForMultiple.OccurInDays = ((!flag) ? (-1) : Convert.ToInt32(jObject["day_interval"]));
				try
				{
					// The last-run summary is optional. It is read only when the property exists
					// and has child values, so {} is skipped, and a parse failure here is logged
					// without stopping the schedule from being sent.
					if (jObject.TryGetValue("lastScheduleDetailsResponse", out var propertyValue) && propertyValue.HasValues)
					{
						var lastScheduleSummary = new LastScheduleSummary
						{
							Total = Convert.ToInt32(jObject["lastScheduleDetailsResponse"]["Total"]),
							Failed = Convert.ToInt32(jObject["lastScheduleDetailsResponse"]["Failed"]),
							Succeeded = Convert.ToInt32(jObject["lastScheduleDetailsResponse"]["Succeeded"]),
							ScheduleOccurred = Convert.ToInt64(jObject["lastScheduleDetailsResponse"]["ScheduleOccurred"])
						};
						// Docks are appended to the summary's own list. Because the summary is
						// attached only after this step, a missing or malformed Docks leaves the
						// message with no LastScheduleSummary at all.
						var collection = jObject["lastScheduleDetailsResponse"]["Docks"].ToObject<IList<DockSummary>>();
						lastScheduleSummary.Docks.AddRange(collection);
						getScheduleDataForMultiple.LastScheduleSummary = lastScheduleSummary;
					}
				}
				catch (Exception ex)
				{
					ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "createSchedule", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 65, "Parsing Last Schedule Exception: " + ex.Message);
				}
				// A missing start_date_time converts to 0.
				getScheduleDataForMultiple.ScheduleDateTime = Convert.ToInt64(jObject["start_date_time"]);
				getScheduleDataForMultiple.DeviceCommonInfo.AddRange(devices);
				getScheduleDataForMultiple.ScheduleType = 0;
				// The typed reply is serialized to text and parsed again to produce the JObject
				// that MVC returns.
				var scheduleDownloadDataResponse = ApiPost.SendMessage<ScheduleDownloadData, ScheduleDownloadDataResponse>(getScheduleDataForMultiple);
				return (scheduleDownloadDataResponse == null) ? null : JObject.Parse(JsonConvert.SerializeObject(scheduleDownloadDataResponse));
			}
			catch (Exception ex2)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex2, 0, "", "createSchedule", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 81, "Create Scheduler Exception: " + ex2.Message);
				// Malformed input JSON also ends here, so callers receive this fixed object
				// instead of an exception.
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		/// <summary>
		/// Follows the same flow as createSchedule for report schedules: the report details travel
		/// as a JSON string inside the message, no device list is added, and an hourly interval is
		/// also read.
		/// </summary>
		[HttpPost]
		public JObject CreateReportSchedule(string getScheduleDatajson)
		{
			try
			{
				var jObject = JObject.Parse(getScheduleDatajson);
				var getScheduleDataForMultiple = new ScheduleDownloadData();
				var num = Convert.ToInt32(jObject["ScheduleId"]);
				if (num > 0)
				{
					getScheduleDataForMultiple.ScheduleId = num;
				}
				var reportScheduleDetails = jObject["ReportScheduleInfo"].ToObject<ReportScheduleDetails>();
				// The type is 2 only when the request sends exactly 2; an absent value or any
				// other value, including 0, yields 1. It is copied into the report details before
				// they are serialized, so the embedded copy matches the message.
				getScheduleDataForMultiple.ScheduleType = ((jObject["ScheduleType"] != null && Convert.ToInt32(jObject["ScheduleType"]) == 2) ? 2 : 1);
				reportScheduleDetails.ScheduleType = getScheduleDataForMultiple.ScheduleType;
				getScheduleDataForMultiple.ReportScheduleInfo = JsonConvert.SerializeObject(reportScheduleDetails);
				getScheduleDataForMultiple.Occurence = Convert.ToInt32(jObject["Occurence"]);
				var flag = getScheduleDataForMultiple.Occurence == 5;
				getScheduleDataForMultiple.OccurInDays = ((!flag) ? (-1) : Convert.ToInt32(jObject["day_interval"]));
				// Example: Occurence 6 with hourly_interval 4 gives OccurInHours 4 and OccurInDays
				// -1. Occurence 5 gives OccurInHours -1 and the day_interval in OccurInDays.
				getScheduleDataForMultiple.OccurInHours = ((getScheduleDataForMultiple.Occurence == 6) ? Convert.ToInt32(jObject["hourly_interval"]) : (-1));
				try
				{
					if (jObject.TryGetValue("lastScheduleDetailsResponse", out var propertyValue) && propertyValue.HasValues)
					{
						var scheduleSummary = new LastScheduleSummary
						{
							Total = Convert.ToInt32(jObject["lastScheduleDetailsResponse"]["Total"]),
							Failed = Convert.ToInt32(jObject["lastScheduleDetailsResponse"]["Failed"]),
							Succeeded = Convert.ToInt32(jObject["lastScheduleDetailsResponse"]["Succeeded"]),
							ScheduleOccurred = Convert.ToInt64(jObject["lastScheduleDetailsResponse"]["ScheduleOccurred"])
						};
						// Unlike createSchedule, no Docks are read for report schedules.
						getScheduleDataForMultiple.LastScheduleSummary = scheduleSummary;
					}
				}
				catch (Exception ex)
				{
					ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "CreateReportSchedule", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 135, "Parsing Last Schedule Exception: " + ex.Message);
				}
				getScheduleDataForMultiple.ScheduleDateTime = Convert.ToInt64(jObject["start_date_time"]);
				var scheduleDownloadDataResponse = ApiPost.SendMessage<ScheduleDownloadData, ScheduleDownloadDataResponse>(getScheduleDataForMultiple);
				return (scheduleDownloadDataResponse == null) ? null : JObject.Parse(JsonConvert.SerializeObject(scheduleDownloadDataResponse));
			}
			catch (Exception ex2)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex2, 0, "", "CreateReportSchedule", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 149, "Create Scheduler Exception: " + ex2.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		[HttpPost]
		public JObject DeleteSchedule(string deleteScheduleDataJson)
		{
			try
			{
				var jObject = JObject.Parse(deleteScheduleDataJson);
				// A missing ScheduleIds converts to an empty string, and then the method returns
				// null. An array such as [3,7] becomes ids 3 and 7, while a non-array value fails
				// the cast and returns the error object.
				if (!Convert.ToString(jObject["ScheduleIds"]).Equals(""))
				{
					var jArray = (JArray)jObject["ScheduleIds"];
					var deleteSchedules = new DeleteSchedules();
					// An element that cannot be cast to int throws, and the outer catch handles
					// it.
					deleteSchedules.ScheduleIds.AddRange(from x in jArray
						select (int)x);
					var commonResponse = ApiPost.SendMessage<DeleteSchedules, CommonResponse>(deleteSchedules);
					if (commonResponse != null)
					{
						return JObject.Parse(JsonConvert.SerializeObject(commonResponse));
					}
				}
				// Reached both when no ids were given and when the service returns nothing.
				return null;
			}
			catch (Exception ex)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "DeleteSchedule", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 177, "Delete Scheduler Exception: " + ex.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		/// <summary>
		/// scheduleType defaults to 0, the type that createSchedule stamps on device schedules. The
		/// request type is also the reply type.
		/// </summary>
		[HttpGet]
		public JObject GetScheduler(int scheduleType = 0)
		{
			try
			{
				var getScheduleDownloadData = ApiPost.SendMessage<GetScheduleDownloadData, GetScheduleDownloadData>(new GetScheduleDownloadData
				{
					ScheduleType = scheduleType
				});
				return (getScheduleDownloadData == null) ? null : JObject.Parse(JsonConvert.SerializeObject(getScheduleDownloadData));
			}
			catch (Exception ex)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "GetScheduler", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 201, "Create Scheduler Exception: " + ex.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		/// <summary>
		/// Returns at most one schedule: the first whose embedded report details match both
		/// reportName and templateId. The request always asks for type 1.
		/// </summary>
		[HttpGet]
		public JObject GetSchedulerByReportNameTemplateId(string reportName, int templateId)
		{
			try
			{
				var getScheduleDownloadData = new GetScheduleDownloadData
				{
					ScheduleType = 1,
					ErrorCode = 0
				};
				// Example: "CalReport" with templateId 0 takes the first template of that type. A
				// positive templateId with an empty reportName returns ErrorCode -101010 at once,
				// and so does a null reportName with templateId 0, because the helper then leaves
				// both lists null.
				if (string.IsNullOrEmpty(reportName) || templateId <= 0)
				{
					if (templateId <= 0)
					{
						GetTestCertificateTemplateList getTestCertificateTemplateList = null;
						GetCustomReportTemplatList getCustomReportTemplatList = null;
						GetReportTemplatesByType(reportName, out getTestCertificateTemplateList, out getCustomReportTemplatList);
						// The certificate list takes precedence. The custom list is consulted only
						// when the certificate list or its template collection is null, so an
						// empty certificate collection leaves templateId unchanged.
						if (getTestCertificateTemplateList != null && getTestCertificateTemplateList.CustomReportTemplate != null)
						{
							var certificateTemplate = getTestCertificateTemplateList.CustomReportTemplate.FirstOrDefault();
							if (certificateTemplate != null)
							{
								templateId = certificateTemplate.Id;
							}
						}
						else if (getCustomReportTemplatList != null)
						{
							var customReportTemplate = getCustomReportTemplatList.CustomReportTemplate.FirstOrDefault();
							if (customReportTemplate != null)
							{
								// Custom templates supply ReportId where certificate templates
								// supply Id.
								templateId = customReportTemplate.ReportId;
							}
						}
						if (templateId <= 0)
						{
							getScheduleDownloadData.ErrorCode = -101010;
							return JObject.Parse(JsonConvert.SerializeObject(getScheduleDownloadData));
						}
					}
					else
					{
						getScheduleDownloadData.ErrorCode = -101010;
						return JObject.Parse(JsonConvert.SerializeObject(getScheduleDownloadData));
					}
				}
				// Sends the prepared object, still with ScheduleType 1 and ErrorCode 0. That same
				// object later carries the match back, not the service reply.
				var getScheduleDownloadData2 = ApiPost.SendMessage<GetScheduleDownloadData, GetScheduleDownloadData>(getScheduleDownloadData);
				if (getScheduleDownloadData2 != null)
				{
					foreach (var scheduleDownloadData in getScheduleDownloadData2.ScheduleDownloadDataList)
					{
						// ReportScheduleInfo holds the JSON that CreateReportSchedule serialized,
						// so it is parsed back into the same details type before it is compared.
						var reportScheduleDetails = JsonConvert.DeserializeObject<ReportScheduleDetails>(scheduleDownloadData.ReportScheduleInfo);
						if (reportScheduleDetails.ReportName == reportName && reportScheduleDetails.ReportTemplateId == templateId)
						{
							getScheduleDownloadData.ScheduleDownloadDataList.Add(scheduleDownloadData);
							return JObject.Parse(JsonConvert.SerializeObject(getScheduleDownloadData));
						}
					}
					// No match still counts as success: ErrorCode stays 0 and no schedule is
					// added.
					getScheduleDownloadData.ErrorCode = 0;
					return JObject.Parse(JsonConvert.SerializeObject(getScheduleDownloadData));
				}
				return null;
			}
			catch (Exception ex)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "GetSchedulerByReportNameTemplateId", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 280, "GetSchedulerByReportNameTemplateId Exception: " + ex.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		[HttpGet]
		public JObject getScheduleHistory(string historyPayload)
		{
			try
			{
				// start_date and end_date are read as 64-bit numbers; missing values become 0.
				var jObject = JObject.Parse(historyPayload);
				var downloadDataReportResponse = ApiPost.SendMessage<DownloadDataReportRequest, DownloadDataReportResponse>(new DownloadDataReportRequest
				{
					StartTime = Convert.ToInt64(jObject["start_date"]),
					EndTime = Convert.ToInt64(jObject["end_date"])
				});
				return (downloadDataReportResponse == null) ? null : JObject.Parse(JsonConvert.SerializeObject(downloadDataReportResponse));
			}
			catch (Exception ex)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "getScheduleHistory", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 306, "Get Schedule History Exception: " + ex.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		[HttpGet]
		public JObject GetReportScheduleHistory(string historyPayload)
		{
			try
			{
				// Uses the same parsing as getScheduleHistory, but with the report history request
				// and response types.
				var jObject = JObject.Parse(historyPayload);
				var reportScheduleHistoryResponse = ApiPost.SendMessage<ReportScheduleHistoryRequest, ReportScheduleHistoryResponse>(new ReportScheduleHistoryRequest
				{
					StartTime = Convert.ToInt64(jObject["start_date"]),
					EndTime = Convert.ToInt64(jObject["end_date"])
				});
				return (reportScheduleHistoryResponse == null) ? null : JObject.Parse(JsonConvert.SerializeObject(reportScheduleHistoryResponse));
			}
			catch (Exception ex)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "GetReportScheduleHistory", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 332, "Get Report Schedule History Exception: " + ex.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		[HttpGet]
		public JObject cancelSchedule(string cancelRequest)
		{
			try
			{
				var jObject = JObject.Parse(cancelRequest);
				// Only ScheduleId is sent, and a missing id becomes 0. The reply is read as the
				// request type itself.
				var stopScheduleDownload = ApiPost.SendMessage<StopScheduleDownload, StopScheduleDownload>(new StopScheduleDownload
				{
					ScheduleId = Convert.ToInt32(jObject["ScheduleId"])
				});
				return (stopScheduleDownload == null) ? null : JObject.Parse(JsonConvert.SerializeObject(stopScheduleDownload));
			}
			catch (Exception ex)
			{
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "cancelSchedule", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 358, "Cancel Schedule  Exception: " + ex.Message);
				return JObject.Parse("{\"ErrorCode\":999999}");
			}
		}

		/// <summary>
		/// Fills at most one of the two outputs: BumpReport and CalReport go to the certificate
		/// API, and every other name goes to the custom report service. Both outputs are cleared
		/// first, so each exit path has them assigned. Any exception, including one from a null
		/// reportType, is logged and leaves both null.
		/// </summary>
		private void GetReportTemplatesByType(string reportType, out GetTestCertificateTemplateList getTestCertificateTemplateList, out GetCustomReportTemplatList getCustomReportTemplatList)
		{
			try
			{
				getTestCertificateTemplateList = null;
				getCustomReportTemplatList = null;
				if (reportType.Equals("BumpReport") || reportType.Equals("CalReport"))
				{
					var testCertificateTemplatesByType = new BusinessLayers.CertificateHandler.BumpCalCertificateApi().GetTestCertificateTemplatesByType(reportType);
					if (testCertificateTemplatesByType == null)
					{
						getTestCertificateTemplateList = null;
					}
					getTestCertificateTemplateList = testCertificateTemplatesByType;
				}
				else
				{
					getCustomReportTemplatList = GetCustomReportTemplateByType(reportType);
				}
			}
			catch (Exception ex)
			{
				// The logged text combines the stack trace, the message and the inner exception
				// message, or an empty string when there is no inner exception.
				var text = $"StakTrace:{ex.StackTrace},Message:{ex.Message},InnerException:{ex.InnerException?.Message ?? string.Empty}";
				ApplicationLogger.Instance.LogEntry(LogLevel.ErrorLog, ex, 0, "", "GetReportTemplatesByType", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\SchedulerDeviceController.cs", 390, text);
				getTestCertificateTemplateList = null;
				getCustomReportTemplatList = null;
			}
		}

		/// <summary>
		/// Returns the service reply unchanged, null included. Exceptions are not caught here but
		/// in GetReportTemplatesByType, its only caller shown.
		/// </summary>
		private GetCustomReportTemplatList GetCustomReportTemplateByType(string reportType)
		{
			var getCustomReportTemplatList = ApiPost.SendMessage<GetCustomReportTemplateByType, GetCustomReportTemplatList>(new GetCustomReportTemplateByType
			{
				ReportType = reportType
			});
			if (getCustomReportTemplatList == null)
			{
				return null;
			}
			return getCustomReportTemplatList;
		}
	}
}
