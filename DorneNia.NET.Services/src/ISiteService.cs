/*
 * Contract for site and publishing page queries; ServicesFactory returns DefaultSiteService as its
 * implementation.
 */
using DorneNia.NET.Repositories;
using Microsoft.SharePoint.WebControls;

namespace DorneNia.NET.Services
{
    public interface ISiteService
    {
        bool PublishingPageExists(string absolutePath);
        bool PublishingPageDirectoryExists();
        string GetPageLayoutContent(string absolutePath);
        void CheckIfAdmin();
        string GetPublishingFieldValue(string fieldName);
        BaseFieldControl GetPublishingFieldControl(string fieldName);
    }
}
