/*
 * Turns web-layer certificate request headers into certificate message objects and passes each to
 * ApiPost.SendMessage, handing back its typed response. SaveTemplate, GetTemplateDetails and
 * DeleteTemplate catch any exception, log it through ApplicationLogger and return null, so callers
 * must treat null as failure. The other three methods have no handler and let exceptions reach the
 * caller. The class holds no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.database;
using System.Web.Mvc;
using WebApplication.Utilities;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using UspStandardWeb.Models;
using UspStandardWeb.BusinessLayers.DataHandler;
using com.honeywell.usp.message.operations.deviceupload;
using log4net;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.CertificateHandler
{
    public class BumpCalCertificateApi
    {
        /// <summary>
        /// To save the Template
        /// </summary>
        /// <param name="saveCertificateHeader"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public CommonResponse SaveTemplate(SaveCertificateTemplateRequestHeader saveCertificateHeader, Guid guid)
        {
            try
            {
                // Copies the header's scalar fields one to one. Sections is handled separately
                // below because it arrives as a comma-separated string while the message holds a
                // collection of integers.
                var saveCertificateTemplateMessage = new SaveCertificateTemplate()
                {
                    CertificateTemplate = new CertificateTemplate()
                    {
                        Id = saveCertificateHeader.Id,
                        TestType = saveCertificateHeader.TestType,
                        Name = saveCertificateHeader.Name,
                        Orientation = saveCertificateHeader.Orientation,
                        Logo = saveCertificateHeader.Logo,
                        IsDefault = saveCertificateHeader.IsDefault,
                        IsHeaderLogoFullWidth = saveCertificateHeader.IsHeaderLogoFullWidth,
                    }

                };

                // When Sections is null the parse is skipped, so no sections are added to the
                // message.
                if (saveCertificateHeader.Sections != null)
                {
                    // Example: "1,3,4" splits into "1", "3" and "4", and the values 1, 3 and 4 are
                    // added in that order. A piece that is not an integer, such as the empty
                    // string produced by "" or "1,,2", makes Convert.ToInt32 throw
                    // FormatException, which the catch below turns into a logged null result.
                    saveCertificateTemplateMessage.CertificateTemplate.Sections.AddRange(saveCertificateHeader.Sections?.Split(',')?.Select(x =>
                    {
                        return Convert.ToInt32(x);
                    }));
                }             

                return ApiPost.SendMessage<SaveCertificateTemplate, CommonResponse>(saveCertificateTemplateMessage);
            }
            catch (Exception ex)
            {
                // Logs the method name and the exception message, then falls through to the null
                // return.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "SaveTemplate", "", 40, "SaveTemplate  Exception: " + ex.Message, "");
            }
            return null;
        }

        /// <summary>
        /// Get Template details
        /// </summary>
        /// <returns></returns>
        public GetCertificateTemplateResponse GetTemplateDetails(CertificateTemplateDetailsRequestHeader certificateTemplatRequestHeader, Guid guid)
        {
            try
            {

                // Only the template Id is needed to look up the template's details.
                var CertificateDetials = new GetCertificateTemplateRequest
                {
                    Id = certificateTemplatRequestHeader.Id
                };
                return ApiPost.SendMessage<GetCertificateTemplateRequest, GetCertificateTemplateResponse>(CertificateDetials);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetTemplateDetails", "", 57, "GetTemplateDetails  Exception: " + ex.Message, "");
            }
            return null;
        }

        /// <summary>
        /// Delete Template
        /// </summary>
        /// <returns></returns>
        public CommonResponse DeleteTemplate(CertificateTemplateDetailsRequestHeader certificateTemplatRequestHeader, Guid guid)
        {
            try
            {

                // The delete request is keyed by the template Id alone.
                var DeletecertificateDetials = new DeleteCertificateTemplateRequest
                {
                    Id = certificateTemplatRequestHeader.Id
                };
                return ApiPost.SendMessage<DeleteCertificateTemplateRequest, CommonResponse>(DeletecertificateDetials);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "DeleteTemplate", "", 74, "DeleteTemplate  Exception: " + ex.Message, "");
            }
            return null;

        }

        /// <summary>
        /// To Load Template List by type
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns>TestCertificateTemplateList</returns>
        public GetTestCertificateTemplateList GetTestCertificateTemplatesByType(string reportType)
        {
            // Unlike the methods above, this method has no try/catch, so a failure from
            // SendMessage propagates to the caller instead of becoming null.
            var TestCertificateTemplateListByType = new GetTestCertificateTemplateListByType
            {
                ReportType = reportType
            };
            return ApiPost.SendMessage<GetTestCertificateTemplateListByType, GetTestCertificateTemplateList>(TestCertificateTemplateListByType);
        }

        public ExportDeviceLogResponse GenerateCertificate(InvokeCertificateGenerateRquestHeader certificateGenerteRequestHeader)
        {
            // Sends the header's Id and SerialNumber as the request's Id and device serial number.
            // There is no exception handling here, so errors propagate.
            return ApiPost.SendMessage<InvokeGenerateCertificateRequest, ExportDeviceLogResponse>(new InvokeGenerateCertificateRequest
            {
                Id=certificateGenerteRequestHeader.Id,
                DeviceSerialNumber=certificateGenerteRequestHeader.SerialNumber
            });
        }

        public CommonResponse ExportCertificate(ExportBumpCalRequestHeader certificateGenerteRequestHeader)
        {
            // Renames fields on the way: deviceSerialNo becomes DeviceSerialNumber, TestType
            // becomes testType and Id becomes TemplateId. Content and FolderLocation pass through
            // unchanged.
            return ApiPost.SendMessage<ExportBumpCalRequest, CommonResponse>(new ExportBumpCalRequest
            {
                Content = certificateGenerteRequestHeader.Content,
                FolderLocation = certificateGenerteRequestHeader.FolderLocation,
                DeviceSerialNumber = certificateGenerteRequestHeader.deviceSerialNo,
                testType =certificateGenerteRequestHeader.TestType,
                TemplateId =certificateGenerteRequestHeader.Id
            });
        }
    }
}
