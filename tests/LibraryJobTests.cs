/*
 * Drives the library in-process against a seeded site, one new site per test instance. Each test
 * first calls Library.Open with a page URL and a login, where null means an anonymous visitor, and
 * only then takes controllers, repositories, services or stores from their factories and asserts
 * on what comes back. A repository taken once still answers for the user of each later
 * Library.Open, so a test can switch users without fetching the repository again. Settings, pages,
 * new pages and sites, catalogues, rights, navigation, the session store and the web context each
 * get one test.
 */
using System;
using System.Linq;
using DorneNia.NET.Core;
using DorneNia.NET.Core.Exceptions;
using DorneNia.NET.Core.Global;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;
using DorneNia.NET.Core.Global.ObjectPersistenceStorage;
using DorneNia.NET.Core.Global.WebContext;
using DorneNia.NET.Repositories;
using DorneNia.NET.Services;
using Microsoft.SharePoint;
using Xunit;

namespace DorneNia.NET.Tests
{
    /// <summary>
    /// The library as a caller uses it, on a seeded site: settings, pages, new pages and sites,
    /// catalogues, users and rights, navigation, the session store and the web context.
    /// </summary>
    public class LibraryJobTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so every test gets its own site from
        /// Library.NewSite, and settings or pages one test adds are never seen by another test in
        /// this class.
        /// </summary>
        private readonly SPSite site = Library.NewSite();
        /// <summary>
        /// Read again on every use; page URLs throughout are built by appending to it.
        /// </summary>
        private string Url { get { return site.RootWeb.Url; } }

        [Fact]
        public void Settings_are_added_read_and_updated()
        {
            // The settings reader is fetched only after this call, so it works inside this admin
            // request.
            Library.Open(Url + "/Pages/default.aspx", "admin");
            IConfigurationSettingsReader settings = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
            settings.AddSettingValue("Theme", "dark");
            // Added under the news web's URL, yet it is read back below by key alone from a
            // root-web request.
            settings.AddSettingValue(Url + "/news", "Language", "en");
            // The reads below come after InitSettings, so they see what the two adds stored.
            settings.InitSettings();
            Assert.Equal("dark", settings.GetSettingValue("Theme"));
            Assert.Equal("en", settings.GetSettingValue("Language"));
            // This key is never added in this test, yet it reads "0", so the seeded site already
            // holds it.
            Assert.Equal("0", settings.GetSettingValue("NoOfPageViews"));

            settings.UpdateSettingValue("Theme", "light");
            // The updated value is readable at once, without calling InitSettings.
            Assert.Equal("light", settings.GetSettingValue("Theme"));
            Library.Open(Url + "/Pages/default.aspx", null);
            // After reopening as an anonymous visitor and reloading, the value is still "light",
            // so the update was stored in the site and not only in the reader instance.
            settings.InitSettings();
            Assert.Equal("light", settings.GetSettingValue("Theme"));
            // A key that was never added yields the empty string rather than null.
            Assert.Equal(string.Empty, settings.GetSettingValue("Missing"));
        }

        [Fact]
        public void Pages_are_looked_up_and_listed()
        {
            // The request names the page as Download.aspx with a query, while the entity below has
            // the lower-case seeded URL and no query, so lookup ignores both the query and letter
            // case.
            Library.Open(Url + "/Pages/Download.aspx?x=1", null);
            ISiteController controller = ControllerFactory.GetSiteController();
            PublishingPageEntity current = controller.GetPublishingPage();
            Assert.Equal("Download", current.Title);
            Assert.Equal(Url + "/Pages/download.aspx", current.Url);
            // A layout's Id is its full URL under the seeded layouts folder.
            Assert.Equal(Seed.LayoutsUrl + "DownloadPage.aspx", current.PageLayout.Id);
            Assert.Equal(PageCurrentStatus.Published, current.PageStatus.PageCurrentStatus);
            Assert.Equal("1.0", current.Version);
            Assert.Equal("Welcome", controller.GetDefaultPublishingPage().Title);
            // A page in the news sub-site is found from a request opened at the root web.
            Assert.Equal("An article", controller.GetPublishingPage(Url + "/news/Pages/article.aspx").Title);
            // With false as the second argument, a missing page yields null.
            Assert.Null(controller.GetPublishingPage(Url + "/Pages/missing.aspx", false));

            // The controller lists two pages of the current web, while the repository below counts
            // three for the same URL, so the two listings filter differently.
            Assert.Equal(new[] { "default.aspx", "download.aspx" },
                controller.GetPublishingPages().Select(p => p.CorrespondingListItem.Name));
            Assert.Equal(3, RepositoriesFactory.GetSiteRepository().GetPublishingPages(Url).Count);
        }

        [Fact]
        public void A_created_page_is_found_with_its_fields_and_a_created_site_opens()
        {
            // The page is created by "editor", so after creation it is checked out to that user at
            // version 0.1, as asserted below.
            Seed.CreatePageAs("editor", site.RootWeb, "created", "Created page");
            Library.Open(Url + "/Pages/created.aspx", "editor");
            PublishingPageEntity page = ControllerFactory.GetSiteController().GetPublishingPage();
            Assert.Equal("Created page", page.Title);
            Assert.Equal(Seed.LayoutsUrl + "ArticlePage.aspx", page.PageLayout.Id);
            Assert.Equal("DorneNia Article Page", page.ContentType.Value);
            Assert.Equal(PageCurrentStatus.CheckedOut, page.PageStatus.PageCurrentStatus);
            Assert.Equal("editor", page.PageStatus.CheckedOutTo.Username);
            Assert.Equal("0.1", page.Version);
            // Creating a page under a name that already exists throws SPException.
            Assert.Throws<SPException>(() => Seed.CreatePageAs("editor", site.RootWeb, "created", "Again"));

            ISiteRepository repository = RepositoriesFactory.GetSiteRepository();
            // New blank sub-site under the root web at the "events" segment.
            SPWeb events = repository.CreateSite(site.RootWeb, "BLANKINTERNET#0", "events", "Events", "What is on");
            Assert.Equal(Url + "/events", events.Url);
            // A deeper URL in different letter case opens the very same SPWeb instance.
            Assert.Same(events, new SPSite(Url + "/EVENTS/Pages/x.aspx").OpenWeb());
            Assert.Same(site.RootWeb, events.ParentWeb);
            // A freshly created site has no publishing pages.
            Assert.Empty(repository.GetPublishingPages(events.Url));
        }

        [Fact]
        public void Catalogues_list_layouts_content_types_and_master_pages()
        {
            Library.Open(Url + "/news/Pages/article.aspx", null);
            ISiteRepository repository = RepositoriesFactory.GetSiteRepository();
            // Sorted before comparing, so the repository's order is not part of this check.
            Assert.Equal(new[] { "layouts - ArticlePage.aspx", "layouts - DownloadPage.aspx", "layouts - Homepage.aspx" },
                repository.GetPageLayouts().Select(l => l.Value).OrderBy(v => v));
            Assert.Contains(repository.GetPageLayouts(), l => l.Id == Seed.LayoutsUrl + "Homepage.aspx");

            // The content type entity's Id holds the name, not the SPContentTypeId.
            Assert.Equal(new[] { "DorneNia Article Page", "DorneNia Download Page" }, repository.GetPublishingContentTypes().Select(c => c.Id));
            SPContentType article = site.RootWeb.ContentTypes.First(c => c.Name == "DorneNia Article Page");
            Assert.Equal("DorneNia Article Page", repository.GetPublishingContentType(article.Id.ToString()).Value);
            // Lookup takes the id string shown above; passing a plain name throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => repository.GetPublishingContentType("Article"));

            // Each entry is joined as "Value|Id". The first is a "*Leave as is*" choice with an
            // empty Id; default.master follows with its URL.
            Assert.Equal(new[] { "*Leave as is*|", "default.master|" + Seed.MasterPageUrl },
                repository.GetMasterPages().Select(m => m.Value + "|" + m.Id));
        }

        [Fact]
        public void Users_and_rights_come_from_the_signed_in_user()
        {
            Library.Open(Url + "/Pages/default.aspx", "admin");
            IUserRepository users = RepositoriesFactory.GetUserRepository();
            UserEntity admin = users.GetCurrentUser();
            Assert.True(admin.IsAdmin && admin.IsApprover && admin.IsContributor);
            // GetUser takes the login name and returns the display name.
            Assert.Equal("Page Editor", users.GetUser("editor").Name);
            Assert.True(users.GetSystemAccount().IsSiteAdmin);
            Assert.True(ServicesFactory.GetUserService().HasWriteAccess());

            Library.Open(Url + "/Pages/default.aspx", "editor");
            UserEntity editor = users.GetCurrentUser();
            // The editor has none of the three flags, yet HasWriteAccess below is still true, so
            // write access does not come from these flags alone.
            Assert.False(editor.IsAdmin || editor.IsApprover || editor.IsContributor);
            Assert.True(ServicesFactory.GetUserService().HasWriteAccess());

            Library.Open(Url + "/Pages/default.aspx", "reader");
            Assert.True(ServicesFactory.GetUserService().IsAuthenticated());
            // The reader is signed in but has no write access.
            Assert.False(ServicesFactory.GetUserService().HasWriteAccess());

            Library.Open(Url + "/Pages/default.aspx", null);
            // With no login there is no current user, and both checks below are false.
            Assert.Null(users.GetCurrentUser());
            Assert.False(ServicesFactory.GetUserService().IsAuthenticated());
            Assert.False(ServicesFactory.GetUserService().HasWriteAccess());
        }

        [Fact]
        public void The_navigation_tree_holds_sites_pages_and_links()
        {
            Library.Open(Url + "/news/Pages/article.aspx", null);
            INavigationRepository navigation = RepositoriesFactory.GetNavigationRepository();
            NavigationItemEntity root = navigation.GetFullNavigationItems();
            // The root item is the root web.
            Assert.Equal(Url, navigation.GetRootNavigationItem().Url);
            // Children of the root appear in this order: the sub-site first, then the external
            // link, then the pages.
            Assert.Equal(new[] { "News:Site", "DorneNia on the web:External", "A new page:Page", "Download:Page" },
                root.ChildNavigationItems.Select(i => i.Title + ":" + i.NavigationItemType));
            NavigationItemEntity news = root.ChildNavigationItems[0];
            Assert.Equal(Url + "/news", news.Url);
            Assert.Equal(new[] { Url + "/news/Pages/article.aspx" }, news.ChildNavigationItems.Select(i => i.Url));
            // A child links back to the very same parent instance.
            Assert.Same(news, news.ChildNavigationItems[0].ParentNavigationItem);

            // GetNavigationItems starts at the current web, which is news for this request, not at
            // the root.
            NavigationItemEntity current = navigation.GetNavigationItems();
            Assert.Equal("News", current.Title);
            Assert.Equal(new[] { "An article" }, current.ChildNavigationItems.Select(i => i.Title));
        }

        [Fact]
        public void The_session_store_and_web_context_serve_the_request()
        {
            // The returned HttpContext is kept so the response written further down can be read.
            // The URL has an apostrophe and an encoded space to test escaping.
            System.Web.HttpContext context = Library.Open(Url + "/Pages/Editor's%20Page.aspx?View=1", "editor");
            IObjectPersistenceStorage storage = ObjectPersistenceStorageFactory.GetObjectPersistenceStorage();
            storage.SetInStorage("key", 1);
            // UpdateInStorage replaces the value set just above, as the read of 2 shows.
            storage.UpdateInStorage("key", 2);
            storage.UpdateInStorage("other", 3);
            Assert.Equal(2, storage.GetFromStorage("key"));
            storage.RemoveFromStorage("key");
            Assert.False(storage.ContainsInStorage("key"));
            // A removed key reads as null.
            Assert.Null(storage.GetFromStorage("key"));
            storage.ClearStorage();
            // ClearStorage removes every entry, here also the one added only through
            // UpdateInStorage.
            Assert.False(storage.ContainsInStorage("other"));

            IWebContext web = WebContextFactory.GetWebContext();
            Assert.True(web.IsUserAuthenticated());
            // The path keeps its percent-encoding and drops the query.
            Assert.Equal("/Pages/Editor's%20Page.aspx", web.GetAbsolutePath());
            web.RedirectAfterPageLayoutChange();
            Assert.Contains("document.location.href='/Pages/Editor\\u0027s%20Page.aspx';", context.Response.Output.ToString());
        }
    }
}
