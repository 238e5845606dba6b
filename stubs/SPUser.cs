// Stand-in for SharePoint's users and its sign-in: a request's Basic credentials name a user of
// the site collection (no password check). Not SharePoint's code.
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPUser
    {
        internal SPUser(string loginName, string name)
        {
            LoginName = loginName;
            Name = name;
        }

        public string LoginName { get; private set; }
        public string Name { get; private set; }
        public bool IsSiteAdmin { get; set; }

        /// <summary>
        /// Stand-in only: the rights this user holds on every item.
        /// </summary>
        public SPBasePermissions Permissions { get; set; }
    }

    public class SPUserCollection
    {
        private readonly List<SPUser> users = new List<SPUser>();

        public SPUser this[string loginName]
        {
            get
            {
                SPUser user = Find(loginName);
                if (user == null) throw new SPException("User cannot be found: " + loginName);
                return user;
            }
        }

        public SPUser Add(string loginName, string email, string name, string notes)
        {
            SPUser user = new SPUser(loginName, name);
            users.Add(user);
            return user;
        }

        internal SPUser Find(string loginName)
        {
            return users.Find(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Signs a request in as the user its Basic credentials name, when the site has that user, and
    /// answers an UnauthorizedAccessException that ends a request with a Basic challenge.
    /// </summary>
    public class SPBasicSignInModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            // A web's own address opens its welcome page, as SharePoint does for a publishing web.
            application.BeginRequest += delegate
            {
                string url = SPUrl.Trim(application.Context.Request.Url.AbsoluteUri);
                SPWeb web;
                try { web = new SPSite(url).OpenWeb(); }
                catch (System.IO.FileNotFoundException) { return; }
                if (string.Equals(web.Url, url, StringComparison.OrdinalIgnoreCase)) application.Context.Response.Redirect(web.Url + "/Pages/default.aspx");
            };
            application.AuthenticateRequest += delegate
            {
                HttpContext context = application.Context;
                string header = context.Request.Headers["Authorization"];
                if (header == null || !header.StartsWith("Basic ")) return;

                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
                string login = credentials.Split(':')[0];
                if (new SPSite(context.Request.Url.AbsoluteUri).Users.Find(login) != null)
                    context.User = new GenericPrincipal(new GenericIdentity(login, "Basic"), new string[0]);
            };
            // A request ended by a refused right asks for credentials, as SharePoint does.
            application.Error += delegate
            {
                HttpContext context = application.Context;
                if (!(context.Server.GetLastError().GetBaseException() is UnauthorizedAccessException)) return;
                context.ClearError();
                context.Response.Clear();
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"" + context.Request.Url.Host + "\"");
            };
        }

        public void Dispose() { }
    }
}
