using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;

namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// Default Dependency injector repository for INavigationRepository
    /// </summary>
    public class DefaultNavigationRepository : INavigationRepository
    {
        /// <summary>
        /// local instance of site repository
        /// </summary>
        private ISiteRepository siteRepository;

        /// <summary>
        /// ctor: gets site repository from factory
        /// </summary>
        public DefaultNavigationRepository()
        {
            // The site repository is resolved once here and reused for every lookup, so the
            // current web and page lists all come from the same source.
            siteRepository = RepositoriesFactory.GetSiteRepository();
        }

        /// <summary>
        /// Gets all child navigation items from the current web
        /// uses a recursive approach to get all child navigation items
        /// </summary>
        /// <returns>navigation item entity</returns>
        public NavigationItemEntity GetNavigationItems()
        {
            SPWeb currentWeb = siteRepository.GetCurrentWeb();
            NavigationItemEntity baseItem = NavigationItemEntity.CreateNavigationItemEntity();
            baseItem.Description = currentWeb.Description;
            baseItem.Title = currentWeb.Title;
            baseItem.Url = currentWeb.Url;
            baseItem.NavigationItemType = NavigationItemType.Site;

            return GetNavigationItems(baseItem);
        }

        public NavigationItemEntity GetNavigationItems(NavigationItemEntity currentItem)
        {
            // Site and web are opened from the item's url and disposed by the using blocks; the
            // tree keeps only copied strings, never the SPWeb objects.
            using (SPSite rootSite = new SPSite(currentItem.Url))
            {
                using (SPWeb rootWeb = rootSite.OpenWeb())
                {
                    SPNavigationNodeCollection nodes = rootWeb.Navigation.TopNavigationBar;

                    foreach (SPNavigationNode node in nodes)
                    {
                        NavigationItemEntity childNavigationItem = NavigationItemEntity.CreateNavigationItemEntity();
                        childNavigationItem.Url = node.Url;
                        childNavigationItem.Title = node.Title;
                        childNavigationItem.NavigationItemType = NavigationItemType.External;

                        // Nodes that are external or titled exactly "Home" keep their raw url and
                        // the External type and are not descended into. The match is
                        // case-sensitive, so "home" is still opened as a sub-site.
                        if (!node.IsExternal && node.Title != "Home")
                        {
                            childNavigationItem.Url = rootWeb.Url + node.Url;
                            childNavigationItem.NavigationItemType = NavigationItemType.Site;
                            using (SPSite childSite = new SPSite(rootWeb.Url + node.Url))
                            {
                                using (SPWeb childWeb = childSite.OpenWeb())
                                {
                                    // Sub-site urls keep rootWeb as their prefix at every depth,
                                    // so nested node urls are expected to be relative to that root
                                    // web.
                                    GetChildNavigationItems(rootWeb, childWeb, ref childNavigationItem);
                                }
                            }
                        }

                        // Children of the top level get no ParentNavigationItem, unlike the deeper
                        // levels built in GetChildNavigationItems.
                        currentItem.ChildNavigationItems.Add(childNavigationItem);
                    }
                    // Pages are appended after all sub-site nodes, so within each item the sites
                    // come first and the pages last.
                    AddPagesToNavigation(rootWeb, ref currentItem);
                }
            }

            return currentItem;
        }

        /// <summary>
        /// Gets all child navigation items from the current web
        /// uses a recursive approach to get all child navigation items
        /// </summary>
        /// <returns>navigation item entity</returns>
        public NavigationItemEntity GetFullNavigationItems()
        {
            // Starts from the top-level web rather than the current one, so the whole site's tree
            // is built whichever sub-site is being browsed.
            return GetNavigationItems(GetRootNavigationItem());
        }

        /// <summary>
        /// Get all Child navigation items and add it to the parent item
        /// </summary>
        /// <param name="rootWeb">web whose url prefixes the child node urls</param>
        /// <param name="parentWeb">parent web to get child from</param>
        /// <param name="currentNavigationItem">item to append child navigation items too</param>
        private void GetChildNavigationItems(SPWeb rootWeb, SPWeb parentWeb, ref NavigationItemEntity currentNavigationItem)
        {
            SPNavigationNodeCollection nodes = parentWeb.Navigation.TopNavigationBar;

            foreach (SPNavigationNode node in nodes)
            {
                NavigationItemEntity childNavigationItem = NavigationItemEntity.CreateNavigationItemEntity();
                childNavigationItem.ParentNavigationItem = currentNavigationItem;
                childNavigationItem.Title = node.Title;
                childNavigationItem.Url = node.Url;

                childNavigationItem.NavigationItemType = NavigationItemType.External;
                if (!node.IsExternal && node.Title != "Home")
                {
                    childNavigationItem.Url = rootWeb.Url + node.Url;
                    childNavigationItem.NavigationItemType = NavigationItemType.Site;
                    // Each level opens and disposes its own SPSite and SPWeb, so the number of
                    // open objects grows with the tree depth.
                    using (SPSite childSite = new SPSite(rootWeb.Url + node.Url))
                    {
                        using (SPWeb childWeb = childSite.OpenWeb())
                        {
                            // A url already on this item's path, as when an inherited navigation
                            // bar lists the web itself or an ancestor, is listed but not descended.
                            bool onPath = false;
                            for (NavigationItemEntity ancestor = currentNavigationItem; ancestor != null; ancestor = ancestor.ParentNavigationItem)
                                if (string.Equals(ancestor.Url, childNavigationItem.Url, System.StringComparison.OrdinalIgnoreCase)) onPath = true;
                            if (!onPath) GetChildNavigationItems(rootWeb, childWeb, ref childNavigationItem);
                        }
                    }
                }

                currentNavigationItem.ChildNavigationItems.Add(childNavigationItem);
            }
            AddPagesToNavigation(parentWeb, ref currentNavigationItem);
        }

        /// <summary>
        /// gets publishing pages and adds it to the navigation
        /// </summary>
        private void AddPagesToNavigation(SPWeb parentWeb, ref NavigationItemEntity currentNavigationItem)
        {
            List<PublishingPageEntity> pages = siteRepository.GetPublishingPages(parentWeb.Url);
            foreach (PublishingPageEntity page in pages)
            {
                // Welcome pages are skipped because the Site item for the web already links to it.
                if (!page.WelcomePage)
                {
                    NavigationItemEntity childNavigationItem = NavigationItemEntity.CreateNavigationItemEntity();
                    childNavigationItem.ParentNavigationItem = currentNavigationItem;
                    childNavigationItem.Title = page.Title;
                    childNavigationItem.Url = page.Url;
                    childNavigationItem.NavigationItemType = NavigationItemType.Page;
                    currentNavigationItem.ChildNavigationItems.Add(childNavigationItem);
                }
            }
        }

        /// <summary>
        /// Gets the root navigation item for the site
        /// </summary>
        /// <returns>Root navigation item entity</returns>
        public NavigationItemEntity GetRootNavigationItem()
        {
            SPWeb web = siteRepository.GetCurrentWeb();
            // web.Site.RootWeb is used without a using block; it belongs to the SPSite of the
            // current web.
            SPWeb rootWeb = web.Site.RootWeb;

            NavigationItemEntity rootItem = NavigationItemEntity.CreateNavigationItemEntity();
            rootItem.Description = rootWeb.Description;
            rootItem.Title = rootWeb.Title;
            rootItem.Url = rootWeb.Url;
            rootItem.NavigationItemType = NavigationItemType.Site;

            return rootItem;
        }
    }
}
