/*
 * Signals an unavailable page. The parameterless form supplies a generic message, which the base
 * class time-stamps.
 */
namespace DorneNia.NET.Core.Exceptions
{
    public class PageNotAvailableException : BaseException
    {
        public PageNotAvailableException()
            : base("Page is not available.")
        { }

        public PageNotAvailableException(string message)
            : base(message)
        { }
    }
}
