/*
 * Holds one node of a navigation tree: text and link values, a type, a reference up to its parent
 * and a list of its children. Instances come only from the static factory, because the constructor
 * is private, and the factory returns a node whose child list is empty rather than null. The class
 * keeps no link between the two directions of the tree, so code that builds it must set a child's
 * ParentNavigationItem and also add that child to the parent's list itself.
 */
using System.Collections.Generic;

namespace DorneNia.NET.Repositories
{
    public class NavigationItemEntity
    {
        // Storage for Title
        private string title;

        // Storage for Description
        private string description;

        // Storage for Url
        private string url;

        // Storage for NavigationItemType
        private NavigationItemType navigationItemType;

        // Storage for ParentNavigationItem
        private NavigationItemEntity parentNavigationItem;

        // Storage for ChildNavigationItems
        private List<NavigationItemEntity> childNavigationItems;

        /// <summary>
        /// Default constructor for the NavigationItemEntity class.
        /// </summary>
        private NavigationItemEntity()
        {
            // initialize child navigation items
            this.childNavigationItems = new List<NavigationItemEntity>();
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }

        /// <summary>
        /// Setting this does not touch any child list; a root node keeps null here.
        /// </summary>
        public NavigationItemEntity ParentNavigationItem
        {
            get
            {
                return this.parentNavigationItem;
            }
            set
            {
                this.parentNavigationItem= value;
            }
        }

        public NavigationItemType NavigationItemType
        {
            get
            {
                return this.navigationItemType;
            }
            set
            {
                this.navigationItemType = value;
            }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so adding to it changes this node; the
        /// setter replaces it with whatever is passed, including null.
        /// </summary>
        public List<NavigationItemEntity> ChildNavigationItems
        {
            get
            {
                return this.childNavigationItems;
            }
            set
            {
                this.childNavigationItems= value;
            }
        }

        /// <summary>
        /// Creates a navigation item entity.
        /// </summary>
        public static NavigationItemEntity CreateNavigationItemEntity()
        {
            return new NavigationItemEntity();
        }
    }
}
