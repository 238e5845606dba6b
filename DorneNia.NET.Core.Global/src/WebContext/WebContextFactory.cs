/*
 * Hands out a new HttpWebContext on each call, typed as IWebContext.
 */
using System.Web;
using System.Windows.Forms;
using System.Web.UI.HtmlControls;

namespace DorneNia.NET.Core.Global.WebContext
{
    public class WebContextFactory
    {
        public static IWebContext GetWebContext()
        {
            return new HttpWebContext();
        }
    }
}
