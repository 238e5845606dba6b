/*
 * Checks the running example site over HTTP as an anonymous Browser, with other logins where a
 * test needs them. It covers page routing, availability, the view and download counters, the
 * feature-added counters, the inherited master page, field values, the site map and resource text.
 * The "site" collection keeps these tests from running in parallel with the editing tests; Count
 * reads a counter from the last body fetched.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace DorneNia.NET.Tests
{
    /// <summary>
    /// Over HTTP against the example site: pages, availability, counters, features, field values,
    /// the site map and resource text.
    /// </summary>
    [Collection("site")]
    public class SiteJobTests
    {
        /// <summary>
        /// A new anonymous session for each test instance.
        /// </summary>
        private readonly Browser visitor = new Browser(null);

        [Fact]
        public void Publishing_pages_open_through_their_layouts_and_other_paths_pass_by()
        {
            Assert.Contains("<div id=\"Homepage\">", visitor.Get("/Pages/default.aspx"));
            Assert.Contains("<div id=\"masterHeader\">", visitor.Body);
            // Path case does not matter, and a query string is ignored.
            Assert.Contains("<div id=\"ArticlePage\">", visitor.Get("/news/pages/ARTICLE.aspx"));
            Assert.Contains("<div id=\"ArticlePage\">", visitor.Get("/news/Pages/article.aspx?q=a%20b"));

            visitor.Get("/_catalogs/masterpage/default.master");
            // Gallery files and control templates are forbidden to visitors.
            Assert.Equal(HttpStatusCode.Forbidden, visitor.Status);
            visitor.Get("/_controltemplates/PageEditingToolbar.ascx");
            Assert.Equal(HttpStatusCode.Forbidden, visitor.Status);
            visitor.Get("/Pages/missing.aspx");
            Assert.Equal(HttpStatusCode.NotFound, visitor.Status);
            visitor.Get("/robots.txt");
            Assert.Equal(HttpStatusCode.NotFound, visitor.Status);
            visitor.Get("/news/");
            // A site folder redirects to its default page.
            Assert.Equal(Browser.Site + "/news/Pages/default.aspx", visitor.Location);
        }

        [Theory]
        [InlineData("disabled", "This page is not enabled.")]
        [InlineData("future", "This page is not yet published.")]
        [InlineData("expired", "This page is expired.")]
        public void An_unavailable_page_is_refused_with_its_message_and_opens_for_the_admin(string name, string message)
        {
            Assert.Contains(message, visitor.Get("/Pages/" + name + ".aspx"));
            Assert.Contains(message, new Browser("reader").Get("/Pages/" + name + ".aspx"));
            Assert.Contains("<div id=\"ArticlePage\">", new Browser("admin").Get("/Pages/" + name + ".aspx"));
        }

        [Fact]
        public void Views_and_downloads_are_counted()
        {
            // The first Count visits the default page; the downloads count is read from that same
            // body without another visit.
            int views = Count("Page views"), downloads = Count("Downloads", false);
            Assert.Equal(views + 1, Count("Page views"));
            Assert.Contains("your download has been counted", visitor.Get("/Pages/download.aspx"));
            // From the baseline read: the second Count visit adds one, the download page adds one
            // and this visit adds one, for a total of +3, so the download page also counts as a
            // view.
            Assert.Equal(views + 3, Count("Page views"));
            // Read from the default page body fetched by the Count just above.
            Assert.Equal(downloads + 1, Count("Downloads", false));
        }

        [Fact]
        public void The_site_feature_gave_the_site_its_counters()
        {
            Assert.Matches("Page views: [0-9]+</p>", visitor.Get("/Pages/default.aspx"));
            Assert.Matches("Downloads: [0-9]+</p>", visitor.Body);
        }

        [Fact]
        public void The_sub_site_carries_the_master_page_of_its_parent()
        {
            Assert.Contains("<div id=\"masterHeader\">", visitor.Get("/news/Pages/article.aspx"));
        }

        [Fact]
        public void A_field_viewer_shows_the_stored_value()
        {
            Assert.Contains("<h1>An article</h1>", visitor.Get("/news/Pages/article.aspx"));
            Assert.Contains("<p>The an article of the example site.</p>", visitor.Body);
        }

        [Fact]
        public void The_site_map_lists_sites_pages_and_links_once_in_order()
        {
            // The new page is left out: the editing test may delete it before the provider is built.
            string map = visitor.Get("/_layouts/TestSiteMapProvider.aspx");
            // Each match captures the link's URL together with its text, ending at the closing
            // tag, in page order.
            Assert.Equal(new[] { Browser.Site + "\">DorneNia.NET", Browser.Site + "/news\">News", Browser.Site + "/news/Pages/article.aspx\">An article",
                "http://www.example.com/\">DorneNia on the web", Browser.Site + "/Pages/download.aspx\">Download" },
                Regex.Matches(map, "_txt\"[^>]*href=\"([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value).Where(l => !l.Contains("new-page")));
        }

        [Fact]
        public void A_resource_literal_shows_its_text()
        {
            Assert.Contains("<p>An article of the DorneNia.NET site.</p>", visitor.Get("/news/Pages/article.aspx"));
        }

        private int Count(string label, bool visit = true)
        {
            if (visit) visitor.Get("/Pages/default.aspx");
            // The label must be on the page; the first number after it is returned.
            return int.Parse(Regex.Match(visitor.Body, label + ": ([0-9]+)").Groups[1].Value);
        }
    }
}
