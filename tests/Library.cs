using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Microsoft.SharePoint;

namespace DorneNia.NET.Tests
{
    /// <summary>
    /// A seeded site of its own for each test, and the request a caller of the library runs in.
    /// </summary>
    public static class Library
    {
        private static int sites;

        public static SPSite NewSite()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "masterpage");
            return Seed.Run("http://site" + Interlocked.Increment(ref sites) + ".dornenia.test", folder);
        }

        /// <summary>
        /// Makes a request for the URL current, with a new session; login null is anonymous.
        /// </summary>
        public static HttpContext Open(string url, string login)
        {
            int query = url.IndexOf('?');
            HttpContext context = new HttpContext(
                new HttpRequest(string.Empty, query < 0 ? url : url.Substring(0, query), query < 0 ? string.Empty : url.Substring(query + 1)),
                new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.User = login == null
                ? new GenericPrincipal(new GenericIdentity(string.Empty), new string[0])
                : new GenericPrincipal(new GenericIdentity(login, "Basic"), new string[0]);
            HttpContext.Current = context;
            return context;
        }
    }
}
