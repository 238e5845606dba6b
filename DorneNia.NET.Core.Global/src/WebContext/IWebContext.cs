/*
 * Contract for redirecting, reading the request path and checking whether the current user is
 * authenticated.
 */
namespace DorneNia.NET.Core.Global.WebContext
{
    public interface IWebContext
    {
        void Redirect();
        void Redirect(string url);
        void RedirectAbsolutePath();
        void RedirectAfterPageLayoutChange();
        string GetAbsolutePath();
        bool IsUserAuthenticated();
    }
}
