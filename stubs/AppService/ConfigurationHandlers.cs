// Stand-in for the app service (see Program.cs): device configuration messages (a device's
// configuration, its product's default, setting it; configuration files read, written and copied at
// the paths the requests give; the docks and their devices), user-defined device templates, location
// and custom fields, iDoX passcodes and EzConfig.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterConfigurationHandlers()
        {
            On<GetDeviceConfiguration, GetDeviceConfigurationResponse>((request, token) =>
            {
                InventoryDevice device = Store.FindDevice(request.DeviceSerialNumber);
                return Configuration(token, device == null ? null : Store.DeviceConfiguration(device));
            });

            On<GetDeviceDefaultConfiguration, GetDeviceConfigurationResponse>((request, token) =>
                Configuration(token, Store.ProductDefault(request.ProductName, request.ProductType, Store.FindDevice(request.DeviceSerialNumber))));

            On<SetDeviceConfiguration, SetDeviceConfigurationResponse>((request, token) =>
            {
                DeviceConfigInfo config = request.DockStationConfigInfo != null ? null : request.DeviceConfigInfo;
                DeviceCommonInfo target = config != null ? config.DeviceCommonInfo : request.DockStationConfigInfo == null ? null : request.DockStationConfigInfo.DeviceCommonInfo;
                InventoryDevice device = Store.FindDevice(target == null ? null : target.SerialNumber);
                if (!Store.IsSignedIn(token) || device == null)
                {
                    return new SetDeviceConfigurationResponse { ErrorCode = Store.IsSignedIn(token) ? Store.NotFound : Store.InvalidSession };
                }
                Store.SetConfiguration(device, request);
                return new SetDeviceConfigurationResponse();
            });

            // An empty path asks for the product's default.
            On<GetDeviceConfigurationFromFile, GetDeviceConfigurationResponse>((request, token) =>
            {
                if (string.IsNullOrEmpty(request.ConfigFileFullPath))
                {
                    return Configuration(token, Store.ProductDefault(request.ProductName, request.ProductType, null));
                }
                StoredConfiguration config = Store.ReadConfigurationFile(request.ConfigFileFullPath);
                var response = Configuration(token, config);
                if (config == null && File.Exists(request.ConfigFileFullPath))
                {
                    response.ErrorCode = Store.InvalidInput;
                }
                return response;
            });

            // The product's default is kept in its file, written there when missing.
            On<GetDeviceConfigurationFromFilePath, GetDeviceConfigurationFromFilePathResponse>((request, token) =>
            {
                DefaultConfiguration defaults = Store.FindDefault(request.ProductName, request.ProductType);
                if (!Store.IsSignedIn(token) || defaults == null)
                {
                    return new GetDeviceConfigurationFromFilePathResponse { ErrorCode = Store.IsSignedIn(token) ? Store.NotFound : Store.InvalidSession };
                }
                bool written = File.Exists(defaults.ConfigFilePath) || Store.WriteConfigurationFile(defaults.ConfigFilePath, Store.Clone<StoredConfiguration>(defaults));
                return new GetDeviceConfigurationFromFilePathResponse { ConfigFilePath = defaults.ConfigFilePath, ErrorCode = written ? 0 : Store.RequestFailed };
            });

            // Saving to the dock also sets the dock named in DockDeviceCommonInfo.
            On<SetDeviceConfigurationToFile, SetDeviceConfigurationToFileResponse>((request, token) =>
            {
                InventoryDevice dock = request.isSaveToDock ? Store.FindDevice(request.DockDeviceCommonInfo == null ? null : request.DockDeviceCommonInfo.SerialNumber) : null;
                int error = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : string.IsNullOrEmpty(request.ConfigFileFullPath) ? Store.InvalidInput
                    : request.isSaveToDock && dock == null ? Store.NotFound
                    : Store.WriteConfigurationFile(request.ConfigFileFullPath, new StoredConfiguration { DeviceConfigInfo = request.DeviceConfigInfo, DockStationConfigInfo = request.DockStationConfigInfo }) ? 0
                    : Store.RequestFailed;
                if (error == 0 && dock != null)
                {
                    Store.SetConfiguration(dock, new SetDeviceConfiguration { DeviceConfigInfo = request.DeviceConfigInfo, DockStationConfigInfo = request.DockStationConfigInfo });
                }
                return new SetDeviceConfigurationToFileResponse { ErrorCode = error };
            });

            On<CopyDockConfigurationToFile, CommonResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                try
                {
                    File.Copy(request.tempFileLocation, request.configFilePath, true);
                    return new CommonResponse();
                }
                catch (Exception ex)
                {
                    return new CommonResponse { ErrorCode = Store.RequestFailed, ErrorMessage = ex.Message };
                }
            });

            // Each dock with its devices; ProductType keeps the docks that hold a device of that
            // type, SerialNumber the one that holds that device.
            On<GetDeviceHierarchy, GetDeviceHierarchyResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new GetDeviceHierarchyResponse { ErrorCode = Store.InvalidSession };
                }
                var response = new GetDeviceHierarchyResponse();
                response.DeviceHierarchy.AddRange(Store.Hierarchy().Where(h => (request.ProductType == 0 || h.Devices.Concat(new[] { h.DockCommonInfo }).Any(d => d.ProductType == request.ProductType))
                    && (string.IsNullOrEmpty(request.SerialNumber) || h.Devices.Concat(new[] { h.DockCommonInfo }).Any(d => string.Equals(d.SerialNumber, request.SerialNumber, StringComparison.OrdinalIgnoreCase)))));
                if (!string.IsNullOrEmpty(request.SerialNumber) && response.DeviceHierarchy.Count == 0)
                {
                    response.ErrorCode = Store.NotFound;
                }
                return response;
            });

            RegisterTemplateHandlers();
            RegisterFieldHandlers();

            On<IdoxPasscodeDetails, CommonResponse>((request, token) =>
            {
                int error = DeviceError(token, request.SerialNumber);
                if (error == 0)
                {
                    Store.IdoxPasscodes[request.SerialNumber] = request;
                }
                return new CommonResponse { ErrorCode = error };
            });

            // The EzConfig file is read when it runs on the device; ReadEzConfig gives back what ran last.
            On<ExecuteEzConfig, CommonResponse>((request, token) =>
            {
                int error = DeviceError(token, request.SerialNumber);
                if (error != 0)
                {
                    return new CommonResponse { ErrorCode = error };
                }
                try
                {
                    Store.EzConfigs[request.SerialNumber] = new ReadEzConfigResponse
                    {
                        SerialNumber = request.SerialNumber,
                        ConfigFilePath = request.ConfigFilePath,
                        Configuration = File.ReadAllText(request.ConfigFilePath)
                    };
                    return new CommonResponse();
                }
                catch (Exception ex)
                {
                    return new CommonResponse { ErrorCode = Store.RequestFailed, ErrorMessage = ex.Message };
                }
            });

            On<ReadEzConfig, ReadEzConfigResponse>((request, token) =>
            {
                ReadEzConfigResponse ran;
                int error = DeviceError(token, request.SerialNumber);
                return error != 0 ? new ReadEzConfigResponse { ErrorCode = error }
                    : Store.EzConfigs.TryGetValue(request.SerialNumber, out ran) ? ran
                    : new ReadEzConfigResponse { ErrorCode = Store.NotFound };
            });
        }

        private void RegisterTemplateHandlers()
        {
            On<AddUserDefinedDeviceTemplate, CommonResponse>((request, token) =>
            {
                StoredUser user = Store.SessionUser(token);
                if (user != null && request.UserDefinedDeviceTemplate != null && request.UserDefinedDeviceTemplate.UserName == null)
                {
                    request.UserDefinedDeviceTemplate.UserName = user.User.UserName;
                }
                return new CommonResponse { ErrorCode = user == null ? Store.InvalidSession : Store.AddTemplate(request.UserDefinedDeviceTemplate) };
            });

            On<UpdateUserDefinedDeviceTemplate, CommonResponse>((request, token) =>
                new CommonResponse { ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession : Store.UpdateTemplate(request.UserDefinedDeviceTemplate) });

            On<GetUserDefinedDeviceTemplate, GetUserDefinedDeviceTemplateResponse>((request, token) =>
                Template(token, Store.DeviceTemplates.FirstOrDefault(t => t.TemplateId == request.TemplateId)));

            On<IsUserDefinedDeviceTemplateExisted, GetUserDefinedDeviceTemplateResponse>((request, token) =>
                Template(token, Store.FindTemplate(request.ProductId, request.SensorId)));

            On<DeleteUserDefinedDeviceTemplate, CommonResponse>((request, token) =>
                new CommonResponse
                {
                    ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                        : Store.DeviceTemplates.RemoveAll(t => t.TemplateId == request.TemplateId) == 0 ? Store.NotFound : 0
                });

            On<GetUserDefinedDeviceTemplateList, GetUserDefinedDeviceTemplateListResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new GetUserDefinedDeviceTemplateListResponse { ErrorCode = Store.InvalidSession };
                }
                List<UserDefinedDeviceTemplate> templates = Store.ListTemplates(request);
                BasicQueryCondition query = request.QueryCondition ?? new BasicQueryCondition();
                var response = new GetUserDefinedDeviceTemplateListResponse { TotalCount = query.IsRequireTotalCount ? templates.Count : 0 };
                IEnumerable<UserDefinedDeviceTemplate> page = templates.Skip(Math.Max(0, query.StartIndex));
                response.UserDefinedDeviceTemplate.AddRange(query.RequiredCount > 0 ? page.Take(query.RequiredCount) : page);
                return response;
            });
        }

        private void RegisterFieldHandlers()
        {
            List<LocationFields> locations = Store.LocationFields;
            List<CustomFields> customs = Store.CustomFields;
            Func<LocationFields, int> locationId = f => f.LocationFieldId;
            Func<CustomFields, int> customId = f => f.CustomFieldId;

            On<GetLocationFields, List<LocationFields>>((request, token) =>
                Store.IsSignedIn(token) ? locations.ToList() : new List<LocationFields>());
            On<AddLocationFields, AddLocationFields>((request, token) =>
            {
                request.ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : Store.EditField(locations, request.LocationFields, "Add", locationId, (f, id) => f.LocationFieldId = id, f => f.LocationName);
                return request;
            });
            On<UpdateLocationFields, UpdateLocationFields>((request, token) =>
            {
                request.ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : Store.EditField(locations, request.LocationFields, "Update", locationId, null, f => f.LocationName);
                return request;
            });
            On<DeleteLocationFields, DeleteLocationFields>((request, token) =>
            {
                request.ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : Store.EditField(locations, request.LocationFields, "Delete", locationId, null, f => f.LocationName);
                return request;
            });

            On<GetCustomFields, List<CustomFields>>((request, token) =>
                Store.IsSignedIn(token) ? customs.ToList() : new List<CustomFields>());
            On<AddCustomFields, AddCustomFields>((request, token) =>
            {
                request.ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : Store.EditField(customs, request.CustomFields, "Add", customId, (f, id) => f.CustomFieldId = id, f => f.FieldName);
                return request;
            });
            On<UpdateCustomFields, UpdateCustomFields>((request, token) =>
            {
                request.ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : Store.EditField(customs, request.CustomFields, "Update", customId, null, f => f.FieldName);
                return request;
            });
            On<DeleteCustomFields, DeleteCustomFields>((request, token) =>
            {
                request.ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession
                    : Store.EditField(customs, request.CustomFields, "Delete", customId, null, f => f.FieldName);
                return request;
            });

            // A device keeps the fields it was given that still exist, under their current names.
            On<GetDeviceLocationFields, GetDeviceLocationFields>((request, token) =>
            {
                string serial = request.DeviceLocationFieldsList == null ? null : request.DeviceLocationFieldsList.DeviceSerialNumber;
                request.ErrorCode = DeviceError(token, serial);
                if (request.ErrorCode == 0)
                {
                    request.DeviceLocationFieldsList.LocationFields = DeviceFields(Store.DeviceLocationFields, serial, locations, locationId, (given, field) => given.LocationName = field.LocationName);
                }
                return request;
            });
            On<UpdateDeviceLocationFields, UpdateDeviceLocationFields>((request, token) =>
            {
                DeviceLocationFields given = request.DeviceLocationFieldsList;
                request.ErrorCode = SetDeviceFields(token, Store.DeviceLocationFields, given == null ? null : given.DeviceSerialNumber, given == null ? null : given.LocationFields, locations, locationId);
                return request;
            });
            On<GetDeviceCustomFields, GetDeviceCustomFields>((request, token) =>
            {
                string serial = request.DeviceCustomFieldsList == null ? null : request.DeviceCustomFieldsList.DeviceSerialNumber;
                request.ErrorCode = DeviceError(token, serial);
                if (request.ErrorCode == 0)
                {
                    request.DeviceCustomFieldsList.CustomFields = DeviceFields(Store.DeviceCustomFields, serial, customs, customId, (given, field) => given.FieldName = field.FieldName);
                }
                return request;
            });
            On<UpdateDeviceCustomFields, UpdateDeviceCustomFields>((request, token) =>
            {
                DeviceCustomFields given = request.DeviceCustomFieldsList;
                request.ErrorCode = SetDeviceFields(token, Store.DeviceCustomFields, given == null ? null : given.DeviceSerialNumber, given == null ? null : given.CustomFields, customs, customId);
                return request;
            });
        }

        /// <summary>0 for a signed-in caller and a known device, else the error code.</summary>
        private int DeviceError(string token, string serialNumber)
        {
            return !Store.IsSignedIn(token) ? Store.InvalidSession : Store.FindDevice(serialNumber) == null ? Store.NotFound : 0;
        }

        /// <summary>
        /// A configuration as GetDeviceConfigurationResponse, which also answers the file reads: the
        /// web code reads those as GetDeviceConfigurationFromFileResponse too, which has the same fields.
        /// </summary>
        private GetDeviceConfigurationResponse Configuration(string token, StoredConfiguration config)
        {
            var response = new GetDeviceConfigurationResponse { ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession : config == null ? Store.NotFound : 0 };
            if (response.ErrorCode == 0)
            {
                response.DeviceConfigInfo = config.DeviceConfigInfo;
                response.DockStationConfigInfo = config.DockStationConfigInfo;
            }
            return response;
        }

        private GetUserDefinedDeviceTemplateResponse Template(string token, UserDefinedDeviceTemplate template)
        {
            return new GetUserDefinedDeviceTemplateResponse
            {
                ErrorCode = !Store.IsSignedIn(token) ? Store.InvalidSession : template == null ? Store.NotFound : 0,
                UserDefinedDeviceTemplate = Store.IsSignedIn(token) ? template : null
            };
        }

        private static List<T> DeviceFields<T>(Dictionary<string, List<T>> byDevice, string serial, List<T> fields, Func<T, int> id, Action<T, T> rename)
        {
            List<T> given;
            if (!byDevice.TryGetValue(serial, out given))
            {
                return new List<T>();
            }
            given = Store.Clone(given).Where(g => fields.Any(f => id(f) == id(g))).ToList();
            given.ForEach(g => rename(g, fields.First(f => id(f) == id(g))));
            return given;
        }

        private int SetDeviceFields<T>(string token, Dictionary<string, List<T>> byDevice, string serial, List<T> given, List<T> fields, Func<T, int> id)
        {
            int error = DeviceError(token, serial);
            if (error == 0 && given == null)
            {
                error = Store.InvalidInput;
            }
            if (error == 0 && given.Any(g => !fields.Any(f => id(f) == id(g))))
            {
                error = Store.NotFound;
            }
            if (error == 0)
            {
                byDevice[serial] = Store.Clone(given);
            }
            return error;
        }
    }
}
