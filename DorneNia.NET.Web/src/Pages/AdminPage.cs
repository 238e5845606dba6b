/*
 * Calls the site service's CheckIfAdmin on every load, after base.OnLoad. Its return value, if
 * any, is ignored, so any effect on the request comes from the call itself. Pages deriving from
 * this class inherit the check.
 */
using System;
using Microsoft.SharePoint.WebControls;
using DorneNia.NET.Web.UserControls;
using DorneNia.NET.Services;
using System.Web.UI.WebControls;
using System.Web.UI;
using DorneNia.NET.Repositories;

namespace DorneNia.NET.Web.Pages
{
    public class AdminPage : LayoutsPageBase
    {
        #region Variables and Members

        private ISiteService siteService;

        #endregion Variables and Members

        #region Override Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            siteService = ServicesFactory.GetSiteService();
            siteService.CheckIfAdmin();
        }

        #endregion Override Methods
    }
}
