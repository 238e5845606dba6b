/*
 * Drives the running example site over HTTP through Browser sessions, one per login, posting the
 * toolbar's form fields. The page goes through check-out, check-in, publish, undo and delete, and
 * the test also checks who is refused the toolbar. The "site" collection stops these tests running
 * in parallel with the other HTTP tests on the same site, and every test that checks a page out
 * ends by undoing the check-out or deleting the page. EnterEditMode and ShowButtonsOutsideEditMode
 * wrap the request sequences that several tests repeat.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace DorneNia.NET.Tests
{
    /// <summary>
    /// Over HTTP: editing a page through the toolbar, and the branches it rests on.
    /// </summary>
    [Collection("site")]
    public class PageEditingTests
    {
        /// <summary>
        /// Prefix of the toolbar controls' posted names; a control id and, for a button, "=caption"
        /// are appended.
        /// </summary>
        private const string Toolbar = "ctl00$PlaceHolderMain$pageEditingToolbar$";
        /// <summary>
        /// Query that opens a page in design mode; both the GET and the postback of edit mode use
        /// it.
        /// </summary>
        private const string Edit = "?DisplayMode=Design&PageView=Shared";

        [Fact]
        public void An_editor_edits_checks_in_publishes_undoes_and_deletes_a_new_page()
        {
            Browser editor = new Browser("editor");
            string page = "/Pages/new-page.aspx";
            editor.Get(page);
            // The first request is redirected to the same page with PageView=Shared, and the test
            // checks this before following it.
            Assert.Equal(page + "?PageView=Shared", editor.Location);
            Assert.Contains("This page has just been created", editor.Get(page + "?PageView=Shared"));
            Assert.Contains("Version: 0.1", editor.Body);
            // The new page is checked out to the editor; the toolbar's buttons are brought up
            // before checking in.
            ShowButtonsOutsideEditMode(editor, page);
            editor.PostBack(page + "?PageView=Shared", Toolbar + "btnCheckin=Check in");
            Assert.Contains("<h1>A new page</h1>", editor.Get(page));
            Assert.Contains("Status: Draft", editor.Body);

            EnterEditMode(editor, page);
            // Start is tomorrow unless tomorrow falls in the next month, in which case it is
            // yesterday, so the day stays in the calendar's shown month. On the last day of a
            // month, for example, AddDays(1).Month differs and start is the day before.
            DateTime today = DateTime.Today, start = today.AddDays(today.AddDays(1).Month == today.Month ? 1 : -1);
            // The Calendar control posts a day as its day count from the base date used here; this
            // is how that argument appears in the day link's rendered script.
            string startDay = "calPublishing Start Date','" + (start - new DateTime(2000, 1, 1)).Days + "'";
            // Selecting the date is its own event postback, sent before the fields are saved.
            editor.PostBack(page + Edit, "__EVENTTARGET=" + Toolbar + "calPublishing Start Date", "__EVENTARGUMENT=" + (start - new DateTime(2000, 1, 1)).Days);
            // The visible checkbox is posted by name with no value; the title change and the
            // check-in go in the same post.
            editor.PostBack(page + Edit, "ctl00$PlaceHolderMain$fcTitle$value=Edited page", Toolbar + "fcDorneNiaNETVisible$value", Toolbar + "btnCheckin=Check in");
            // Check-in redirects to the page URL without a query.
            Assert.Equal(page, editor.Location);
            Assert.Contains("<h1>Edited page</h1>", editor.Get(page));
            Assert.Contains("Status: Draft", editor.Body);
            // The site map does not show the draft's new title.
            Assert.DoesNotContain("Edited page", editor.Get("/_layouts/TestSiteMapProvider.aspx"));
            EnterEditMode(editor, page);
            // The selected day's cell, rendered with the Silver and White style, links to the
            // chosen day, so the start date was kept through the check-in.
            Assert.Matches("Silver;color:White;[^>]*><a href=\"javascript:__doPostBack\\('[^']*" + startDay, editor.Body);

            ShowButtonsOutsideEditMode(editor, page);
            editor.PostBack(page + "?PageView=Shared", Toolbar + "btnPublish=Publish");
            Assert.Contains("<h1>Edited page</h1>", editor.Get(page));
            Assert.Contains("Status: Published", editor.Body);
            // Publishing raises the version to 1.0.
            Assert.Contains("Version: 1.0", editor.Body);

            EnterEditMode(editor, page);
            Assert.Contains("value=\"Edited page\" name=\"ctl00$PlaceHolderMain$fcTitle$value\"", editor.Get(page + Edit));
            // Undoing the check-out discards the title posted with it, as the next check shows.
            editor.PostBack(page + Edit, "ctl00$PlaceHolderMain$fcTitle$value=Not kept", Toolbar + "btnUndoCheckout=Undo check-out");
            Assert.Contains("<h1>Edited page</h1>", editor.Get(page));
            Assert.Contains("Status: Published", editor.Body);

            EnterEditMode(editor, page);
            editor.PostBack(page + Edit, Toolbar + "btnDelete=Delete");
            // Delete redirects to the root, which in turn redirects to the root default page.
            Assert.Equal("/", editor.Location);
            editor.Get("/");
            Assert.Equal(Browser.Site + "/Pages/default.aspx", editor.Location);
            editor.Get(page);
            // Afterwards the deleted page is no longer served with 200.
            Assert.NotEqual(HttpStatusCode.OK, editor.Status);
        }

        [Fact]
        public void Visitors_and_readers_get_no_buttons_nor_does_an_editor_on_a_page_checked_out_to_another()
        {
            string page = "/news/Pages/default.aspx";
            Browser visitor = new Browser(null), reader = new Browser("reader");
            // An anonymous visitor's page carries no toolbar markup at all.
            Assert.DoesNotContain("pageEditingToolbar", visitor.Get(page + "?PageView=Shared"));
            foreach (Browser refused in new[] { visitor, reader })
            {
                refused.Get("/Pages/download.aspx" + Edit);
                // Design mode answers visitors and readers with 401 and a Basic challenge.
                Assert.Equal(HttpStatusCode.Unauthorized, refused.Status);
                Assert.StartsWith("Basic", refused.Challenge);
            }
            Assert.Contains("Status: Published", reader.Get("/Pages/download.aspx?PageView=Shared"));
            Assert.Contains("Version: 1.0", reader.Body);
            // The reader sees the status and version but no Check in button.
            Assert.DoesNotContain("value=\"Check in\"", reader.Body);

            Browser admin = new Browser("admin");
            EnterEditMode(admin, page);
            Assert.Contains("Status: Checked out to Site Admin", new Browser("editor").Get(page + "?PageView=Shared"));
            // While the admin holds the check-out, the editor sees who holds it but gets no Check
            // in button.
            Assert.DoesNotContain("value=\"Check in\"", new Browser("editor").Body);
            // Undone so the page is free again for the other tests in the collection.
            admin.PostBack(page + Edit, Toolbar + "btnUndoCheckout=Undo check-out");
        }

        [Fact]
        public void A_hidden_toolbar_stays_hidden_in_the_session_while_the_page_is_checked_out()
        {
            string page = "/news/Pages/default.aspx";
            Browser editor = new Browser("editor");
            EnterEditMode(editor, page);
            // The hide toggle is an event postback with no button value.
            editor.PostBack(page + Edit, "__EVENTTARGET=" + Toolbar + "btnHideToolbar");
            Assert.DoesNotContain("Status:", editor.Body);
            Assert.DoesNotContain("Status:", editor.Get(page + "?PageView=Shared"));
            // A new Browser for the same login still sees the status, so the hidden state lives in
            // the first browser's session, not in the page.
            Assert.Contains("Status: ", new Browser("editor").Get(page + "?PageView=Shared"));

            editor.PostBack(page + "?PageView=Shared", "__EVENTTARGET=" + Toolbar + "btnHideToolbar");
            // A second toggle brings the toolbar back while the page is still checked out.
            Assert.Contains("Status: Checked out to Page Editor", editor.Get(page + "?PageView=Shared"));
            editor.PostBack(page + "?PageView=Shared", Toolbar + "btnUndoCheckout=Undo check-out");
        }

        [Fact]
        public void Another_page_layout_on_check_in_answers_with_the_layout_change_script()
        {
            string page = "/news/Pages/default.aspx";
            Browser editor = new Browser("editor");
            EnterEditMode(editor, page);
            // A different layout posted together with the check-in makes the response an alert and
            // a script that redirects to the page without its query.
            editor.PostBack(page + Edit, Toolbar + "fcDorneNiaNETPageLayout$value=/_catalogs/masterpage/layouts/homepage.aspx", Toolbar + "btnCheckin=Check in");
            Assert.Contains("alert('You have just changed the page layout.", editor.Body);
            Assert.Contains("document.location.href='" + page + "';", editor.Body);
        }

        /// <summary>
        /// Hides and shows the toolbar of a page checked out to the editor: its buttons, in browse mode.
        /// </summary>
        private static void ShowButtonsOutsideEditMode(Browser editor, string page)
        {
            editor.Get(page + "?PageView=Shared");
            // The first toggle hides the toolbar and the second shows it again, so the method ends
            // with the buttons showing in browse mode.
            editor.PostBack(page + "?PageView=Shared", "__EVENTTARGET=" + Toolbar + "btnHideToolbar");
            editor.PostBack(page + "?PageView=Shared", "__EVENTTARGET=" + Toolbar + "btnHideToolbar");
            Assert.Contains("value=\"Publish\"", editor.Body);
        }

        /// <summary>
        /// Follows the Edit link: check-out, first-checkout reload, and the edit-mode postback.
        /// </summary>
        private static void EnterEditMode(Browser editor, string page)
        {
            editor.Get(page + Edit);
            // The first Edit request may answer 302 after checking the page out; that redirect is
            // followed once.
            if (editor.Status == HttpStatusCode.Found) editor.Get(page + Edit);
            // Edit mode first renders an empty __doPostBack call, so the postback below is what
            // finishes entering edit mode.
            Assert.Contains("__doPostBack('', '')", editor.Body);
            editor.PostBack(page + Edit);
            Assert.Contains("value=\"Check in\"", editor.Body);
        }
    }
}
