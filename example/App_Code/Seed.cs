// The example's seed: plays SharePoint's provisioning. It creates the content of the example site
// in the SharePoint stand-in (stubs/) and activates the project's two features. The tests seed
// their content with it too.
using System;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;
using DorneNia.NET.Repositories;
using DorneNia.NET.Web.FeatureReceivers;
using DorneNia.NET.Web.Site.FeatureReceivers;

/// <summary>
/// Run builds the whole site in one pass. AddPage and CreatePageAs are public, so content can also
/// be added later to a web that already has a Pages library.
/// </summary>
public static class Seed
{
    /// <summary>
    /// Run gives both the web property and MasterUrl this value. LayoutsUrl lies under the
    /// gallery's root folder "_catalogs/masterpage", so a "layouts" subfolder of masterPageFolder
    /// reaches that path through Upload's recursion.
    /// </summary>
    public const string MasterPageUrl = "/_catalogs/masterpage/default.master";
    public const string LayoutsUrl = "/_catalogs/masterpage/layouts/";

    /// <summary>
    /// Creates the site at siteUrl; the master page gallery gets the files of masterPageFolder.
    /// </summary>
    public static SPSite Run(string siteUrl, string masterPageFolder)
    {
        SPSite site = SPSite.Add(siteUrl, "DorneNia.NET");
        SPWeb root = site.RootWeb;
        // admin is a site admin, which DoesUserHavePermissions treats as holding every right.
        // editor may view, add, edit and delete items but not approve them. reader may only view,
        // so a CheckOut by reader throws UnauthorizedAccessException.
        root.AllUsers.Add("admin", "", "Site Admin", "").IsSiteAdmin = true;
        root.AllUsers.Add("editor", "", "Page Editor", "").Permissions = SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems;
        root.AllUsers.Add("reader", "", "Page Reader", "").Permissions = SPBasePermissions.ViewListItems;

        // Each content type's id extends its parent's, so parents must be created first. Item has
        // no parent and gets 0x01, and the article and download ids extend it in turn.
        SPContentType item = root.ContentTypes.Add(new SPContentType(null, root.ContentTypes, "Item"));
        SPContentType article = root.ContentTypes.Add(new SPContentType(item, root.ContentTypes, "DorneNia Article Page"));
        root.ContentTypes.Add(new SPContentType(article, root.ContentTypes, "DorneNia Download Page"));

        // Application Settings gets a Value text field besides the Title and ContentType fields
        // every list starts with.
        root.Lists.Add("Application Settings", "Lists/ApplicationSettings").Fields.Add("Value", "Value", SPFieldType.Text);
        // The gallery's URL, trimmed of slashes, is the leading folder of MasterPageUrl; Upload
        // fills its root folder.
        SPList gallery = root.Lists.Add("Master Page Gallery", "_catalogs/masterpage");
        Upload(gallery.RootFolder, masterPageFolder);
        root.Properties["MasterPageUrl"] = MasterPageUrl;
        root.MasterUrl = MasterPageUrl;

        // The news web must exist before it can get its own Pages library and pages below.
        SPWeb news = root.Webs.Add("news", "News", "News of the site", 1033, "BLANKINTERNET#0", false, false);
        root.Navigation.TopNavigationBar.AddAsLast(new SPNavigationNode("News", "/news", false));
        root.Navigation.TopNavigationBar.AddAsLast(new SPNavigationNode("DorneNia on the web", "http://www.example.com/", true));

        // One timestamp serves every page. future runs from 30 to 60 days ahead; expired started
        // 60 days ago and ended 30 days ago.
        DateTime now = DateTime.Now;
        // AddPage looks up the web's "Pages" folder, so the library has to be added to a web
        // before its first page.
        AddPagesLibrary(root);
        // The arguments are welcome, enabled, always, start, end and order. Only each web's
        // default page is a welcome page, disabled is the one page with enabled false, and future
        // and expired are the pages with always false.
        AddPage(root, "default", "Welcome", "Homepage", true, true, true, now, now, 0);
        AddPage(root, "download", "Download", "DownloadPage", false, true, true, now, now, 1);
        AddPage(root, "disabled", "Disabled page", "ArticlePage", false, false, true, now, now, 2);
        AddPage(root, "future", "Future page", "ArticlePage", false, true, false, now.AddDays(30), now.AddDays(60), 3);
        AddPage(root, "expired", "Expired page", "ArticlePage", false, true, false, now.AddDays(-60), now.AddDays(-30), 4);
        AddPagesLibrary(news);
        AddPage(news, "default", "News", "ArticlePage", true, true, true, now, now, 0);
        AddPage(news, "article", "An article", "ArticlePage", false, true, true, now, now, 1);

        // Each receiver gets a web as the feature's parent: the site receiver the root web, the
        // master page receiver the news web. Both run after all lists and pages exist.
        new SiteInitiationReceiver().FeatureActivated(new SPFeatureReceiverProperties(root));
        new MasterPageInitiationReceiver().FeatureActivated(new SPFeatureReceiverProperties(news));

        CreatePageAs("editor", root, "new-page", "A new page");
        return site;
    }

    private static void Upload(SPFolder folder, string path)
    {
        // Files.Add overwrites a file of the same name and leaves a new file checked out. CheckIn
        // must therefore come before Publish, which throws on a checked-out file. A new file goes
        // from 0.1 to 1.0.
        foreach (string file in Directory.GetFiles(path))
        {
            SPFile added = folder.Files.Add(Path.GetFileName(file), File.ReadAllBytes(file), true);
            added.CheckIn(string.Empty);
            added.Publish(string.Empty);
        }
        foreach (string directory in Directory.GetDirectories(path))
            Upload(folder.SubFolders.Add(Path.GetFileName(directory)), directory);
    }

    private static void AddPagesLibrary(SPWeb web)
    {
        // These internal names are the keys AddPage writes; AddPage stores Page Order as an int,
        // so ordering by it is numeric.
        SPFieldCollection fields = web.Lists.Add("Pages", "Pages").Fields;
        fields.Add("DorneNiaNETPageLayout", "Page Layout", SPFieldType.Text);
        fields.Add("DorneNiaNETWelcomePage", "Welcome Page", SPFieldType.Boolean);
        fields.Add("DorneNiaNETEnabled", "Enabled", SPFieldType.Boolean);
        fields.Add("DorneNiaNETVisible", "Visible", SPFieldType.Boolean);
        fields.Add("DorneNiaNETAlwaysPublished", "Always Published", SPFieldType.Boolean);
        fields.Add("DorneNiaNETNeverExpired", "Never Expired", SPFieldType.Boolean);
        fields.Add("DorneNiaNETPublishingStartDate", "Publishing Start Date", SPFieldType.DateTime);
        fields.Add("DorneNiaNETPublishingEndDate", "Publishing End Date", SPFieldType.DateTime);
        fields.Add("DorneNiaNETMetaKeywords", "Meta Keywords", SPFieldType.Text);
        fields.Add("DorneNiaNETMetaDescription", "Meta Description", SPFieldType.Note);
        fields.Add("DorneNiaNETPageOrder", "Page Order", SPFieldType.Integer);
    }

    /// <summary>
    /// A published page of the web's Pages library.
    /// </summary>
    public static SPFile AddPage(SPWeb web, string name, string title, string layout, bool welcome, bool enabled, bool always,
        DateTime start, DateTime end, int order)
    {
        // The file's content is the title as UTF-8 bytes. overwrite is false, so adding a name
        // already in the library throws SPException.
        SPFile file = web.GetFolder("Pages").Files.Add(name + ".aspx", Encoding.UTF8.GetBytes(title), false);
        SPListItem page = file.Item;
        page["Title"] = title;
        page["ContentType"] = "DorneNia Article Page";
        // For example, layout "Homepage" is stored as
        // "/_catalogs/masterpage/layouts/Homepage.aspx".
        page["DorneNiaNETPageLayout"] = LayoutsUrl + layout + ".aspx";
        page["DorneNiaNETWelcomePage"] = welcome;
        page["DorneNiaNETEnabled"] = enabled;
        page["DorneNiaNETVisible"] = true;
        // One flag sets both AlwaysPublished and NeverExpired, so the two are equal on every page
        // AddPage creates.
        page["DorneNiaNETAlwaysPublished"] = always;
        page["DorneNiaNETNeverExpired"] = always;
        page["DorneNiaNETPublishingStartDate"] = start;
        page["DorneNiaNETPublishingEndDate"] = end;
        page["DorneNiaNETMetaKeywords"] = name;
        // Title "Welcome" gives "The welcome of the example site."
        page["DorneNiaNETMetaDescription"] = "The " + title.ToLower() + " of the example site.";
        page["DorneNiaNETPageOrder"] = order;
        // Update moves the values set above from the item into its stored record. CheckIn and
        // Publish only change the file's state, so without Update the values would be lost.
        page.Update();
        file.CheckIn(string.Empty);
        file.Publish(string.Empty);
        return file;
    }

    /// <summary>
    /// Creates a page through the project's CreatePublishingPage, as the given user would.
    /// </summary>
    public static void CreatePageAs(string login, SPWeb web, string name, string title)
    {
        // The context is swapped for one whose request URL is the web's Pages folder and whose
        // user is the login with no roles. The finally block restores the previous context even
        // when CreatePublishingPage throws.
        HttpContext previous = HttpContext.Current;
        HttpContext.Current = new HttpContext(new HttpRequest(string.Empty, web.Url + "/Pages/", string.Empty), new HttpResponse(TextWriter.Null));
        HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(login, "Basic"), new string[0]);
        try
        {
            PublishingPageEntity page = PublishingPageEntity.CreatePublishingPageEntity();
            page.Url = name;
            page.Title = title;
            page.ContentType = BaseIdValueEntity.CreateBaseIdValueEntity("DorneNia Article Page", "DorneNia Article Page");
            // The layout value is the full gallery URL, the same form AddPage stores.
            page.PageLayout = BaseIdValueEntity.CreateBaseIdValueEntity("ArticlePage", LayoutsUrl + "ArticlePage.aspx");
            page.AlwaysPublished = true;
            page.NeverExpired = true;
            RepositoriesFactory.GetSiteRepository().CreatePublishingPage(page);
        }
        finally
        {
            HttpContext.Current = previous;
        }
    }
}
