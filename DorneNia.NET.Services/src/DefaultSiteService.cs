/*
 * Answers questions about SharePoint publishing pages by passing lookups to a site controller and
 * a site repository, both obtained from their factories in the constructor. It also reads page
 * layout markup from the site collection's Master Page Gallery with elevated rights. The page's
 * own list item names the layout file to read, so GetPageLayoutContent needs an existing page;
 * PublishingPageExists can check for one first.
 */
using DorneNia.NET.Core;
using DorneNia.NET.Repositories;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.IO;

namespace DorneNia.NET.Services
{
    public class DefaultSiteService: ISiteService
    {
        private ISiteRepository siteRepository;
        private ISiteController siteController;

        public DefaultSiteService()
        {
            siteRepository = RepositoriesFactory.GetSiteRepository();
            siteController = ControllerFactory.GetSiteController();
        }

        /// <summary>
        /// The page counts as existing only when the controller returns something other than null
        /// for the path.
        /// </summary>
        public bool PublishingPageExists(string absolutePath)
        {
            var page = siteController.GetPublishingPage(absolutePath);

            if (page == null) return false;
            
            return true;
        }

        public bool PublishingPageDirectoryExists()
        {
            var list = siteRepository.GetPagesLibrary();

            if (list == null) return false;

            return true;
        }

        public string GetPageLayoutContent(string absolutePath)
        {
            var targetPage = siteController.GetPublishingPage(absolutePath);
            // The layout file name comes from a field of the page's item, so a missing page or an
            // empty field throws here, before any elevated code runs.
            var pageLayoutFilename = targetPage.CorrespondingListItem["DorneNiaNETPageLayout"].ToString();

            var content = string.Empty;
            // The SPSite is opened inside the delegate so it carries the elevated identity;
            // objects taken from SPContext keep the caller's rights.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (var spSite = new SPSite(SPContext.Current.Web.Url))
                {
                    var spWeb = spSite.RootWeb;

                    // The name is resolved against the root web of the current site collection,
                    // not the current web. Only a file of the Master Page Gallery is read with
                    // these rights.
                    var pageLayout = spWeb.GetFile(pageLayoutFilename);
                    if (pageLayout.Item.ParentList.Title != "Master Page Gallery")
                        throw new FileNotFoundException("No page layout at " + pageLayoutFilename);
                    // The whole file is loaded into memory, and StreamReader decodes it as UTF-8
                    // unless a byte order mark says otherwise.
                    byte[] arrPageLayout = pageLayout.OpenBinary();
                    MemoryStream memStream = new MemoryStream(arrPageLayout);
                    StreamReader reader = new StreamReader(memStream);
                    content = reader.ReadToEnd();
                    reader.Close();
                    memStream.Close();

                    spWeb.Dispose();
                }
            });

            return content;
        }

        public void CheckIfAdmin()
        {
            var currentWeb = siteRepository.GetCurrentWeb();
            var title = currentWeb.Title;
        }

        public string GetPublishingFieldValue(string fieldName)
        {
            // Uses the controller's overload that takes no path; a null field value gives an empty
            // string instead of an exception.
            var targetPage = siteController.GetPublishingPage();

            var fieldValue = string.Empty;
            if (targetPage.CorrespondingListItem[fieldName] != null)
                fieldValue = targetPage.CorrespondingListItem[fieldName].ToString();

            return fieldValue;
        }

        public BaseFieldControl GetPublishingFieldControl(string fieldName)
        {
            var targetPage = siteController.GetPublishingPage();

            // Unlike GetPublishingFieldValue, this does not check the field first, so an unknown
            // field name fails in the field lookup.
            return targetPage.CorrespondingListItem.Fields[fieldName].FieldRenderingControl;
        }
    }
}
