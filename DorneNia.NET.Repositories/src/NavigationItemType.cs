/*
 * Tags each navigation tree item as a web, a publishing page or a link not descended into.
 */
namespace DorneNia.NET.Repositories
{
    public enum NavigationItemType
    {
        Site,
        Page,
        /// <summary>
        /// Also given to internal top-bar nodes titled "Home".
        /// </summary>
        External
    }
}
