using Microsoft.SharePoint;
namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// Contract for reading the current user, finding users by name and getting the system account.
    /// </summary>
    public interface IUserRepository
    {
        /// <summary>
        /// gets the current users details
        /// </summary>
        /// <returns>UserEntity object containing users properties</returns>
        UserEntity GetCurrentUser();

        /// <summary>
        /// gets the SPUser object for the username
        /// </summary>
        /// <returns>spuser object for a user if it exists</returns>
        SPUser GetUser(string username);

        /// <summary>
        /// gets system account for ensureing users
        /// </summary>
        /// <returns> system account for system security</returns>
        SPUser GetSystemAccount();
    }
}
