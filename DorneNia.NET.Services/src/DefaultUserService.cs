/*
 * Reports whether the current user is authenticated and may edit, using a web context for
 * authentication and the SharePoint list item of the current request for permissions.
 */
using DorneNia.NET.Core.Global.WebContext;
using DorneNia.NET.Repositories;
using Microsoft.SharePoint;

namespace DorneNia.NET.Services
{
    public class DefaultUserService : IUserService
    {
        private IUserRepository userRepository;
        private IWebContext webContext;

        public DefaultUserService()
        {
            userRepository = RepositoriesFactory.GetUserRepository();
            webContext = WebContextFactory.GetWebContext();
        }

        public bool IsAuthenticated()
        {
            return webContext.IsUserAuthenticated();
        }

        public bool HasWriteAccess()
        {
            // Authentication is checked first, so an anonymous request returns false without
            // asking SharePoint for item permissions.
            if (!IsAuthenticated()) return false;

            if (!SPContext.Current.ListItem.DoesUserHavePermissions(SPBasePermissions.EditListItems)) return false;

            return true;
        }
    }
}
