/*
 * Acts as a web part page base that picks its master page and puts pages into edit form mode.
 * OnPreInit, the stage where MasterPageFile can still be set, creates the repositories and reads
 * the current web's MasterPageUrl property. OnLoad then reads the web part manager's display mode:
 * any mode other than Browse switches the form to Edit. Design mode also checks the page out, and
 * on the first checkout it writes a flag into the web properties and redirects. PageEditingToolbar
 * later reads and clears that flag.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using DorneNia.NET.Repositories;
using DorneNia.NET.Core;
using DorneNia.NET.Services;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;
using DorneNia.NET.Core.Global.WebContext;

namespace DorneNia.NET.Web.Pages
{
    public class BaseWebPartPage : WebPartPage
    {
        #region Variables and Members

        private ISiteRepository siteRepository;
        private ISiteController siteController;
        private IUserRepository userRepository;
        private IConfigurationSettingsReader configurationSettingsReader;
        private IWebContext webContext;
        
        #endregion Variables and Members

        #region Override Methods

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            siteRepository = RepositoriesFactory.GetSiteRepository();
            siteController = ControllerFactory.GetSiteController();
            userRepository = RepositoriesFactory.GetUserRepository();
            configurationSettingsReader = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
            webContext = WebContextFactory.GetWebContext();
            
            SPWeb currentWeb = siteRepository.GetCurrentWeb();

            // Without the property, the master page named by the page itself is kept.
            if (currentWeb.Properties["MasterPageUrl"] != null)
                this.MasterPageFile = currentWeb.Properties["MasterPageUrl"];

            // Settings are initialised during pre-init, so they are ready before any later page
            // stage reads them.
            configurationSettingsReader.InitSettings();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            WebPartManager wpManager = WebPartManager.GetCurrentWebPartManager(this.Page);

            // Every non-Browse request sets Edit form mode, so FieldViewer controls on the page
            // build their edit controls instead of plain text.
            if (wpManager.DisplayMode.Name != "Browse")
            {              
                SetFormModeToEdit();
                if (wpManager.DisplayMode.Name == "Design") CheckoutCurrentPage();
            }
        }

        private void AutoCheckoutPage()
        {
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();
            UserEntity currentUser = userRepository.GetCurrentUser();

            if (publishingPage.PageStatus.PageCurrentStatus == PageCurrentStatus.CheckedOut)
            {
                if (publishingPage.PageStatus.CheckedOutTo.Username == currentUser.Username)
                {
                    SPContext.Current.FormContext.SetFormMode(SPControlMode.Edit, true);
                }
            }
        }
        #endregion Override Methods

        #region Private Methods

        private void SetFormModeToEdit()
        {
            SPContext.Current.FormContext.SetFormMode(SPControlMode.Edit, true);
        }

        /// <summary>
        /// Checks the page out on every Design request. The web property keyed by the page ID is
        /// written only when absent: it is set to "1" and followed by a redirect. A later Design
        /// request for the same page does not redirect again until PageEditingToolbar removes the
        /// entry.
        /// </summary>
        private void CheckoutCurrentPage()
        {
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();

            // When there is no publishing page, null comes back here and nothing happens.
            if (publishingPage != null)
            {
                siteController.Checkout(publishingPage);

                SPWeb currentWeb = siteRepository.GetCurrentWeb();
                if (currentWeb.Properties[publishingPage.Id] == null)
                {
                    currentWeb.Properties[publishingPage.Id] = "1";
                    currentWeb.Properties.Update();

                    webContext.Redirect();
                }
            }
        }
        
        #endregion Private Methods
    }
}
