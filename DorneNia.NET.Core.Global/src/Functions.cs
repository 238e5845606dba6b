using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Windows.Forms;

namespace DorneNia.NET.Core.Global
{
    public class Functions
    {
        /// <summary>
        /// Lower-cases the URL, decodes %20 to a space and strips the query string.
        /// </summary>
        public static string GetAbsoluteUri()
        {
            HttpContext context = HttpContext.Current;
            string result = context.Request.Url.AbsoluteUri.ToLower();
            string query = context.Request.Url.Query;

            // This is necessary to get the canonical absolute path. JavaScript needs it to compare
            // URLs in order to deside if to pop up CheckOut/Edit/Approve or not.
            result = result.Replace("%20", " ");

            // The query is removed with a text replace, so the same text elsewhere in the URL is
            // removed too. For example, "/a?x" becomes "/a".
            if (query != string.Empty)
                result = result.ToLower().Replace(query.ToLower().Replace("%20", " "), string.Empty);

            return result;
        }
    }
}
