/*
 * Reads and writes SharePoint publishing data: it finds a web's "Pages" list, turns its items into
 * PublishingPageEntity objects, creates page files and subsites, and lists page layouts, master
 * pages and content types from the root web's galleries. Methods without a web argument work on
 * SPContext.Current.Web, so they need a SharePoint request context. The page readers instead open
 * their own SPSite and SPWeb from an absolute URL and dispose them when done. Both page readers
 * find the list through GetPagesLibrary and build every entity through SetPageDetails, which maps
 * item columns onto the entity.
 */
namespace DorneNia.NET.Repositories
{
    #region namespaces
    using System;
    using System.Collections.Generic;
    using Microsoft.SharePoint;
    using Core.Global;
    #endregion

    /// <summary>
    /// Default implementation of the ISiteRepository
    /// </summary>
    internal class DefaultSiteRepository : ISiteRepository
    {
        #region public
        /// <summary>
        /// Gets the Pages library
        /// </summary>
        /// <returns></returns>
        public SPList GetPagesLibrary()
        {
            SPWeb currentWeb = this.GetCurrentWeb();
            return this.GetPagesLibrary(currentWeb);
        }

        /// <summary>
        /// Gets the Pages library
        /// </summary>
        /// <param name="currentWeb"></param>
        /// <returns></returns>
        public SPList GetPagesLibrary(SPWeb currentWeb)
        {
            SPList library = null;
            // Scans the web's lists in order and keeps the first whose title is exactly "Pages", a
            // case-sensitive match; returns null when no list has that title, and both readers in
            // this class check for null before querying.
            foreach (SPList list in currentWeb.Lists)
            {
                if (list.Title == "Pages")
                {
                    library = list;
                    break;
                }
            }

            return library;
        }

        /// <summary>
        /// Gets the current web according to the request URL
        /// </summary>
        /// <returns></returns>
        public SPWeb GetCurrentWeb()
        {
            // SPContext.Current is set only while a SharePoint request is being served; the
            // returned web belongs to that context, and no method here disposes it.
            return SPContext.Current.Web;
        }

        /// <summary>
        /// Gets a single Publishing Page given an absolute URL
        /// </summary>
        /// <param name="absoluteUrl"></param>
        /// <param name="defaultPage"></param>
        /// <returns></returns>
        public PublishingPageEntity GetPublishingPage(string absoluteUrl, bool defaultPage)
        {
            PublishingPageEntity publishingPageEntity = null;

            // The web is resolved from the full page URL, and both objects are disposed when the
            // method leaves; null is returned when the web has no Pages list or no item matches.
            using (SPSite parentSite = new SPSite(absoluteUrl))
            {
                using (SPWeb parentWeb = parentSite.OpenWeb())
                {
                    SPList library = this.GetPagesLibrary(parentWeb);
                    if (library != null)
                    {
                        // Only the last URL segment is used: for a URL ending in /Pages/Home.aspx,
                        // pageName is "Home.aspx" and the query compares FileLeafRef with
                        // "home.aspx"; the value is XML-escaped so characters such as & or <
                        // cannot break the CAML.
                        char[] splitter = { '/' };
                        string[] splitted = absoluteUrl.Split(splitter);
                        SPQuery query = new SPQuery();
                        string pageName = splitted[splitted.Length - 1];

                        if (!defaultPage)
                        {
                            query.Query = @"
                        <Where>
                            <Eq>
                                <FieldRef Name='FileLeafRef'/>
                                <Value Type='Text'>" + System.Security.SecurityElement.Escape(pageName.ToLower()) + @"</Value>
                            </Eq>
                        </Where>";
                        }
                        else
                        {
                            // For the default page the file name is ignored and the query selects
                            // items whose welcome-page flag is true.
                            query.Query = @"
                            <Where>
                                <Eq>
                                    <FieldRef Name='DorneNiaNETWelcomePage'/>
                                    <Value Type='Boolean'>1</Value>
                                </Eq>
                            </Where>
                        ";
                        }

                        // Each match overwrites the entity, so when several items match, the last
                        // one returned by the query wins.
                        foreach (SPListItem item in library.GetItems(query))
                        {
                            this.SetPageDetails(parentWeb, item, ref publishingPageEntity);
                        }

                    }
                }
            }
            return publishingPageEntity;
        }

        public void CreatePublishingPage(PublishingPageEntity page)
        {
            // Adds the page file to the Pages folder of the request's web, named after page.Url
            // plus ".aspx", so a Url of "about" yields "about.aspx".
            SPWeb webCurrentSite = this.GetCurrentWeb();
            SPWeb parentWeb = webCurrentSite.ParentWeb;
            SPFolder pagesFolder = webCurrentSite.GetFolder("Pages");
            SPFileCollection listFiles = pagesFolder.Files;
            // A one-byte placeholder body is written; the false argument keeps an existing file
            // with the same name from being overwritten.
            byte[] content = new byte[1];
            SPFile pageFile = listFiles.Add(page.Url + ".aspx", content, false);
            // All columns are set on the file's list item and saved with one Update call;
            // ContentType and PageLayout must be non-null because their Id is read, and the page
            // order always starts at 0.
            pageFile.Item["Title"] = page.Title;
            pageFile.Item["ContentType"] = page.ContentType.Id;
            pageFile.Item["DorneNiaNETPageLayout"] = page.PageLayout.Id;
            pageFile.Item["DorneNiaNETWelcomePage"] = page.WelcomePage;
            pageFile.Item["DorneNiaNETEnabled"] = page.Enabled;
            pageFile.Item["DorneNiaNETVisible"] = page.Visible;
            pageFile.Item["DorneNiaNETMetaDescription"] = page.MetaDescription;
            pageFile.Item["DorneNiaNETMetaKeywords"] = page.MetaKeywords;
            pageFile.Item["DorneNiaNETNeverExpired"] = page.NeverExpired;
            pageFile.Item["DorneNiaNETAlwaysPublished"] = page.AlwaysPublished;
            pageFile.Item["DorneNiaNETPublishingStartDate"] = page.PublishingStartDate;
            pageFile.Item["DorneNiaNETPublishingEndDate"] = page.PublishingEndDate;
            pageFile.Item["DorneNiaNETPageOrder"] = 0;
            pageFile.Item.Update();
        }

        public SPWeb CreateSite(SPWeb parentWeb, string templateName, string urlName, string title, string description)
        {
            // Adds the subsite under parentWeb with 1033 as the language id, the given template,
            // permissions inherited from the parent and no conversion of an existing folder; the
            // returned SPWeb is handed to the caller.
            SPWeb newSite = parentWeb.Webs.Add(urlName, title, description, 1033, templateName, false, false);
            // Unsafe updates are allowed only around the property save and are switched off again
            // before the web is returned.
            newSite.AllowUnsafeUpdates = true;
            newSite.Properties.Update();
            newSite.AllowUnsafeUpdates = false;
            return newSite;
        }

        public List<BaseIdValueEntity> GetPageLayouts()
        {
            List<BaseIdValueEntity> layouts = new List<BaseIdValueEntity>();
            SPWeb webCurrentSite = this.GetCurrentWeb();
            SPWeb rootWebSite = webCurrentSite.Site.RootWeb;
            SPList masterPageGallery = rootWebSite.Lists["Master Page Gallery"];
            // Walks every folder of the root web's Master Page Gallery and queries it recursively,
            // keeping items whose Name contains ".aspx" in any letter case.
            foreach (SPListItem folder in masterPageGallery.Folders)
            {
                string folderUrl = rootWebSite.Url + "/_catalogs/masterpage/" + folder.Name;
                SPFolder fl = rootWebSite.GetFolder(folderUrl);
                SPQuery query = new SPQuery();
                query.ViewAttributes = @"Scope='Recursive'";
                query.Folder = fl;
                //get a collection of list items
                SPListItemCollection items = masterPageGallery.GetItems(query);
                //loop through all of the list & folder items in the list
                foreach (SPListItem item in items)
                {
                    if (item["Name"].ToString().ToLower().Contains(".aspx"))
                    {
                        BaseIdValueEntity baseObject = BaseIdValueEntity.CreateBaseIdValueEntity();
                        // Id is the layout path and Value a display label: folder "en-us" and item
                        // "Article.aspx" give Id "/_catalogs/masterpage/en-us/Article.aspx" and
                        // Value "en-us - Article.aspx".
                        baseObject.Id = "/_catalogs/masterpage/" + folder.Name + "/" + item.Name;
                        baseObject.Value = folder.Name + " - " + item.Name;
                        layouts.Add(baseObject);
                    }
                }
            }

            return layouts;
        }

        public List<BaseIdValueEntity> GetPublishingContentTypes()
        {
            SPWeb webCurrentSite = this.GetCurrentWeb();
            SPWeb rootWebSite = webCurrentSite.Site.RootWeb;
            List<BaseIdValueEntity> contentTypes = new List<BaseIdValueEntity>();

            foreach (SPContentType ct in rootWebSite.ContentTypes)
            {
                // Keeps the default publishing content type and its direct children only, compared
                // by name, so grandchildren are not matched; Id and Value both hold the name.
                if (ct.Name == Constants.DefaultContentType || ct.Parent.Name == Constants.DefaultContentType)
                {
                    BaseIdValueEntity baseObject = BaseIdValueEntity.CreateBaseIdValueEntity();
                    baseObject.Value = ct.Name;
                    baseObject.Id = ct.Name;
                    contentTypes.Add(baseObject);
                }
            }

            return contentTypes;
        }

        public List<BaseIdValueEntity> GetMasterPages()
        {
            List<BaseIdValueEntity> masterPages = new List<BaseIdValueEntity>();
            // The first entry has an empty Id and stands for leaving the master page unchanged;
            // every later Id is "/" plus the item's URL, for example
            // "/_catalogs/masterpage/custom.master".
            masterPages.Add(BaseIdValueEntity.CreateBaseIdValueEntity("*Leave as is*", string.Empty));
            SPWeb currentWeb = this.GetCurrentWeb();
            SPSite currentSite = currentWeb.Site;
            // The root web belongs to the context's site, so it is not disposed here.
            SPWeb rootSite = currentSite.RootWeb;
            SPList masterPageGallery = rootSite.Lists["Master Page Gallery"];
            foreach (SPListItem item in masterPageGallery.Items)
            {
                // Matching on ".master" ignores letter case because the name is lowered first.
                if (item.Name.ToLower().Contains(".master"))
                {
                    masterPages.Add(BaseIdValueEntity.CreateBaseIdValueEntity(item.Name, "/" + item.Url));
                }
            }

            return masterPages;
        }

        public List<PublishingPageEntity> GetPublishingPages(string absoluteUrl)
        {
            // Without forceLoad, only enabled, visible pages inside their publishing window are
            // returned.
            return this.GetPublishingPages(absoluteUrl, false);
        }

        public List<PublishingPageEntity> GetPublishingPages(string absoluteUrl, bool forceLoad)
        {
            List<PublishingPageEntity> publishingPages = new List<PublishingPageEntity>();

            using (SPSite parentSite = new SPSite(absoluteUrl))
            {
                using (SPWeb parentWeb = parentSite.OpenWeb())
                {
                    SPList library = this.GetPagesLibrary(parentWeb);
                    // A web without a Pages library has no pages to list.
                    if (library == null) return publishingPages;
                    SPQuery query = new SPQuery();

                    // The normal query returns items whose enabled and visible flags are both
                    // true, sorted by page order.
                    if (!forceLoad)
                    {
                        query.Query = @"
<OrderBy>
    <FieldRef Name='DorneNiaNETPageOrder'/>
</OrderBy>
<Where>
    <And>
        <Eq><FieldRef Name='DorneNiaNETEnabled'/><Value Type='Boolean'>1</Value></Eq>
        <Eq><FieldRef Name='DorneNiaNETVisible'/><Value Type='Boolean'>1</Value></Eq>
    </And>
</Where>
";
                    }
                    else
                    {
                        // forceLoad drops every filter, including the date check below, and only
                        // sorts by page order.
                        query.Query = @"
<OrderBy>
    <FieldRef Name='DorneNiaNETPageOrder'/>
</OrderBy>
";
                    }

                    foreach (SPListItem item in library.GetItems(query))
                    {
                        PublishingPageEntity newPage = null;
                        // SetPageDetails replaces the null reference with a fresh entity, so each
                        // item gets its own object.
                        this.SetPageDetails(parentWeb, item, ref newPage);

                        bool publishingPage = true;
                        // Date window check, as for a single page: a page not always published is
                        // dropped while its start date is still ahead, and a page that can expire
                        // once its end date has passed. Times compare against local DateTime.Now.
                        if (!forceLoad)
                        {
                            if (!newPage.AlwaysPublished)
                            {
                                if (newPage.PublishingStartDate > DateTime.Now)
                                    publishingPage = false;
                            }
                            if (!newPage.NeverExpired)
                            {
                                if (newPage.PublishingEndDate < DateTime.Now)
                                    publishingPage = false;
                            }
                        }

                        if (publishingPage)
                            publishingPages.Add(newPage);
                    }
                }
            }

            return publishingPages;
        }


        /// <summary>
        /// Sets the page details from a publishing page
        /// </summary>
        /// <param name="parentWeb"></param>
        /// <param name="page"></param>
        /// <param name="publishingPage"></param>
        private void SetPageDetails(SPWeb parentWeb, SPListItem page, ref PublishingPageEntity publishingPage)
        {
            // Always creates a new entity and assigns it through ref, discarding whatever the
            // caller passed in.
            publishingPage = PublishingPageEntity.CreatePublishingPageEntity();
            // Versions[0] is the item's most recent version, so Version holds the current label.
            if (page.Versions.Count > 0)
                publishingPage.Version = page.Versions[0].VersionLabel;

            // A check-out takes priority over the file level; otherwise only Draft and Published
            // set a status, and any other level leaves PageStatus as created.
            if (page.File.CheckedOutBy != null)
            {
                publishingPage.PageStatus.CheckedOutTo = UserEntity.CreateUserEntity();
                publishingPage.PageStatus.CheckedOutTo.CorrespondingSharepointUser = page.File.CheckedOutBy;
                publishingPage.PageStatus.CheckedOutTo.Username = page.File.CheckedOutBy.LoginName;
                publishingPage.PageStatus.PageCurrentStatusString = "Checked out to " + page.File.CheckedOutBy.Name;
                publishingPage.PageStatus.PageCurrentStatus = PageCurrentStatus.CheckedOut;
            }
            else
            {
                switch (page.File.Level)
                {
                    case SPFileLevel.Draft:
                        publishingPage.PageStatus.PageCurrentStatusString = "Draft";
                        publishingPage.PageStatus.PageCurrentStatus = PageCurrentStatus.Draft;
                        break;
                    case SPFileLevel.Published:
                        publishingPage.PageStatus.PageCurrentStatusString = "Published";
                        publishingPage.PageStatus.PageCurrentStatus = PageCurrentStatus.Published;
                        break;
                }
            }

            // Columns are read by display name and unboxed directly, so each boolean and date
            // column must hold a value; an empty one makes the cast throw.
            publishingPage.AlwaysPublished = (bool)page["Always Published"];
            publishingPage.ContentType = BaseIdValueEntity.CreateBaseIdValueEntity();
            publishingPage.ContentType.Value = (string)page["ContentType"];
            publishingPage.Enabled = (bool)page["Enabled"];
            publishingPage.Id = page.ID.ToString();
            publishingPage.MetaDescription = (string)page["Meta Description"];
            publishingPage.MetaKeywords = (string)page["Meta Keywords"];
            publishingPage.NeverExpired = (bool)page["Never Expired"];
            publishingPage.PageLayout = BaseIdValueEntity.CreateBaseIdValueEntity();
            publishingPage.PageLayout.Id = (string)page["Page Layout"];
            publishingPage.PublishingEndDate = (DateTime)page["Publishing End Date"];
            publishingPage.PublishingStartDate = (DateTime)page["Publishing Start Date"];
            publishingPage.Title = page.Title;
            // Url joins the web URL with the item's web-relative URL, for example
            // "Pages/home.aspx".
            publishingPage.Url = parentWeb.Url + "/" + page.Url;
            publishingPage.Visible = (bool)page["Visible"];
            publishingPage.WelcomePage = (bool)page["Welcome Page"];
            // Page Order is parsed from its text, so it must read as a whole number such as "3"; a
            // value like "3.5" makes int.Parse throw.
            publishingPage.PageOrder = int.Parse(page["Page Order"].ToString());
            // The list item itself is kept on the entity for later use.
            publishingPage.CorrespondingListItem = page;
        }

        public BaseIdValueEntity GetPublishingContentType(string id)
        {
            BaseIdValueEntity contentType = BaseIdValueEntity.CreateBaseIdValueEntity();
            SPWeb webCurrentSite = this.GetCurrentWeb();
            SPWeb rootWebSite = webCurrentSite.Site.RootWeb;
            // id must parse as an SPContentTypeId of a type defined on the root web; the returned
            // entity keeps the id as given and takes its display name from SharePoint.
            SPContentType ct = rootWebSite.ContentTypes[new SPContentTypeId(id)];
            contentType.Id = id;
            contentType.Value = ct.Name;
            return contentType;
        }

        #endregion
    }
}
