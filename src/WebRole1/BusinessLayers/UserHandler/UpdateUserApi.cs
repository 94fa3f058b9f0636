/*
 * Updates users through ApiPost.SendMessage. UpdateUser sends up to three messages in a fixed
 * order: it removes the user from the DefaultRole ids when given, adds the Role ids, and only
 * after a non-null add reply sends the full user with profile and roles. UpdateBasicUserProfile
 * sends the profile alone, and UpdateActivationCode sends only the user name. Each returns the
 * reply as a JObject, or null on a null reply or a logged exception.
 */
using System;
using System.Reflection;
using WebRole1.Helpers;
using WebRole1.UIModels.UserUIModel;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.devicemanagement;

namespace WebRole1.BusinessLayers.UserHandler
{
    public class UpdateUserApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //To update the user.
        public JObject UpdateUser(UpdateUserModel data)
        {
            try
            {
                // DefaultRole holds the role ids to remove before the new ones are added. The
                // removal reply is not checked, so the add step runs whatever it returns.
                if(data.DefaultRole != null)
                {
                    RemoveUserFromRoles removeUserFromRoles = new RemoveUserFromRoles();
                    removeUserFromRoles.UserName = data.UserId;
                    foreach (var item in data.DefaultRole)
                    {
                        removeUserFromRoles.RoleIds.Add(item);
                    }
                    var response1 = ApiPost.SendMessage<RemoveUserFromRoles, com.honeywell.usp.message.models.common.CommonResponse>(removeUserFromRoles, null);
                }
                AddUserToRoles addUserToRoles = new AddUserToRoles();
                addUserToRoles.UserName = data.UserId;

                // A null Role throws here and the method returns null, even though the removal
                // message may already have been sent.
                foreach (var item in data.Role)
                {
                    addUserToRoles.RoleIds.Add(item);
                }
                var response = ApiPost.SendMessage<AddUserToRoles, com.honeywell.usp.message.models.common.CommonResponse>(addUserToRoles);
                // A null reply from the add step ends the method with null, and the user's details
                // are not sent.
                if (response != null)
                {

                    com.honeywell.usp.message.operations.user.UpdateUser updateData = new com.honeywell.usp.message.operations.user.UpdateUser();
                    com.honeywell.usp.message.models.user.User userDetail = new com.honeywell.usp.message.models.user.User();
                    userDetail.Supervisor = data.Supervisor;
                    userDetail.UserName = data.UserId;
                    userDetail.Email = data.Email;
                    userDetail.UserProfile = new UserProfile();
                    userDetail.UserProfile.FirstName = data.FirstName;
                    userDetail.UserProfile.MiddleName = data.MiddleName;
                    userDetail.UserProfile.LastName = data.LastName;
                    userDetail.UserProfile.Phone = data.Phone;
                    userDetail.UserProfile.Picture = data.Picture;
                    // Field names shift by one: address1 goes to Address and address2 goes to
                    // Address1.
                    userDetail.UserProfile.Address = data.address1;
                    userDetail.UserProfile.Address1 = data.address2;
                    userDetail.UserProfile.City = data.city;
                    userDetail.UserProfile.Zip = data.zipcode;
                    userDetail.UserProfile.State = data.state;
                    userDetail.UserProfile.Country = data.country;
                    // The same Role ids just added are also put on User.Role as Role objects
                    // holding only RoleId.
                    foreach (var roleId in data.Role)
                    {
                        Role role = new com.honeywell.usp.message.models.user.Role();

                        role.RoleId = roleId;
                        userDetail.Role.Add(role);
                    }

                    updateData.User = userDetail;
                    Console.WriteLine();
                    com.honeywell.usp.message.models.common.CommonResponse result = ApiPost.SendMessage<com.honeywell.usp.message.operations.user.UpdateUser, com.honeywell.usp.message.models.common.CommonResponse>(updateData);
                    if (result != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(result));
                    }

                }

            }
            catch (Exception exception)
            {
                logger.LoggEntry(exception, "UpdateUser Exception: " + exception.Message);

            }

            return null;
        }
        public JObject UpdateBasicUserProfile(UpdateUserModel data)
        {
            try
            {
                // Leaves Supervisor and Role unset and sends no role messages, unlike UpdateUser.
                UpdateBasicUserProfile updateData = new UpdateBasicUserProfile
                {
                    User = new com.honeywell.usp.message.models.user.User {
                        UserName = data.UserId,
                        Email = data.Email,
                        UserProfile = new UserProfile
                        {
                            FirstName = data.FirstName,
                            MiddleName = data.MiddleName,
                            LastName = data.LastName,
                            Phone = data.Phone,
                            Picture = data.Picture,
                            Address = data.address1,
                            Address1 = data.address2,
                            City = data.city,
                            Zip = data.zipcode,
                            State = data.state,
                            Country = data.country
                        }
                    }
                };
                Console.WriteLine();
                com.honeywell.usp.message.models.common.CommonResponse result = ApiPost.SendMessage<com.honeywell.usp.message.operations.user.UpdateBasicUserProfile, com.honeywell.usp.message.models.common.CommonResponse>(updateData);
                if (result != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(result));
                }
            }
            catch (Exception exception)
            {
                logger.LoggEntry(exception, "UpdateBasicUserProfile Exception: " + exception.Message);

            }

            return null;
        }
        public JObject UpdateActivationCode(string userName)
        {
            try
            {
                // Only the user name is sent.
                var request = new UpdateActivationCode
                {
                    UserName = userName

                };
                // The CommonResponse is returned as a JObject, or null if no reply comes back.
                CommonResponse result = ApiPost.SendMessage<UpdateActivationCode, CommonResponse>(request);
                if (result != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(result));
                }

            }
            catch (Exception exception)
            {
                logger.LoggEntry(exception, "UpdateUser Exception: " + exception.Message);

            }

            return null;
        }
    }
}
