/*
 * Adds nothing to AdminPage, so it carries only that page's admin check.
 */
using Microsoft.SharePoint.WebControls;
using DorneNia.NET.Web.Controls;

namespace DorneNia.NET.Web.Pages
{
    public class TestSiteMapProvider : AdminPage
    {

    }
}
