/*
 * Plain data holders used by the repositories, each built only through a static factory because
 * its constructors are private, plus a factory that hands out repository implementations.
 * BaseIdValueEntity pairs a stored id with display text and serves for content types, page layouts
 * and master pages. PageStatusEntity and UserEntity carry a page's check-out and status details
 * and a user's roles. Fields start at their defaults: null references, false flags and the zero
 * value of PageCurrentStatus.
 */
namespace DorneNia.NET.Repositories
{
    using Microsoft.SharePoint;

    /// <summary>
    /// Base object getter/setter to be used in this library
    /// </summary>
    public class BaseIdValueEntity
    {
        #region private
        private string id;
        private string value;
        #endregion

        #region constructors
        private BaseIdValueEntity() { }
        /// <summary>
        /// The argument order is title then value, and title becomes Value while value becomes Id:
        /// ("*Leave as is*", "") gives Value "*Leave as is*" and an empty Id.
        /// </summary>
        private BaseIdValueEntity(string title, string value)
        {
            this.id = value;
            this.value = title;
        }
        #endregion

        #region public
        /// <summary>
        /// The id value
        /// </summary>
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// The displayed value
        /// </summary>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Returns an entity with both properties null, for callers that set Id and Value
        /// afterwards.
        /// </summary>
        public static BaseIdValueEntity CreateBaseIdValueEntity()
        {
            return new BaseIdValueEntity();
        }

        public static BaseIdValueEntity CreateBaseIdValueEntity(string title, string value)
        {
            return new BaseIdValueEntity(title, value);
        }



        #endregion
    }

    /// <summary>
    /// PageStatus getter/setter to be used in this library
    /// </summary>
    public class PageStatusEntity
    {
        #region private
        /// <summary>
        /// CheckedOutTo stays null unless SetPageDetails finds the page checked out.
        /// </summary>
        private UserEntity checkedOutTo;
        private string pageCurrentStatusString;
        private PageCurrentStatus pageCurrentStatus;
        #endregion

        #region constructors
        private PageStatusEntity() { }
        #endregion

        #region public
        public UserEntity CheckedOutTo
        {
            get { return this.checkedOutTo; }
            set { this.checkedOutTo = value; }
        }

        public string PageCurrentStatusString
        {
            get { return this.pageCurrentStatusString; }
            set { this.pageCurrentStatusString = value; }
        }

        public PageCurrentStatus PageCurrentStatus
        {
            get { return this.pageCurrentStatus; }
            set { this.pageCurrentStatus = value; }
        }

        public static PageStatusEntity CreatePageStatusEntity()
        {
            return new PageStatusEntity();
        }

        #endregion
    }

    /// <summary>
    /// User getter/setter to be used in this library
    /// </summary>
    public class UserEntity
    {
        #region private
        private string username;
        private string password;
        /// <summary>
        /// All three role flags default to false; DefaultUserRepository sets every one of them to
        /// true for site collection administrators and leaves them false otherwise.
        /// </summary>
        private bool isAdmin;
        private bool isContributor;
        private bool isApprover;
        /// <summary>
        /// Holds the SharePoint user object, set when a page's checked-out user is recorded.
        /// </summary>
        private SPUser correspondingSharepointUser;
        #endregion

        #region constructors
        private UserEntity() { }
        #endregion

        #region public
        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }
        public bool IsAdmin
        {
            get { return this.isAdmin; }
            set { this.isAdmin = value; }
        }
        public bool IsContributor
        {
            get { return this.isContributor; }
            set { this.isContributor = value; }
        }
        public bool IsApprover
        {
            get { return this.isApprover; }
            set { this.isApprover = value; }
        }
        public SPUser CorrespondingSharepointUser
        {
            get { return this.correspondingSharepointUser; }
            set { this.correspondingSharepointUser = value; }
        }

        public static UserEntity CreateUserEntity()
        {
            return new UserEntity();
        }

        #endregion
    }

    /// <summary>
    /// Each call builds a new instance, so repositories are not shared; DefaultUserRepository's
    /// constructor calls GetSiteRepository and so gets its own site repository.
    /// </summary>
    public class RepositoriesFactory
    {
        public static ISiteRepository GetSiteRepository()
        {
            return new DefaultSiteRepository();
        }

        public static IUserRepository GetUserRepository()
        {
            return new DefaultUserRepository();
        }

        public static INavigationRepository GetNavigationRepository()
        {
            return new DefaultNavigationRepository();
        }
    }
}
