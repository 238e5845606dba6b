// Stand-in for SharePoint's site collection, web, context and security classes: an in-memory
// farm that the example's seed and the tests fill. Not SharePoint's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Microsoft.SharePoint.Navigation;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Keeps site collections in a static in-memory list that SPSite.Add fills. Opening an SPSite
    /// by URL picks the listed collection whose root URL contains that URL, preferring the longest
    /// such root. OpenWeb then walks child webs down to the deepest one that contains the URL.
    /// </summary>
    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    public class SPSite : IDisposable
    {
        private static readonly List<SPSite> farm = new List<SPSite>();
        private readonly SPSite store;
        private readonly string requestedUrl;
        private SPWeb rootWeb;
        private SPUserCollection users;
        private SPUser systemAccount;

        /// <summary>
        /// Opens the site collection whose root URL starts the given URL.
        /// </summary>
        public SPSite(string requestedUrl)
        {
            this.requestedUrl = SPUrl.Trim(requestedUrl);
            lock (farm)
            {
                foreach (SPSite site in farm)
                    if (SPUrl.Contains(site.rootWeb.Url, this.requestedUrl) && (store == null || site.rootWeb.Url.Length > store.rootWeb.Url.Length))
                        store = site;
            }
            if (store == null) throw new System.IO.FileNotFoundException("No site collection holds " + requestedUrl);
        }

        private SPSite(string url, string title)
        {
            store = this;
            requestedUrl = SPUrl.Trim(url);
            users = new SPUserCollection();
            systemAccount = users.Add(@"SHAREPOINT\system", string.Empty, "System Account", string.Empty);
            systemAccount.IsSiteAdmin = true;
            rootWeb = new SPWeb(this, null, requestedUrl, title, string.Empty);
        }

        /// <summary>
        /// Stand-in only: creates (or replaces) the site collection at the URL.
        /// </summary>
        public static SPSite Add(string url, string title)
        {
            SPSite site = new SPSite(url, title);
            lock (farm)
            {
                farm.RemoveAll(s => string.Equals(s.rootWeb.Url, site.rootWeb.Url, StringComparison.OrdinalIgnoreCase));
                farm.Add(site);
            }
            return site;
        }

        public SPWeb RootWeb { get { return store.rootWeb; } }
        public SPUser SystemAccount { get { return store.systemAccount; } }
        internal SPUserCollection Users { get { return store.users; } }

        /// <summary>
        /// The deepest web whose URL starts the URL this site was opened with.
        /// </summary>
        public SPWeb OpenWeb()
        {
            SPWeb web = store.rootWeb;
            for (bool found = true; found; )
            {
                found = false;
                foreach (SPWeb child in web.Webs)
                    if (SPUrl.Contains(child.Url, requestedUrl)) { web = child; found = true; break; }
            }
            return web;
        }

        public void Dispose() { }
    }

    internal static class SPUrl
    {
        public static string Trim(string url)
        {
            int query = url.IndexOfAny(new[] { '?', '#' });
            return (query < 0 ? url : url.Substring(0, query)).TrimEnd('/');
        }

        /// <summary>
        /// True when the URL is the base or lies below it, compared case-insensitively.
        /// </summary>
        public static bool Contains(string baseUrl, string url)
        {
            return string.Equals(baseUrl, url, StringComparison.OrdinalIgnoreCase)
                || url.StartsWith(baseUrl + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly SPSite site;
        private readonly SPWeb parentWeb;

        internal SPWeb(SPSite site, SPWeb parentWeb, string url, string title, string description)
        {
            this.site = site;
            this.parentWeb = parentWeb;
            Url = url;
            Title = title;
            Description = description;
            Lists = new SPListCollection(this);
            Webs = new SPWebCollection(this);
            Properties = new SPPropertyBag();
            ContentTypes = new SPContentTypeCollection();
            Navigation = new SPNavigation();
        }

        public SPSite Site { get { return site; } }
        public SPWeb ParentWeb { get { return parentWeb; } }
        public string Url { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string MasterUrl { get; set; }
        public bool AllowUnsafeUpdates { get; set; }
        public SPListCollection Lists { get; private set; }
        public SPWebCollection Webs { get; private set; }
        public SPPropertyBag Properties { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPNavigation Navigation { get; private set; }
        public SPUserCollection AllUsers { get { return site.Users; } }

        /// <summary>
        /// The signed-in user of the current request, or null when anonymous.
        /// </summary>
        public SPUser CurrentUser
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.User == null || !context.User.Identity.IsAuthenticated) return null;
                return site.Users.Find(context.User.Identity.Name);
            }
        }

        /// <summary>
        /// Turns an absolute, server-relative or web-relative URL into a web-relative path.
        /// </summary>
        internal string ToWebRelative(string url)
        {
            string path = SPUrl.Trim(url);
            string serverRelative = new Uri(Url).AbsolutePath.TrimEnd('/');
            if (path.StartsWith(Url, StringComparison.OrdinalIgnoreCase)) path = path.Substring(Url.Length);
            else if (path.StartsWith("/") && path.StartsWith(serverRelative + "/", StringComparison.OrdinalIgnoreCase)) path = path.Substring(serverRelative.Length);
            return Uri.UnescapeDataString(path.Trim('/'));
        }

        public SPFolder GetFolder(string url)
        {
            string path = ToWebRelative(url);
            foreach (SPList list in Lists)
                if (SPUrl.Contains(list.RootFolderUrl, path)) return new SPFolder(list, path);
            throw new System.IO.FileNotFoundException("No folder at " + url);
        }

        public SPFile GetFile(string url)
        {
            SPListItem item = FindItem(ToWebRelative(url));
            if (item == null || item.File == null) throw new System.IO.FileNotFoundException("No file at " + url);
            return item.File;
        }

        internal SPListItem FindItem(string webRelativeUrl)
        {
            foreach (SPList list in Lists)
                foreach (SPListItem item in list.AllItems())
                    if (string.Equals(item.Url, webRelativeUrl, StringComparison.OrdinalIgnoreCase)) return item;
            return null;
        }

        /// <summary>
        /// Saves nothing in this stub, unlike SharePoint, where Update writes the web's changed
        /// properties to the content database; here a change takes effect as soon as a property is
        /// set.
        /// </summary>
        public void Update() { }

        public void Dispose() { }
    }

    public class SPWebCollection : IEnumerable<SPWeb>
    {
        private readonly SPWeb parentWeb;
        private readonly List<SPWeb> webs = new List<SPWeb>();

        internal SPWebCollection(SPWeb parentWeb) { this.parentWeb = parentWeb; }

        /// <summary>
        /// Only the URL, title and description are used; this stub ignores the LCID, template,
        /// unique-permission and convert arguments, which SharePoint applies.
        /// </summary>
        public SPWeb Add(string strWebUrl, string strTitle, string strDescription, uint nLCID, string strWebTemplate, bool useUniquePermissions, bool bConvertIfThere)
        {
            string url = parentWeb.Url + "/" + strWebUrl.Trim('/');
            foreach (SPWeb existing in webs)
                if (string.Equals(existing.Url, url, StringComparison.OrdinalIgnoreCase)) throw new SPException("A web already exists at " + url);
            SPWeb web = new SPWeb(parentWeb.Site, parentWeb, url, strTitle, strDescription);
            webs.Add(web);
            return web;
        }

        public IEnumerator<SPWeb> GetEnumerator() { return webs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPPropertyBag : StringDictionary
    {
        public void Update() { }
    }

    /// <summary>
    /// Built once per request from the request URL.
    /// </summary>
    public class SPContext
    {
        private SPContext(HttpContext context)
        {
            Web = new SPSite(context.Request.Url.AbsoluteUri).OpenWeb();
            ListItem = Web.FindItem(Web.ToWebRelative(context.Request.Url.AbsoluteUri));
            FormContext = new SPFormContext();
        }

        public static SPContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null) return null;
                SPContext current = (SPContext)context.Items[typeof(SPContext)];
                if (current == null) context.Items[typeof(SPContext)] = current = new SPContext(context);
                return current;
            }
        }

        public SPWeb Web { get; private set; }
        public SPListItem ListItem { get; private set; }
        public SPFormContext FormContext { get; private set; }
    }

    public class SPFormContext
    {
        private Microsoft.SharePoint.WebControls.SPControlMode formMode = Microsoft.SharePoint.WebControls.SPControlMode.Display;

        public Microsoft.SharePoint.WebControls.SPControlMode FormMode { get { return formMode; } }

        /// <summary>
        /// This stub ignores forceInit and only stores the mode.
        /// </summary>
        public void SetFormMode(Microsoft.SharePoint.WebControls.SPControlMode mode, bool forceInit)
        {
            formMode = mode;
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// This stub runs the delegate as the current user, whereas SharePoint runs it under the
        /// application pool identity with full control.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }
}
