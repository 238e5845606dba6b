/*
 * Wraps redirects, authentication checks and the request path, reading HttpContext.Current at each
 * call rather than holding a context.
 */
using System.Web;

namespace DorneNia.NET.Core.Global.WebContext
{
    public class HttpWebContext : IWebContext
    {
        public void Redirect()
        {
            // RawUrl keeps the query string, so this reloads the same page with the same
            // parameters.
            Redirect(HttpContext.Current.Request.RawUrl);
        }

        public void Redirect(string url)
        {
            HttpContext.Current.Response.Redirect(url);
        }

        public void RedirectAbsolutePath()
        {
            Redirect(GetAbsolutePath());
        }

        public string GetAbsolutePath()
        {
            return HttpContext.Current.Request.Url.AbsolutePath;
        }

        public bool IsUserAuthenticated()
        {
            HttpContext context = HttpContext.Current;
            return context.Request.IsAuthenticated;
        }

        public void RedirectAfterPageLayoutChange()
        {
            HttpContext context = HttpContext.Current;
            // Writes a script instead of sending an HTTP redirect, so the alert shows before
            // navigation; the path is JavaScript-encoded so that a quote in it cannot end the
            // string literal.
            context.Response.Write(@"
    <script language=""javascript"" type=""text/javascript"">
        alert('You have just changed the page layout. Please refresh your browser in case it still displays the previous page layout.');
        document.location.href='" + HttpUtility.JavaScriptStringEncode(GetAbsolutePath()) + @"';
    </script>
");
        }
    }
}
