/*
 * Exception for business-rule failures, with an optional format-string message;
 * ExceptionMiddleware logs it and replies with status 400.
 */
using System;
using System.Globalization;


namespace AIAgentServer.Helpers.Exceptions
{
    public class BizException : Exception
    {
        public BizException()
          : base()
        {
        }


        public BizException(string message)
             : base(message)
        {
        }

        /// <summary>
        /// The message is formatted with the current culture; placeholders with no matching arg
        /// make String.Format throw FormatException.
        /// </summary>
        public BizException(string message, params object[] args)
            : base(String.Format(CultureInfo.CurrentCulture, message, args))
        {
        }

    }
}
