/*
 * Builds an ASP.NET site map from the navigation repository. Initialize loads the full navigation
 * tree once and copies it into SiteMapNode objects whose key and URL are the item URL and whose
 * description is the item type as integer text. It also indexes those nodes by URL in urlHash.
 * FindSiteMapNode and GetParentNode read that table and GetRootNodeCore returns the stored root,
 * so Initialize must run before any of them. GetChildNodes instead asks the repository again on
 * each call, and does so only for Site nodes.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using DorneNia.NET.Repositories;

namespace DorneNia.NET.Web.Controls
{
    public class SiteMapProvider : System.Web.SiteMapProvider
    {
        #region Variables and Members
        /// <summary>
        /// Created in the constructor, before Initialize, and used both for the one-time full load
        /// and for every GetChildNodes call on a site node.
        /// </summary>
        private INavigationRepository navigationRepository;

        private SiteMapNode rootNode;
        /// <summary>
        /// Stays null until Initialize runs; the lookups in FindSiteMapNode and GetParentNode
        /// depend on it.
        /// </summary>
        private Hashtable urlHash;
        #endregion Variables and Members

        #region Constructor

        public SiteMapProvider()
        {
            navigationRepository = RepositoriesFactory.GetNavigationRepository();
        }

        #endregion Constructor

        #region Override Methods

        public override void Initialize(string name, NameValueCollection attributes)
        {
            base.Initialize(name, attributes);
            NavigationItemEntity rootNavigationItem = navigationRepository.GetFullNavigationItems();

            #region Build Site Map Tree
            // Keys are node URLs; of two navigation items sharing a URL, as when a sub-site lists
            // a link of its parent again, the table keeps the first.
            urlHash = new Hashtable();

            // The root is built like every other node: the URL doubles as key, and the type enum
            // is stored as its integer text in the description, which GetChildNodes parses back.
            rootNode = new SiteMapNode(
                this,
                rootNavigationItem.Url,
                rootNavigationItem.Url,
                rootNavigationItem.Title,
                ((int)rootNavigationItem.NavigationItemType).ToString());

            // A plain Add is enough for the root because the table is still empty here; children
            // use a ContainsKey check instead.
            urlHash.Add(rootNavigationItem.Url, rootNode);
            rootNode.ChildNodes = new SiteMapNodeCollection();

            // Top-level children are built here and deeper levels by EnumerateChildNodesRecursive.
            // Each child gets its parent link, a table entry and its own subtree before it joins
            // the root's collection.
            for (int i = 0; i < rootNavigationItem.ChildNavigationItems.Count; i++)
            {
                NavigationItemEntity childNavigationItem = rootNavigationItem.ChildNavigationItems[i];
                SiteMapNode childNode = new SiteMapNode(
                    this,
                    childNavigationItem.Url,
                    childNavigationItem.Url,
                    childNavigationItem.Title,
                    ((int)childNavigationItem.NavigationItemType).ToString());

                childNode.ParentNode = rootNode;
                if (!urlHash.ContainsKey(childNavigationItem.Url)) urlHash.Add(childNavigationItem.Url, childNode);
                EnumerateChildNodesRecursive(ref childNode, childNavigationItem);
                rootNode.ChildNodes.Add(childNode);
            }
            #endregion
        }

        /// <summary>
        /// The raw URL must match a stored key exactly, using Hashtable's default string equality.
        /// A URL differing in case or query string, or one never added, yields null.
        /// </summary>
        public override SiteMapNode FindSiteMapNode(string rawUrl)
        {
            if(urlHash.ContainsKey(rawUrl))
            {
                return (SiteMapNode)urlHash[rawUrl];
            }

            return null;
        }

        /// <summary>
        /// Returns null rather than an empty collection unless the node is a site item.
        /// For those, children are fetched fresh from the repository and not cached.
        /// </summary>
        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            SiteMapNodeCollection nodeCollection = null;

            // The type is read back from the description text written when the node was built. The
            // empty-string check keeps int.Parse from running on nodes that have no description.
            if (node.Description != string.Empty && int.Parse(node.Description) == (int)NavigationItemType.Site)
            {
                nodeCollection = new SiteMapNodeCollection();

                // A bare entity carrying title, URL and type is what the repository lookup
                // receives. The child list built for this node in Initialize is not consulted.
                NavigationItemEntity currentNavigationItem = NavigationItemEntity.CreateNavigationItemEntity();
                currentNavigationItem.Title = node.Title;
                currentNavigationItem.Url = node.Url;
                currentNavigationItem.NavigationItemType = (NavigationItemType)(int.Parse(node.Description));

                NavigationItemEntity navigationItem = navigationRepository.GetNavigationItems(currentNavigationItem);

                // With no children the method returns an empty collection rather than null.
                if (navigationItem.ChildNavigationItems.Count > 0)
                {
                    for (int i = 0; i < navigationItem.ChildNavigationItems.Count; i++)
                    {
                        // These nodes get no parent link and are not added to urlHash, so
                        // FindSiteMapNode and GetParentNode do not know them.
                        SiteMapNode newNode = new SiteMapNode(
                            this,
                            navigationItem.ChildNavigationItems[i].Url,
                            navigationItem.ChildNavigationItems[i].Url,
                            navigationItem.ChildNavigationItems[i].Title,
                            ((int)navigationItem.ChildNavigationItems[i].NavigationItemType).ToString());

                        nodeCollection.Add(newNode);
                    }
                }
            }

            return nodeCollection;
        }

        public override SiteMapNode GetParentNode(SiteMapNode node)
        {
            // Looks the node up by key. The root has no parent, and a node missing from the table
            // has none known here.
            SiteMapNode parentNode = (SiteMapNode)urlHash[node.Key];
            // The table value is the node stored under this key, normally the node itself, so its
            // ParentNode is returned. For a top-level child that is the root; for a node from
            // GetChildNodes it is null.
            if (parentNode == null || parentNode == rootNode) return null;
            return parentNode.ParentNode;
        }

        protected override SiteMapNode GetRootNodeCore()
        {
            return rootNode;
        }

        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Copies one navigation item's subtree depth first. Each child gets its parent link and a
        /// table entry if its URL is new, then its own children, before it joins currentNode's
        /// collection. The recursion goes as deep as the navigation tree.
        /// </summary>
        private void EnumerateChildNodesRecursive(ref SiteMapNode currentNode, NavigationItemEntity currentItem)
        {
            currentNode.ChildNodes = new SiteMapNodeCollection();
            for (int i = 0; i < currentItem.ChildNavigationItems.Count; i++)
            {
                NavigationItemEntity childNavigationItem = currentItem.ChildNavigationItems[i];
                SiteMapNode childNode = new SiteMapNode(
                    this,
                    childNavigationItem.Url,
                    childNavigationItem.Url,
                    childNavigationItem.Title,
                    ((int)childNavigationItem.NavigationItemType).ToString());

                childNode.ParentNode = currentNode;
                if (!urlHash.ContainsKey(childNavigationItem.Url)) urlHash.Add(childNavigationItem.Url, childNode);
                EnumerateChildNodesRecursive(ref childNode, childNavigationItem);
                currentNode.ChildNodes.Add(childNode);
            }
        }

        #endregion Private Methods
    }
}
