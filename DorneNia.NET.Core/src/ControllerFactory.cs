/*
 * Hands out a new default controller on each call, so callers depend only on the site and
 * navigation interfaces.
 */
namespace DorneNia.NET.Core
{
    public class ControllerFactory
    {
        public static ISiteController GetSiteController()
        {
            return new DefaultSiteController();
        }

        public static INavigationController GetNavigationController()
        {
            return new DefaultNavigationController();
        }
        
    }
}
