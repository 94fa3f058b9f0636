// Stand-in for the maker's configuration field (see Messages.cs). The builders read FieldValue of a
// new field as text, so it starts empty; FieldTypes numbers the kinds of value a field holds.
using System.Collections.Generic;
using ProtoBuf;

namespace com.honeywell.usp.message.models.device.generic
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SimpleField
    {
        public enum FieldTypes
        {
            STRING = 0,
            INTEGER = 1,
            LONG = 2,
            DECIMAL = 3,
            DATE = 4,
            TIMESTAMP = 6,
            STRING_ARRAY = 7,
            INTEGER_ARRAY = 8,
            LONG_ARRAY = 9,
            DECIMAL_ARRAY = 10
        }

        public int FieldId { get; set; }
        public int FieldType { get; set; }
        public string FieldName { get; set; }
        public string FieldValue { get; set; } = "";
        public List<string> FieldValueArray { get; set; } = new List<string>();
        public int ParentId { get; set; }
        public int RepeatedId { get; set; }
    }
}
