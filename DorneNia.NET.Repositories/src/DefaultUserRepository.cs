namespace DorneNia.NET.Repositories
{
    #region namespaces
    using System.Security.Principal;

    using Microsoft.SharePoint;
    #endregion

    /// <summary>
    /// Default implementation of the IUserRepository
    /// </summary>
    public class DefaultUserRepository : IUserRepository
    {
        #region private
        /// <summary>
        /// An instance of the ISiteRepository required to get the current SPWeb
        /// </summary>
        private ISiteRepository siteRepository;
        #endregion

        #region public
        /// <summary>
        /// Constructor of DefaultUserRepository
        /// </summary>
        public DefaultUserRepository()
        {
            // The site repository is taken from the factory once per instance, so every lookup
            // here works against the web of the current request context.
            this.siteRepository = RepositoriesFactory.GetSiteRepository();
        }

        /// <summary>
        /// Get the current logged in user to Sharepoint
        /// </summary>
        /// <returns></returns>
        public UserEntity GetCurrentUser()
        {
            UserEntity user = null;
            SPWeb webCurrentSite = this.siteRepository.GetCurrentWeb();
            SPUser currentUser = webCurrentSite.CurrentUser;

            // CurrentUser is null for anonymous requests; the method then returns null rather than
            // an empty entity, so callers must check for null.
            if (currentUser != null)
            {
                user = UserEntity.CreateUserEntity();
                user.Username = currentUser.LoginName;

                // Only site administrators get rights flags; any other signed-in user keeps all
                // three flags false.
                if (currentUser.IsSiteAdmin)
                {
                    user.IsAdmin = true;
                    user.IsApprover = true;
                    user.IsContributor = true;
                }
            }

            return user;
        }

        public SPUser GetUser(string username)
        {
            SPWeb webCurrentSite = this.siteRepository.GetCurrentWeb();
            // Looks the user up by login name among all users known to the current web.
            return webCurrentSite.AllUsers[username];
        }

        public SPUser GetSystemAccount()
        {
            SPWeb webCurrentSite = this.siteRepository.GetCurrentWeb();
            // The system account comes from the site collection, not from the current web.
            return webCurrentSite.Site.SystemAccount;
        }
        #endregion
    }
}
