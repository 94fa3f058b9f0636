/*
 * Sends typed requests to the application service over HTTP and turns the replies back into typed
 * objects. Post and Get call an endpoint named after the request type and exchange plain JSON.
 * Both SendMessage overloads wrap the request in a USPMessage whose MessageData holds protobuf
 * bytes, post it to one SendMessage endpoint, and decode the protobuf payload of the reply. Every
 * call gets its base URL from ApiHost.GetUrl and adds the session AccessToken when an HTTP session
 * has one. Failures inside each main try block are logged and returned to the caller as null, not
 * thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using com.honeywell.usp.Fog.IniConfig;
using Newtonsoft.Json;
using ProtoBuf;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using Newtonsoft.Json.Linq;


namespace WebApplication.Utilities
{
    /// <summary>
    /// A stateless helper. All members are static, and each call creates its own ApiHost and
    /// request.
    /// </summary>
    public class ApiPost
    {
        public static R Post<T, R>(T request)
            where T : class
            where R : class
        {
            ServicePointManager.ServerCertificateValidationCallback = (se, cert, chain, sslerror) =>
            {
                return true;
            };
            string webServiceGuid = "";

            // This read sits outside the try block, so an exception from the ini lookup reaches
            // the caller instead of becoming a null result. It reads the same key that
            // ApiHost.GetUrl reads.
            IniUtil.GetKey(CommonConstants.guid, CommonConstants.iniFilePath, CommonConstants.iniFileSotera, CommonConstants.iniFileApiService, ref webServiceGuid, "");
            ApiHost apiHost = new ApiHost();
            try
            {
                // API URL
                string apiUrl = apiHost.GetUrl() + (typeof(T)).Name;
                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "API Service URL : " + apiUrl);
                //Request Data
                string inputJson = JsonConvert.SerializeObject(request);
                // The JObject serves only the MessageClass check below. If request has no
                // MessageClass property, the lookup gives null, Convert.ToString turns it into an
                // empty string, and the input is logged. A null request serializes to JSON null,
                // which makes Parse throw, so the call ends with a null result.
                JObject jObject = JObject.Parse(inputJson);
                // Requests whose MessageClass is Login, ResetPassword or ChangePassword stay out
                // of the verbose log. Every other class logs the full serialized request.
                if (!Convert.ToString(jObject["MessageClass"]).Equals("Login") && !Convert.ToString(jObject["MessageClass"]).Equals("ResetPassword")
                    && !Convert.ToString(jObject["MessageClass"]).Equals("ChangePassword"))
                {
                    ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Input data : " + JsonConvert.SerializeObject(request));
                }
                // Create only builds the request object. No connection is made until
                // GetRequestStream is called below.
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(apiUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                //Header Data
                httpWebRequest.Headers["WebServiceGuid"] = webServiceGuid;
                httpWebRequest.Headers["Authorization"] = "YOUR-AUTHORIZATION-KEY";
                //Access Token
                if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["AccessToken"] != null)
                {
                    httpWebRequest.Headers["AccessToken"] = Convert.ToString(HttpContext.Current.Session["AccessToken"]);
                }
                // The body must be written and the stream closed before GetResponse is called. The
                // Close inside the using block is repeated by Dispose, which does nothing further.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(inputJson);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                // GetResponse throws WebException for error status codes such as 404 or 500, so
                // those go to the catch block. Only non-error codes arrive here.
                using (var httpResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    //Validate httpResponse if not null
                    if (httpResponse != null)
                    {
                        // A success code other than 200, such as 204, skips this branch and falls
                        // through to return null.
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            {
                                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                                //Store result into json string
                                string result = streamReader.ReadToEnd();
                                streamReader.Close();
                                //Deserialize result into object
                                return JsonConvert.DeserializeObject<R>(result);
                            }
                        }
                    }
                    else
                    {
                        ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Null httpResponse response");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Callers must treat a null R as failure,
                // but null is not proof of one: an empty body or a JSON null body also
                // deserializes to null.
                Console.ForegroundColor = ConsoleColor.Green;
                ApplicationLogger.Instance.LogEntry(LogLevel.All,ex, "Exception Message: " + ex.Message);
                Console.WriteLine(ex.Message);
                Console.ResetColor();
            }
            // Reached when the response is null, its status is not 200, or an exception was
            // caught.
            return default(R);
        }

        /// <summary>
        /// Issues a GET to the same type-named endpoint as Post and deserializes a 200 JSON reply
        /// as R. It sends no WebServiceGuid or Authorization header, only the session AccessToken
        /// when one exists.
        /// </summary>
        public static R Get<T, R>(T request)
            where T : class
            where R : class
        {
            ApiHost apiHost = new ApiHost();
            try
            {
                string apiUrl = apiHost.GetUrl() + (typeof(T)).Name;
                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "API Service URL : " + apiUrl);
                string dataAdd = JsonConvert.SerializeObject(request);
                WebRequest objRequest = HttpWebRequest.Create(apiUrl);
                objRequest.Method = "Get";
                objRequest.ContentType = "application/json";
                //Access Token
                if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["AccessToken"] != null)
                {
                    objRequest.Headers["AccessToken"] = Convert.ToString(HttpContext.Current.Session["AccessToken"]);
                }
                // Responses are handled as in Post: error statuses throw into the catch, and
                // non-200 success codes return null.
                using (var httpResponse = objRequest.GetResponse() as HttpWebResponse)
                {
                    //Validate httpResponse if not null
                    if (httpResponse != null)
                    {
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            {
                                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                                //Store result into json string
                                string result = streamReader.ReadToEnd();
                                streamReader.Close();
                                //Deserialize result into object
                                return JsonConvert.DeserializeObject<R>(result);
                            }
                        }
                    }
                    else
                    {
                        ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Null httpResponse response");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                ApplicationLogger.Instance.LogEntry(LogLevel.All,ex, "Exception Message: " + ex.Message);
                Console.WriteLine(ex.Message);
                Console.ResetColor();
            }
            return default(R);
        }

        // Created SendMessage buider to create generic message with MessageGUID header. 
        public static R SendMessage<T, R>(T request, string token = null)
           where T : class
           where R : class
        {
            ServicePointManager.ServerCertificateValidationCallback = (se, cert, chain, sslerror) =>
            {
                return true;
            };
            
            // Wraps request in a USPMessage with a new MessageGUID, posts it as JSON to the
            // SendMessage endpoint, and returns the reply's protobuf MessageData decoded as R. As
            // in Post, the ini read below is outside the try block.
            string webServiceGuid = "";

            IniUtil.GetKey(CommonConstants.guid, CommonConstants.iniFilePath, CommonConstants.iniFileSotera, CommonConstants.iniFileApiService, ref webServiceGuid, "");
            ApiHost apiHost = new ApiHost();
            try
            {
                // API URL
                string apiUrl = apiHost.GetUrl() + "SendMessage";
                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "API Service URL : " + apiUrl);
                // A new GUID is made on each call. For DataMigration requests it is also stored in
                // the session under userMigration.
                Guid messageGuid = Guid.NewGuid();
                // MessageClass is typeof(T).Name. A null request makes CreateUSPMessage return
                // null, which serializes to JSON null. JObject.Parse then throws, and the method
                // returns null.
                string inputJson = JsonConvert.SerializeObject(CreateUSPMessage(request, messageGuid));
                // The concatenation logs request.ToString(), which is the type's full name unless
                // T overrides it.
                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Request For : " + request);
                JObject jObject = JObject.Parse(inputJson);
                //Set session
                if(Convert.ToString(jObject["MessageClass"]).Equals("DataMigration"))
                {
                    // This step needs a current HTTP context with a session. Without one it
                    // throws, and the catch turns that into a null result.
                    HttpContext.Current.Session["userMigration"] = messageGuid;
                }
                // This exclusion list is longer than the ones in Post and in the Guid overload:
                // CheckUserSecurityQuestions and SetUserSecurityQuestions are also kept out of the
                // verbose log.
                if (!Convert.ToString(jObject["MessageClass"]).Equals("Login") && !Convert.ToString(jObject["MessageClass"]).Equals("ResetPassword") 
                    && !Convert.ToString(jObject["MessageClass"]).Equals("ChangePassword") && !Convert.ToString(jObject["MessageClass"]).Equals("CheckUserSecurityQuestions")
                    && !Convert.ToString(jObject["MessageClass"]).Equals("ChangePassword") && !Convert.ToString(jObject["MessageClass"]).Equals("SetUserSecurityQuestions"))
                {
                    ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Input data : " + JsonConvert.SerializeObject(request));
                }
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(apiUrl);
                httpWebRequest.Method = "POST";
                //Header Data
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers["WebServiceGuid"] = webServiceGuid;
                httpWebRequest.Headers["Authorization"] = "YOUR-AUTHORIZATION-KEY";
                //Access Token
                if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["AccessToken"] != null)
                {
                    httpWebRequest.Headers["AccessToken"] = Convert.ToString(HttpContext.Current.Session["AccessToken"]);
                }
                else if (!string.IsNullOrWhiteSpace(token))
                {
                    httpWebRequest.Headers["AccessToken"] = token;
                }
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(inputJson);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                using (var httpResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    //Validate httpResponse if not null
                    if (httpResponse != null)
                    {
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            {
                                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                                //Store result into json string
                                string result = streamReader.ReadToEnd();
                                streamReader.Close();
                                //converts result to USPMessage
                                USPMessage usPMessage = JsonConvert.DeserializeObject<USPMessage>(result);
                                //extract the property MessageData
                                R outputData = DeserializeProto<R>(usPMessage.MessageData);
                                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Response from : " + outputData);
                                 // Replies of class GetSecurityQuestionsResponse stay out of the
                                 // output log. Every other reply class is logged in full.
                                 if(!usPMessage.MessageClass.Equals("GetSecurityQuestionsResponse"))
                                {
                                    ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Output data : " + JsonConvert.SerializeObject(outputData));
                                }
                                return outputData;
                            }
                        }
                    }
                    else
                    {
                        ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Null httpResponse response");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                ApplicationLogger.Instance.LogEntry(LogLevel.All,ex, "Exception Message: " + ex.Message);
                Console.WriteLine(ex.Message);
                Console.ResetColor();
            }
            return default(R);
        }
        // Created SendMessage buider to create generic message with MessageGUID header. 
        public static R SendMessage<T, R>(T request, Guid guid)
           where T : class
           where R : class
        {
            // Follows the same flow as the token overload, with these differences: the caller
            // supplies the MessageGUID, there is no token parameter, there is no DataMigration
            // session step, and the log exclusion list is shorter. Progress and exceptions are
            // also appended to a fixed text file through TryAppendLog.
            TryAppendLog(@"C:\ProgramData\ExampleVendor\SafetySuite\DeviceConfigurator\log\userimport.txt", "Web ImportUserHandler SEndMessage");
            ServicePointManager.ServerCertificateValidationCallback = (se, cert, chain, sslerror) =>
            {
                return true;
            };

            string webServiceGuid = "";

            IniUtil.GetKey(CommonConstants.guid, CommonConstants.iniFilePath, CommonConstants.iniFileSotera, CommonConstants.iniFileApiService, ref webServiceGuid, "");
            ApiHost apiHost = new ApiHost();
            try
            {
                // API URL
                string apiUrl = apiHost.GetUrl() + "SendMessage";
                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "API Service URL : " + apiUrl);
                // The caller's guid becomes MessageGUID, so a caller that reuses a guid sends
                // messages with the same identifier.
                string inputJson = JsonConvert.SerializeObject(CreateUSPMessage(request, guid));
                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Request for : " + request);
                JObject jObject = JObject.Parse(inputJson);
                if (!Convert.ToString(jObject["MessageClass"]).Equals("Login") && !Convert.ToString(jObject["MessageClass"]).Equals("ResetPassword")
                    && !Convert.ToString(jObject["MessageClass"]).Equals("ChangePassword"))
                {
                    ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Input data : " + JsonConvert.SerializeObject(request));
                }
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(apiUrl);
                httpWebRequest.Method = "POST";
                //Header Data
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers["WebServiceGuid"] = webServiceGuid;
                httpWebRequest.Headers["Authorization"] = "YOUR-AUTHORIZATION-KEY";
                //Access Token
                if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["AccessToken"] != null)
                {
                    httpWebRequest.Headers["AccessToken"] = Convert.ToString(HttpContext.Current.Session["AccessToken"]);
                }
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(inputJson);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                // Written after the body has been sent and before the response is awaited.
                TryAppendLog(@"C:\ProgramData\ExampleVendor\SafetySuite\DeviceConfigurator\log\userimport.txt", "Web ImportUserHandler about to call web");
                using (var httpResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    //Validate httpResponse if not null
                    if (httpResponse != null)
                    {
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            {
                                var streamReader = new StreamReader(httpResponse.GetResponseStream());
                                //Store result into json string
                                string result = streamReader.ReadToEnd();
                                streamReader.Close();
                                //converts result to USPMessage
                                USPMessage usPMessage = JsonConvert.DeserializeObject<USPMessage>(result);
                                usPMessage.MessageGUID = guid.ToString();
                                //extract the property MessageData
                                R outputData = DeserializeProto<R>(usPMessage.MessageData);
                                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Response from : " + outputData);
                                // Unlike the other overload, this logs the output for every reply
                                // class.
                                ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Output data : " + JsonConvert.SerializeObject(outputData));
                                return outputData;
                            }
                        }
                    }
                    else
                    {
                        ApplicationLogger.Instance.LogEntry(LogLevel.Verbose, "Null httpResponse response");
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace go to the file first, then to the usual logging. The
                // exception is still swallowed, and null is returned.
                TryAppendLog(@"C:\ProgramData\ExampleVendor\SafetySuite\DeviceConfigurator\log\userimport.txt", "Web ImportUserHandler ex"+ ex.Message+ex.StackTrace);
                Console.ForegroundColor = ConsoleColor.Green;
                ApplicationLogger.Instance.LogEntry(LogLevel.All,ex, "Exception Message: " + ex.Message);
                Console.WriteLine(ex.Message);
                Console.ResetColor();
            }
            return default(R);
        }

        /// <summary>
        /// Appends text without adding a newline. IOException, including a missing directory, and
        /// UnauthorizedAccessException are ignored so these failures do not interrupt the caller.
        /// Other exceptions, such as an invalid path argument, still propagate.
        /// </summary>
        private static void TryAppendLog(string path, string text)
        {
            try
            {
                System.IO.File.AppendAllText(path, text);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Builds the envelope that SendMessage sends. MessageGUID comes from messageGuid,
        /// MessageClass from the static type name of T, MessageData from the protobuf bytes of
        /// instance, and CorrelationGUID is set only when correlationGuid has a value. A null
        /// instance returns null. Serialization errors are logged and rethrown with their original
        /// stack trace.
        /// </summary>
        public static USPMessage CreateUSPMessage<T>(T instance, Guid messageGuid, Guid? correlationGuid = null)
        {
            try
            {
                if (instance == null)
                {
                    return null;
                }

                USPMessage usMessage = new USPMessage();
                usMessage.MessageGUID = messageGuid.ToString();
                // For a generic type argument, Name carries the arity suffix, so List<int> gives
                // List`1.
                usMessage.MessageClass = typeof(T).Name;
                usMessage.MessageData = SerializeProto(instance);

                if (correlationGuid.HasValue)
                {
                    usMessage.CorrelationGUID = correlationGuid.Value.ToString();
                }

                return usMessage;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.All, ex, "Exception Message: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Encodes inputData as protobuf with protobuf-net into a new byte array. A null input
        /// returns null, not an empty array. If protobuf-net cannot serialize the type, Serialize
        /// throws, and the exception is logged and rethrown.
        /// </summary>
        public static byte[] SerializeProto<T>(T inputData)
        {
            byte[] serializedBytes = null;
            try
            {
                if (inputData != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        Serializer.Serialize(stream, inputData);
                        serializedBytes = stream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.All, ex, "Exception Message: " + ex.Message);
                throw ex;
            }

            return serializedBytes;
        }

        /// <summary>
        /// The inverse of SerializeProto: decodes the bytes as T. When inputByes is null, it
        /// returns default(T), which is null for reference types. Decode errors are logged and
        /// rethrown.
        /// </summary>
        public static T DeserializeProto<T>(byte[] inputByes)
        {
            T deserializedObject = default(T);
            try
            {
                if (inputByes != null)
                {
                    using (Stream memoryStream = new MemoryStream(inputByes))
                    {
                        deserializedObject = Serializer.Deserialize<T>(memoryStream);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.All, ex, "Exception Message: " + ex.Message);
                throw ex;
            }

            return deserializedObject;
        }

    }

}
