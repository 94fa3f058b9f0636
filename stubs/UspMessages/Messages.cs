// Stand-in for the maker's message library (com.*.usp.message.*), which no registry serves: the
// envelope and the common response, with only the members the web code uses. Messages are
// protobuf-net contracts with implicit fields, so the web app and the app-service stand-in, which
// share these classes, agree on the wire.
using System.Collections.Generic;
using ProtoBuf;

namespace com.honeywell.usp.message.models.common
{
    /// <summary>The JSON envelope of every SendMessage call: MessageData holds the protobuf message.</summary>
    public class USPMessage
    {
        public string MessageGUID { get; set; }
        public string MessageClass { get; set; }
        public byte[] MessageData { get; set; }
        public string CorrelationGUID { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CommonResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace com.honeywell.usp.message.models.common
{
    /// <summary>An answer that carries only an error code.</summary>
    public class GenericResponse<T>
    {
        public GenericResponse(T errorCode)
        {
            ErrorCode = errorCode;
        }

        public T ErrorCode { get; set; }
    }
}
