// Stand-in for the maker's error answers (see Messages.cs): answers that carry only an error code
// from ErrorCodeTable, which the generated Models.cs holds.
namespace com.honeywell.usp.message.models.errorcode
{
    /// <summary>An answer to a request that lacks a required input.</summary>
    public class MissingInputParameter<T>
    {
        public MissingInputParameter(T errorCode)
        {
            ErrorCode = errorCode;
        }

        public T ErrorCode { get; set; }
    }

    /// <summary>An answer to a request that failed the token check.</summary>
    public class Unauthorized<T>
    {
        public Unauthorized(T errorCode)
        {
            ErrorCode = errorCode;
        }

        public T ErrorCode { get; set; }
    }

    /// <summary>An answer to a request whose parameters fail validation.</summary>
    public class ValidationErrorCode<T>
    {
        public ValidationErrorCode(T errorCode)
        {
            ErrorCode = errorCode;
        }

        public T ErrorCode { get; set; }
    }

    /// <summary>An answer that the web app makes up itself (an empty request, a failure).</summary>
    public class CustomErrorCode<T>
    {
        public CustomErrorCode(T errorCode)
        {
            ErrorCode = errorCode;
        }

        public T ErrorCode { get; set; }
    }
}
