namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// Contract for building a tree of sites, pages and external links from the top navigation bar.
    /// </summary>
    public interface INavigationRepository
    {
        /// <summary>
        /// Gets all navigation items from the current site, uses recursion
        /// </summary>
        /// <returns>NavigationItemEntity object</returns>
        NavigationItemEntity GetNavigationItems();

        /// <summary>
        /// Gets all navigation items using curent item as a base
        /// </summary>
        /// <param name="currentItem">Currect navigation item entity</param>
        /// <returns>Populated navigation entity</returns>
        NavigationItemEntity GetNavigationItems(NavigationItemEntity currentItem);

        /// <summary>
        /// Gets all navigation items from the site and sub sites navigation bound, uses recursion
        /// </summary>
        /// <returns>NavigationItemEntity object</returns>
        NavigationItemEntity GetFullNavigationItems();

        /// <summary>
        /// Gets the root navigation item as a base for navigation
        /// </summary>
        NavigationItemEntity GetRootNavigationItem();
    }
}
