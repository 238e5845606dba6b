/*
 * The default navigation controller has only an empty constructor and adds no state or behaviour
 * of its own.
 */
using DorneNia.NET.Core.Global;
using DorneNia.NET.Repositories;

namespace DorneNia.NET.Core
{
    public class DefaultNavigationController : INavigationController
    {
        
        public DefaultNavigationController()
        {
            
        }

        


        
    }
}
