/*
 * Wraps a result of type T with a success flag, an HTTP status code, an error text and a power
 * wall status, so one object carries either outcome back to the caller.
 */
using System;
using System.Net;

namespace SelraVio
{
    public class MyResponse<T>
    {
        public bool IsSuccess { get; set; }
        public HttpStatusCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public T ResponseObject { get; set; }

        public PowerWallStatus PWStatus { get; set; }

        /// <summary>
        /// Starts as a failure with status Accepted, empty text, default T and the Default power
        /// wall status.
        /// </summary>
        public MyResponse()
        {
            IsSuccess = false;
            ErrorCode = System.Net.HttpStatusCode.Accepted;
            ErrorText = String.Empty;
            ResponseObject = default(T);

            PWStatus = PowerWallStatus.Default;
        }

        public MyResponse(bool isSuccess, HttpStatusCode errorCode, string errorText, T responseObject, PowerWallStatus pwStatus = PowerWallStatus.Default)
        {
            this.IsSuccess = isSuccess;
            this.ErrorCode = errorCode;
            this.ErrorText = errorText;
            this.ResponseObject = responseObject;

            this.PWStatus = pwStatus;
        }

        /// <summary>
        /// Chains to the full constructor with default(T) and PowerWallStatus.Default.
        /// </summary>
        public MyResponse(bool isSuccess, HttpStatusCode errorCode, string errorText)
            : this(isSuccess, errorCode, errorText, default(T))
        {
        }
    }
}
