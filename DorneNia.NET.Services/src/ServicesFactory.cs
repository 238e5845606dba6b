/*
 * Each call builds a new service, which then gets its own dependencies from the other factories;
 * nothing is cached or shared.
 */
using DorneNia.NET.Core;

namespace DorneNia.NET.Services
{
    public class ServicesFactory
    {
        public static ISiteService GetSiteService()
        {
            return new DefaultSiteService();
        }

        public static IUserService GetUserService()
        {
            return new DefaultUserService();
        }
    }
}
