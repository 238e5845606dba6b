/*
 * The base exception appends its creation time to any given message, in local time as
 * day/month/year with a 12-hour clock. The parameterless form adds no time.
 */
using System;

namespace DorneNia.NET.Core.Exceptions
{
    public class BaseException : Exception
    {
        public BaseException()
            : base()
        { }

        public BaseException(string message)
            : base(message + " Happened at: " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:sstt"))
        { }

        public BaseException(string message, Exception innerException)
            : base(message + " Happened at: " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:sstt"), innerException)
        { }
    }
}
