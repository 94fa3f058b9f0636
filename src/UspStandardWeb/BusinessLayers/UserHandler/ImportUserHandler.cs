/*
 * Wraps two import messages sent through ApiPost.SendMessage. Neither method catches exceptions,
 * so any failure reaches the caller instead of becoming null.
 */
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.user;
using System;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class ImportUserHandler
    {
        public CommonResponse ImportUser(string filePath)
        {
            // Each call passes a fresh Guid.NewGuid() to SendMessage, so no two requests share
            // one. filePath is sent exactly as given.
            var response = ApiPost.SendMessage<ImportUsersFromCsv, CommonResponse>(new ImportUsersFromCsv
            {
                FilePath = filePath
            }, Guid.NewGuid());
            if (response != null)
                return response;
            return null;
        }
        public CommonResponse ImportUsertatus()
        {

            var response = ApiPost.SendMessage<ImportUserStatus, CommonResponse>(new ImportUserStatus
            {
            }, Guid.NewGuid());
            return response;
        }
    }
}
