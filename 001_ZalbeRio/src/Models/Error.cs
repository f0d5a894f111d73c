/*
 * Error describes a failure as a code, a message and diagnostic fields. Its factory methods fill
 * it either from a fixed not-found case or from an exception, and ToString renders it as JSON
 * through Newtonsoft. ErrorResponse is a separate lower-case shape with a numeric code and status.
 */
using System;
using Newtonsoft.Json;

namespace ZalbeRio.Models
{
    public class Error
    {
        public const string NOT_FOUND = "NOT_FOUND";
        public const string GET_FAILED = "GET_FAILED";

        public string Code { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public string TraceId { get; set; }

        public string OperationId { get; set; }

        public string Exception { get; set; }

        public static Error CreateNotFound()
        {
            return new Error { Code = NOT_FOUND, Message = "Not Found" };
        }

        public static Error CreateGetFailed(Exception e)
        {
            return new Error { Code = GET_FAILED, StackTrace = e.StackTrace, Message = e.Message };
        }

        /// <summary>
        /// Unlike CreateGetFailed, this leaves Code null, so a comparison against either constant
        /// fails.
        /// </summary>
        public static Error CreateFailed(Exception e)
        {
            return new Error { StackTrace = e.StackTrace, Message = e.Message };
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class ErrorResponse
    {
        public int code { get; set; }

        public string message { get; set; }

        public string more_info { get; set; }

        public int status { get; set; }

    }
}
