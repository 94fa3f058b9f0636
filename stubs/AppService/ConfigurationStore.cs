// Stand-in for the app service (see Program.cs): device configurations (the defaults per product from
// data.json "DefaultConfigurations"; what each device was last set to, by serial number), configuration
// files, the user-defined device templates (data.json "DeviceTemplates"), the location and custom
// fields (data.json "LocationFields", "CustomFields") and those given to each device, the iDoX
// passcodes and the EzConfig each device last ran.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using Newtonsoft.Json;

namespace AppService
{
    public partial class Store
    {
        /// <summary>A configuration file that could not be read or written (the web code checks for 1).</summary>
        public const int RequestFailed = 1;

        public List<DefaultConfiguration> DefaultConfigurations { get; set; } = new List<DefaultConfiguration>();
        public List<UserDefinedDeviceTemplate> DeviceTemplates { get; set; } = new List<UserDefinedDeviceTemplate>();
        public List<LocationFields> LocationFields { get; set; } = new List<LocationFields>();
        public List<CustomFields> CustomFields { get; set; } = new List<CustomFields>();

        /// <summary>What each device was last set to, by serial number.</summary>
        [JsonIgnore]
        public Dictionary<string, StoredConfiguration> Configurations { get; } = new Dictionary<string, StoredConfiguration>(StringComparer.OrdinalIgnoreCase);

        [JsonIgnore]
        public Dictionary<string, List<LocationFields>> DeviceLocationFields { get; } = new Dictionary<string, List<LocationFields>>(StringComparer.OrdinalIgnoreCase);

        [JsonIgnore]
        public Dictionary<string, List<CustomFields>> DeviceCustomFields { get; } = new Dictionary<string, List<CustomFields>>(StringComparer.OrdinalIgnoreCase);

        [JsonIgnore]
        public Dictionary<string, IdoxPasscodeDetails> IdoxPasscodes { get; } = new Dictionary<string, IdoxPasscodeDetails>(StringComparer.OrdinalIgnoreCase);

        [JsonIgnore]
        public Dictionary<string, ReadEzConfigResponse> EzConfigs { get; } = new Dictionary<string, ReadEzConfigResponse>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The default of the product named, else of the product type.</summary>
        public DefaultConfiguration FindDefault(string productName, int productType)
        {
            return DefaultConfigurations.FirstOrDefault(d => d.ProductNames.Any(n => string.Equals(n, productName, StringComparison.OrdinalIgnoreCase)))
                ?? DefaultConfigurations.FirstOrDefault(d => d.ProductType == productType);
        }

        /// <summary>What the device was last set to, else its product's default.</summary>
        public StoredConfiguration DeviceConfiguration(InventoryDevice device)
        {
            StoredConfiguration stored;
            return Configurations.TryGetValue(device.DeviceCommonInfo.SerialNumber, out stored) ? Clone(stored)
                : ProductDefault(device.DeviceCommonInfo.ProductName, device.DeviceCommonInfo.ProductType, device);
        }

        /// <summary>A product's default; given a device, with the device's identity and only its sensors.</summary>
        public StoredConfiguration ProductDefault(string productName, int productType, InventoryDevice device)
        {
            DefaultConfiguration defaults = FindDefault(productName, productType);
            if (defaults == null)
            {
                return null;
            }
            StoredConfiguration config = Clone<StoredConfiguration>(defaults);
            if (device == null)
            {
                return config;
            }
            if (config.DeviceConfigInfo != null)
            {
                config.DeviceConfigInfo.DeviceCommonInfo = Clone(device.DeviceCommonInfo);
                config.DeviceConfigInfo.SensorConfigArray.RemoveAll(s => !device.Sensors.Contains(s.SensorCommonInfo.SensorName, StringComparer.OrdinalIgnoreCase));
                foreach (SensorConfigInfo sensor in config.DeviceConfigInfo.SensorConfigArray)
                {
                    sensor.SensorCommonInfo.SerialNumber = device.DeviceCommonInfo.SerialNumber + "-" + sensor.SensorCommonInfo.SensorName;
                }
            }
            if (config.DockStationConfigInfo != null)
            {
                config.DockStationConfigInfo.DeviceCommonInfo = Clone(device.DeviceCommonInfo);
            }
            return config;
        }

        /// <summary>
        /// A device takes each field sent (by FieldId and RepeatedId) and each sensor's fields (by
        /// SensorId), keeping the rest; a dock takes its configuration as sent.
        /// </summary>
        public void SetConfiguration(InventoryDevice device, SetDeviceConfiguration request)
        {
            StoredConfiguration config = DeviceConfiguration(device) ?? new StoredConfiguration();
            if (request.DeviceConfigInfo != null)
            {
                if (config.DeviceConfigInfo == null)
                {
                    config.DeviceConfigInfo = new DeviceConfigInfo { DeviceCommonInfo = Clone(device.DeviceCommonInfo) };
                }
                Merge(config.DeviceConfigInfo, request.DeviceConfigInfo);
            }
            if (request.DockStationConfigInfo != null)
            {
                config.DockStationConfigInfo = request.DockStationConfigInfo;
            }
            Configurations[device.DeviceCommonInfo.SerialNumber] = config;
        }

        private static void Merge(DeviceConfigInfo into, DeviceConfigInfo from)
        {
            Merge(into.DeviceProperties, from.DeviceProperties);
            foreach (SensorConfigInfo sensor in from.SensorConfigArray)
            {
                SensorConfigInfo held = into.SensorConfigArray.FirstOrDefault(s => s.SensorCommonInfo.SensorId == sensor.SensorCommonInfo.SensorId);
                if (held == null)
                {
                    into.SensorConfigArray.Add(sensor);
                    continue;
                }
                held.SensorCommonInfo = sensor.SensorCommonInfo;
                Merge(held.SensorProperties, sensor.SensorProperties);
            }
        }

        private static void Merge(List<SimpleField> into, List<SimpleField> from)
        {
            foreach (SimpleField field in from)
            {
                SimpleField held = into.FirstOrDefault(f => f.FieldId == field.FieldId && f.RepeatedId == field.RepeatedId);
                if (held == null)
                {
                    into.Add(field);
                    continue;
                }
                held.FieldType = field.FieldType;
                held.FieldValue = field.FieldValue;
                held.FieldValueArray = field.FieldValueArray;
            }
        }

        /// <summary>Reads a configuration file; null when it is missing or holds no configuration.</summary>
        public static StoredConfiguration ReadConfigurationFile(string path)
        {
            try
            {
                StoredConfiguration config = JsonConvert.DeserializeObject<StoredConfiguration>(File.ReadAllText(path));
                return config != null && (config.DeviceConfigInfo != null || config.DockStationConfigInfo != null) ? config : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Writes a configuration file; false when it cannot be written.</summary>
        public static bool WriteConfigurationFile(string path, StoredConfiguration config)
        {
            try
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Each dock with the devices docked in it.</summary>
        public List<DeviceHierarchy> Hierarchy()
        {
            return Devices.Where(d => d.DeviceCommonInfo.ProductType == (int)ProductType.IDockDevice)
                .Select(dock => new DeviceHierarchy
                {
                    DockCommonInfo = dock.DeviceCommonInfo,
                    Devices = Devices.Where(d => string.Equals(d.DockSerialNumber, dock.DeviceCommonInfo.SerialNumber, StringComparison.OrdinalIgnoreCase))
                        .Select(d => d.DeviceCommonInfo).ToList()
                }).ToList();
        }

        /// <summary>A template needs a configuration and a name (Remarks) that no other template has.</summary>
        public int CheckTemplate(UserDefinedDeviceTemplate template)
        {
            if (template == null || template.DeviceConfigInfo == null || string.IsNullOrWhiteSpace(template.Remarks))
            {
                return InvalidInput;
            }
            return DeviceTemplates.Any(t => t.TemplateId != template.TemplateId && string.Equals(t.Remarks.Trim(), template.Remarks.Trim(), StringComparison.OrdinalIgnoreCase))
                ? Duplicate : 0;
        }

        public int AddTemplate(UserDefinedDeviceTemplate template)
        {
            template.TemplateId = DeviceTemplates.Count == 0 ? 1 : DeviceTemplates.Max(t => t.TemplateId) + 1;
            int error = CheckTemplate(template);
            if (error == 0)
            {
                DeviceTemplates.Add(Describe(template));
            }
            return error;
        }

        public int UpdateTemplate(UserDefinedDeviceTemplate template)
        {
            UserDefinedDeviceTemplate held = template == null ? null : DeviceTemplates.FirstOrDefault(t => t.TemplateId == template.TemplateId);
            if (held == null)
            {
                return NotFound;
            }
            int error = CheckTemplate(template);
            if (error == 0)
            {
                held.Remarks = template.Remarks;
                held.UserName = template.UserName ?? held.UserName;
                held.DeviceConfigInfo.DeviceCommonInfo = template.DeviceConfigInfo.DeviceCommonInfo ?? held.DeviceConfigInfo.DeviceCommonInfo;
                Merge(held.DeviceConfigInfo, template.DeviceConfigInfo);
                Describe(held);
            }
            return error;
        }

        private static UserDefinedDeviceTemplate Describe(UserDefinedDeviceTemplate template)
        {
            template.ProductName = template.DeviceConfigInfo.DeviceCommonInfo == null ? null : template.DeviceConfigInfo.DeviceCommonInfo.ProductName;
            template.SupportedSensorName = string.Join(",", template.DeviceConfigInfo.SensorConfigArray.Select(s => s.SensorCommonInfo.SensorName));
            return template;
        }

        /// <summary>The templates of the products asked for (all when none), in the order asked.</summary>
        public List<UserDefinedDeviceTemplate> ListTemplates(GetUserDefinedDeviceTemplateList request)
        {
            IEnumerable<UserDefinedDeviceTemplate> templates = DeviceTemplates.Where(t => request.ProductName.Count == 0
                || request.ProductName.Contains(t.ProductName, StringComparer.OrdinalIgnoreCase));
            UserDefinedDeviceTemplateOrderBy order = request.OrderBy ?? new UserDefinedDeviceTemplateOrderBy { IsAsc = true, OrderByOption = UserDefinedDeviceTemplateOrderByOption.TemplateId };
            Func<UserDefinedDeviceTemplate, object> key;
            switch (order.OrderByOption)
            {
                case UserDefinedDeviceTemplateOrderByOption.ProductName: key = t => t.ProductName ?? ""; break;
                case UserDefinedDeviceTemplateOrderByOption.Remarks: key = t => t.Remarks ?? ""; break;
                case UserDefinedDeviceTemplateOrderByOption.SupportedSensorName: key = t => t.SupportedSensorName ?? ""; break;
                case UserDefinedDeviceTemplateOrderByOption.UserName: key = t => t.UserName ?? ""; break;
                default: key = t => t.TemplateId; break;
            }
            return (order.IsAsc ? templates.OrderBy(key) : templates.OrderByDescending(key)).ToList();
        }

        /// <summary>The template of this product whose sensors are those given (0 stands for none).</summary>
        public UserDefinedDeviceTemplate FindTemplate(int productId, List<int> sensorIds)
        {
            var wanted = new HashSet<int>(sensorIds.Where(id => id != 0));
            return DeviceTemplates.FirstOrDefault(t => t.DeviceConfigInfo.DeviceCommonInfo != null && t.DeviceConfigInfo.DeviceCommonInfo.ProductId == productId
                && wanted.SetEquals(t.DeviceConfigInfo.SensorConfigArray.Select(s => s.SensorCommonInfo.SensorId)));
        }

        /// <summary>Adds, updates or deletes a location or custom field: names are needed and unique.</summary>
        public static int EditField<T>(List<T> fields, T field, string edit, Func<T, int> id, Action<T, int> setId, Func<T, string> name)
        {
            T held = field == null ? default(T) : fields.FirstOrDefault(f => id(f) == id(field));
            if (edit != "Add" && held == null)
            {
                return NotFound;
            }
            if (edit == "Delete")
            {
                fields.Remove(held);
                return 0;
            }
            if (field == null || string.IsNullOrWhiteSpace(name(field)))
            {
                return InvalidInput;
            }
            if (fields.Any(f => !ReferenceEquals(f, held) && string.Equals(name(f).Trim(), name(field).Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return Duplicate;
            }
            if (edit == "Add")
            {
                setId(field, fields.Count == 0 ? 1 : fields.Max(id) + 1);
                fields.Add(field);
            }
            else
            {
                fields[fields.IndexOf(held)] = field;
            }
            return 0;
        }

        public static T Clone<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
    }

    /// <summary>A device's configuration, as kept and as a configuration file holds it.</summary>
    public class StoredConfiguration
    {
        public DeviceConfigInfo DeviceConfigInfo { get; set; }
        public DockStationConfigInfo DockStationConfigInfo { get; set; }
    }

    /// <summary>A product's default configuration, and the file the service keeps it in.</summary>
    public class DefaultConfiguration : StoredConfiguration
    {
        public int ProductType { get; set; }
        public List<string> ProductNames { get; set; } = new List<string>();
        public string ConfigFilePath { get; set; }
    }
}
