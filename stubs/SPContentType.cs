// Stand-in for SharePoint's content types, navigation and feature receivers. Not SharePoint's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.SharePoint
{
    public struct SPContentTypeId
    {
        private readonly string id;

        public SPContentTypeId(string id)
        {
            if (id == null || !Regex.IsMatch(id, "^0x([0-9A-Fa-f]{2})+$"))
                throw new ArgumentException("Not a content type id: " + id);
            this.id = "0x" + id.Substring(2).ToUpperInvariant();
        }

        public override string ToString() { return id; }
    }

    public class SPContentType
    {
        private static int lastId;

        /// <summary>
        /// The id is the parent's id with "00" and a number of its own added.
        /// </summary>
        public SPContentType(SPContentType parentContentType, SPContentTypeCollection parentCollection, string name)
        {
            Name = name;
            Parent = parentContentType ?? this;
            // Here a type's own id part is a counter shared by all content types, written as 32
            // hex digits, where SharePoint adds a new GUID.
            Id = new SPContentTypeId(parentContentType == null ? "0x01" : parentContentType.Id + "00" + (++lastId).ToString("X32"));
        }

        public string Name { get; private set; }
        public SPContentType Parent { get; private set; }
        public SPContentTypeId Id { get; private set; }
    }

    public class SPContentTypeCollection : IEnumerable<SPContentType>
    {
        private readonly List<SPContentType> contentTypes = new List<SPContentType>();

        /// <summary>
        /// Null when no content type has the id.
        /// </summary>
        public SPContentType this[SPContentTypeId id]
        {
            get { return contentTypes.Find(ct => ct.Id.ToString() == id.ToString()); }
        }

        public SPContentType Add(SPContentType contentType)
        {
            // Added without a name check here, unlike SharePoint, which refuses a second content
            // type of the same name.
            contentTypes.Add(contentType);
            return contentType;
        }

        public IEnumerator<SPContentType> GetEnumerator() { return contentTypes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SPFeature
    {
        internal SPFeature(object parent) { Parent = parent; }
        public object Parent { get; private set; }
    }

    public class SPFeatureReceiverProperties
    {
        /// <summary>
        /// Stand-in only: the properties of a feature activated on the given web or site.
        /// </summary>
        public SPFeatureReceiverProperties(object featureParent) { Feature = new SPFeature(featureParent); }
        public SPFeature Feature { get; private set; }
    }

    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);
        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);
        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);
        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }
}

namespace Microsoft.SharePoint.Navigation
{
    public class SPNavigation
    {
        internal SPNavigation() { TopNavigationBar = new SPNavigationNodeCollection(); }
        public SPNavigationNodeCollection TopNavigationBar { get; private set; }
    }

    public class SPNavigationNode
    {
        public SPNavigationNode(string title, string url, bool isExternal)
        {
            Title = title;
            Url = url;
            IsExternal = isExternal;
        }

        public string Title { get; set; }
        public string Url { get; set; }
        public bool IsExternal { get; private set; }
    }

    public class SPNavigationNodeCollection : IEnumerable<SPNavigationNode>
    {
        private readonly List<SPNavigationNode> nodes = new List<SPNavigationNode>();

        public SPNavigationNode AddAsLast(SPNavigationNode node)
        {
            nodes.Add(node);
            return node;
        }

        public IEnumerator<SPNavigationNode> GetEnumerator() { return nodes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
