using Microsoft.SharePoint;
using System.Collections.Generic;


namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// Contract for publishing lookups on sites, pages, page layouts, content types and master
    /// pages.
    /// </summary>
    public interface ISiteRepository
    {
        /// <summary>
        /// returns the pages library
        /// </summary>
        /// <returns>SPList object</returns>
        SPList GetPagesLibrary();

        /// <summary>
        /// returns the pages library for the web passed in
        /// </summary>
        /// <param name="currentWeb">SPWeb holding the pages library</param>
        /// <returns>SPList</returns>
        SPList GetPagesLibrary(SPWeb currentWeb);

        /// <summary>
        /// Gets the current web that we are browsing
        /// </summary>
        /// <returns>SPWeb</returns>
        SPWeb GetCurrentWeb();

        /// <summary>
        /// Gets a publishing page entity for the given page Absolute URL.
        /// e.g http://site/pages/default.aspx
        /// </summary>
        /// <param name="absoluteUrl">Absolute url such as http://site/pages/default.aspx</param>
        /// <returns>Publishing page entity</returns>
        PublishingPageEntity GetPublishingPage(string absoluteUrl, bool defaultPage);

        /// <summary>
        ///Creates a publishing page
        /// </summary>
        /// <param name="page"></param>
        void CreatePublishingPage(PublishingPageEntity page);

        /// <summary>
        /// Creates a sharepoint site
        /// </summary>
        /// <param name="parentWeb">parent site</param>
        /// <param name="templateName">base template name</param>
        /// <param name="urlName">url name</param>
        /// <param name="title">title of site</param>
        /// <param name="description">description of site</param>
        /// <returns>newly created sharepoint site</returns>
        SPWeb CreateSite(SPWeb parentWeb, string templateName, string urlName, string title, string description);

        /// <summary>
        /// Gets a list of all page layouts
        /// </summary>
        /// <returns>List of BaseIdValueEntity</returns>
        List<BaseIdValueEntity> GetPageLayouts();

        /// <summary>
        /// Gets a list of all publishing content types as BaseIdValueEntity
        /// </summary>
        /// <returns>List of BaseIdValueEntity</returns>
        List<BaseIdValueEntity> GetPublishingContentTypes();

        /// <summary>
        /// Gets a page content type from the id
        /// </summary>
        /// <param name="id">id of content type</param>
        /// <returns>BaseIdValueEntity</returns>
        BaseIdValueEntity GetPublishingContentType(string id);

        /// <summary>
        /// Gets a list of all master pages for publishing sites
        /// </summary>
        /// <returns>List of master pages</returns>
        List<BaseIdValueEntity> GetMasterPages();

        /// <summary>
        /// Returns a list of the publishing pages for a sub site here
        /// </summary>
        /// <returns>List of publishing pages</returns>
        List<PublishingPageEntity> GetPublishingPages(string absoluteUrl);

        /// <summary>
        /// Returns a list of the publishing pages for a sub site here
        /// </summary>
        /// <returns>List of publishing pages</returns>
        List<PublishingPageEntity> GetPublishingPages(string absoluteUrl, bool forceLoad);
    }
}
