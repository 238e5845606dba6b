/*
 * Carries the data of one publishing page between repository code and its callers: identifiers,
 * layout and content type as id and value pairs, meta text, version, status, display flags, a
 * publishing date window and a sort order. It can also hold the SharePoint list item the page
 * belongs to. The private constructor means instances come only from CreatePublishingPageEntity,
 * which sets defaults so a new page starts enabled, visible and with a status object; every other
 * field keeps its type default until a caller sets it.
 */
using System;
using Microsoft.SharePoint;

namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// Every property is a plain get and set over its own field, with no validation or cross-field
    /// checks.
    /// </summary>
    public class PublishingPageEntity
    {
        // Storage for Id
        private string id;

        // Storage for Title
        private string title;

        // Storage for Url
        private string url;

        // Storage for PageLayout
        private BaseIdValueEntity pageLayout;

        // Storage for ContentType
        private BaseIdValueEntity contentType;

        // Storage for MetaKeywords
        private string metaKeywords;

        // Storage for MetaDescription
        private string metaDescription;

        // Storage for Version
        private string version;

        // Storage for CorrespondingListItem
        private SPListItem correspondingListItem;

        // Storage for PageStatus
        private PageStatusEntity pageStatus;

        // Storage for WelcomePage
        private bool welcomePage;

        // Storage for Enabled
        private bool enabled;

        // Storage for Visible
        private bool visible;

        // Storage for AlwaysPublished
        private bool alwaysPublished;

        // Storage for NeverExpired
        private bool neverExpired;

        // Storage for PublishingStartDate
        private DateTime publishingStartDate;

        // Storage for PublishingEndDate
        private DateTime publishingEndDate;

        // Storage for PageOrder
        private int pageOrder;

        /// <summary>
        /// Default constructor for the PublishingPageEntity class.
        /// </summary>
        private PublishingPageEntity()
        {
            // Both dates start at the local time of construction, each read separately from
            // DateTime.Now, instead of DateTime's default value.
            this.publishingEndDate = DateTime.Now;
            this.publishingStartDate = DateTime.Now;
            // Unlike the other flags, which start false, these two start true.
            this.enabled = true;
            this.visible = true;

            // create instance of page status entity object
            this.pageStatus = PageStatusEntity.CreatePageStatusEntity();
        }

        /// <summary>
        /// Id is a string, not a number, and stays null until set.
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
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
        /// PageLayout and ContentType are paired id and value objects; both stay null until a
        /// caller sets them.
        /// </summary>
        public BaseIdValueEntity PageLayout
        {
            get
            {
                return this.pageLayout;
            }
            set
            {
                this.pageLayout = value;
            }
        }

        public BaseIdValueEntity ContentType
        {
            get
            {
                return this.contentType;
            }
            set
            {
                this.contentType = value;
            }
        }

        public string MetaKeywords
        {
            get
            {
                return this.metaKeywords;
            }
            set
            {
                this.metaKeywords = value;
            }
        }

        public string MetaDescription
        {
            get
            {
                return this.metaDescription;
            }
            set
            {
                this.metaDescription = value;
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Holds a reference to the SharePoint list item, not a copy of it, and stays null unless a
        /// caller sets it.
        /// </summary>
        public SPListItem CorrespondingListItem
        {
            get
            {
                return this.correspondingListItem;
            }
            set
            {
                this.correspondingListItem = value;
            }
        }

        /// <summary>
        /// Not null on a fresh entity because the constructor fills it, but the setter accepts
        /// null.
        /// </summary>
        public PageStatusEntity PageStatus
        {
            get
            {
                return this.pageStatus;
            }
            set
            {
                this.pageStatus = value;
            }
        }

        /// <summary>
        /// WelcomePage starts false and is a plain flag; setting it on one entity has no effect on
        /// any other entity.
        /// </summary>
        public bool WelcomePage
        {
            get
            {
                return this.welcomePage;
            }
            set
            {
                this.welcomePage = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
            }
        }

        /// <summary>
        /// AlwaysPublished and NeverExpired are stored separately from the two dates; nothing in
        /// this class checks one against the other.
        /// </summary>
        public bool AlwaysPublished
        {
            get
            {
                return this.alwaysPublished;
            }
            set
            {
                this.alwaysPublished = value;
            }
        }

        public bool NeverExpired
        {
            get
            {
                return this.neverExpired;
            }
            set
            {
                this.neverExpired = value;
            }
        }

        /// <summary>
        /// No order between start and end is enforced; either date can be set to any value.
        /// </summary>
        public DateTime PublishingStartDate
        {
            get
            {
                return this.publishingStartDate;
            }
            set
            {
                this.publishingStartDate = value;
            }
        }

        public DateTime PublishingEndDate
        {
            get
            {
                return this.publishingEndDate;
            }
            set
            {
                this.publishingEndDate = value;
            }
        }

        /// <summary>
        /// Defaults to 0 and has no range check, so negative or duplicate orders are accepted.
        /// </summary>
        public int PageOrder
        {
            get
            {
                return this.pageOrder;
            }
            set
            {
                this.pageOrder = value;
            }
        }

        /// <summary>
        /// Creates a publishing page entity.
        /// </summary>
        public static PublishingPageEntity CreatePublishingPageEntity()
        {
            // Each call returns a new, unshared instance with the constructor defaults.
            return new PublishingPageEntity();
        }
    }
}
