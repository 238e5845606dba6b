/*
 * Pins the rules beneath the library's jobs, in-process on a new seeded site per test instance. It
 * covers page availability and its start-date edge, which pages a listing drops, where a layout
 * may be read from, how navigation treats a site that lists itself, CAML escaping of setting keys
 * and page names, and the form of the absolute URI. Each test calls Library.Open before it fetches
 * from a factory, as the library tests do.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using DorneNia.NET.Core;
using DorneNia.NET.Core.Exceptions;
using DorneNia.NET.Core.Global;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;
using DorneNia.NET.Repositories;
using DorneNia.NET.Services;
using DorneNia.NET.Web.Controls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;
using Xunit;

namespace DorneNia.NET.Tests
{
    /// <summary>
    /// The rules the library jobs rest on.
    /// </summary>
    public class RuleTests
    {
        private readonly SPSite site = Library.NewSite();
        private string Url { get { return site.RootWeb.Url; } }

        [Theory]
        [InlineData("disabled", "This page is not enabled.")]
        [InlineData("future", "This page is not yet published.")]
        [InlineData("expired", "This page is expired.")]
        public void An_unavailable_page_is_refused_to_visitors_and_plain_users_but_not_to_admins(string name, string message)
        {
            string url = Url + "/Pages/" + name + ".aspx";
            // Both an anonymous visitor and a plain editor are refused.
            foreach (string login in new[] { null, "editor" })
            {
                Library.Open(url, login);
                Exception refused = Assert.Throws<PageNotAvailableException>(() => ControllerFactory.GetSiteController().GetPublishingPage(url));
                // The message is the reason followed by " Happened at: " and more text.
                Assert.StartsWith(message + " Happened at: ", refused.Message);
            }

            Library.Open(url, "admin");
            // The admin gets the page; its MetaKeywords holds the seeded name, which identifies
            // which page came back.
            Assert.Equal(name, ControllerFactory.GetSiteController().GetPublishingPage(url).MetaKeywords);
        }

        [Fact]
        public void A_page_whose_start_date_is_now_is_published()
        {
            // The start date is DateTime.Now at creation, so it is already past when the page is
            // opened, and the page counts as published.
            Seed.AddPage(site.RootWeb, "now", "Now", "ArticlePage", false, true, false, DateTime.Now, DateTime.Now.AddDays(1), 9);
            Library.Open(Url + "/Pages/now.aspx", null);
            Assert.Equal("Now", ControllerFactory.GetSiteController().GetPublishingPage().Title);
        }

        [Fact]
        public void Listing_drops_disabled_hidden_future_and_expired_pages_unless_forced()
        {
            SPListItem hidden = Seed.AddPage(site.RootWeb, "hidden", "Hidden", "ArticlePage", false, true, true, DateTime.Now, DateTime.Now, 9).Item;
            // The page is made hidden through its Visible field after it is created.
            hidden["Visible"] = false;
            hidden.Update();
            Library.Open(Url + "/Pages/default.aspx", null);
            ISiteRepository repository = RepositoriesFactory.GetSiteRepository();

            Assert.Equal(new[] { "default.aspx", "download.aspx", "new-page.aspx" },
                repository.GetPublishingPages(Url, false).Select(p => p.CorrespondingListItem.Name).OrderBy(n => n));
            // Forced listing returns every page in this order, hidden and unavailable ones
            // included.
            Assert.Equal(new[] { "default.aspx", "new-page.aspx", "download.aspx", "disabled.aspx", "future.aspx", "expired.aspx", "hidden.aspx" },
                repository.GetPublishingPages(Url, true).Select(p => p.CorrespondingListItem.Name));
        }

        [Fact]
        public void A_page_layout_is_read_from_the_master_page_gallery_only()
        {
            SPListItem download = site.RootWeb.GetFile(Url + "/Pages/download.aspx").Item;
            // The layout field points to a page outside the master page gallery.
            download["DorneNiaNETPageLayout"] = "/Pages/default.aspx";
            download.Update();
            Library.Open(Url + "/Pages/download.aspx", "editor");
            // The lower-case "pages" URL still finds the page, and reading the layout throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => ServicesFactory.GetSiteService().GetPageLayoutContent(Url + "/pages/download.aspx"));
        }

        [Fact]
        public void A_sub_site_listing_itself_is_not_descended_again_and_the_site_map_root_has_no_parent()
        {
            // The news web's top bar gets a node linking to news itself.
            new SPSite(Url + "/news").OpenWeb().Navigation.TopNavigationBar.AddAsLast(new SPNavigationNode("News", "/news", false));
            Library.Open(Url + "/news/Pages/article.aspx", null);
            NavigationItemEntity news = RepositoriesFactory.GetNavigationRepository().GetFullNavigationItems().ChildNavigationItems[0];
            // News shows up among its own children with no children below it, so the tree is not
            // descended into it again.
            Assert.Equal(new[] { "News:0", "An article:0" }, news.ChildNavigationItems.Select(i => i.Title + ":" + i.ChildNavigationItems.Count));

            SiteMapProvider provider = new SiteMapProvider();
            provider.Initialize("siteMap", new NameValueCollection());
            Assert.Null(provider.RootNode.ParentNode);
            // A sub-site's parent node is the root node itself.
            Assert.Same(provider.RootNode, provider.FindSiteMapNode(Url + "/news").ParentNode);
        }

        [Fact]
        public void Setting_keys_and_page_names_are_escaped_in_caml()
        {
            Library.Open(Url + "/Pages/default.aspx", "admin");
            IConfigurationSettingsReader settings = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
            foreach (string key in new[] { "a<b", "a&b", "ab" }) settings.AddSettingValue(key, "old");
            settings.UpdateSettingValue("a<b", "new");
            // "A&B" updates the "a&b" key, so key matching ignores case; "ab" keeps "old".
            settings.UpdateSettingValue("A&B", "newer");
            settings.InitSettings();
            Assert.Equal(new[] { "new", "newer", "old" }, new[] { "a<b", "a&b", "ab" }.Select(settings.GetSettingValue));

            Seed.AddPage(site.RootWeb, "Q&A<1>", "Questions", "ArticlePage", false, true, true, DateTime.Now, DateTime.Now, 9);
            // A page name with & < > is found by URL.
            Assert.Equal("Questions", ControllerFactory.GetSiteController().GetPublishingPage(Url + "/Pages/Q&A<1>.aspx").Title);
        }

        [Fact]
        public void The_absolute_uri_is_lower_case_without_query_and_with_spaces()
        {
            Library.Open("http://Site.Test/Pages/My%20Page.aspx?Mode=Edit", null);
            // GetAbsoluteUri lower-cases the URL, drops the query and decodes %20 to a space.
            Assert.Equal("http://site.test/pages/my page.aspx", Functions.GetAbsoluteUri());
        }
    }
}
