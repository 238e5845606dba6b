/*
 * Contract for checks on the current user's authentication and write access.
 */
namespace DorneNia.NET.Services
{
    public interface IUserService
    {
        bool IsAuthenticated();
        bool HasWriteAccess();
    }
}
