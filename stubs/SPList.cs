// Stand-in for SharePoint's lists, items, fields, versions and CAML queries, held in memory.
// Not SharePoint's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPFieldType { Text, Note, Boolean, Integer, DateTime }

    [Flags]
    public enum SPBasePermissions : long { EmptyMask = 0, ViewListItems = 1, AddListItems = 2, EditListItems = 4, DeleteListItems = 8, ApproveItems = 16 }

    public class SPListCollection : IEnumerable<SPList>
    {
        private readonly SPWeb web;
        private readonly List<SPList> lists = new List<SPList>();

        internal SPListCollection(SPWeb web) { this.web = web; }

        public SPList this[string title]
        {
            get
            {
                foreach (SPList list in lists) if (list.Title == title) return list;
                throw new ArgumentException("No list titled " + title);
            }
        }

        /// <summary>
        /// Stand-in only: creates a list whose root folder is the web-relative URL.
        /// </summary>
        public SPList Add(string title, string url)
        {
            SPList list = new SPList(web, title, url.Trim('/'));
            lists.Add(list);
            return list;
        }

        public IEnumerator<SPList> GetEnumerator() { return lists.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal class SPItemData
    {
        public int Id;
        public string Folder;
        public string Name;
        public bool IsFolder;
        public SPFileData File;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    public class SPList
    {
        internal readonly List<SPItemData> Records = new List<SPItemData>();
        private int lastId;

        internal SPList(SPWeb web, string title, string rootFolderUrl)
        {
            ParentWeb = web;
            Title = title;
            RootFolderUrl = rootFolderUrl;
            ID = Guid.NewGuid();
            Fields = new SPFieldCollection(this, null);
            Fields.Add("Title", "Title", SPFieldType.Text);
            Fields.Add("ContentType", "Content Type", SPFieldType.Text);
        }

        public Guid ID { get; private set; }
        public string Title { get; private set; }
        public SPWeb ParentWeb { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        internal string RootFolderUrl { get; private set; }
        public SPFolder RootFolder { get { return new SPFolder(this, RootFolderUrl); } }

        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, AllItems().Where(i => !i.Data.IsFolder)); }
        }

        public SPListItemCollection Folders
        {
            get { return new SPListItemCollection(this, AllItems().Where(i => i.Data.IsFolder)); }
        }

        internal IEnumerable<SPListItem> AllItems()
        {
            return Records.ToList().Select(r => new SPListItem(this, r));
        }

        internal void Save(SPItemData data)
        {
            if (data.Id == 0)
            {
                data.Id = ++lastId;
                Records.Add(data);
            }
        }

        /// <summary>
        /// Evaluates the query's CAML: Where with Eq, And and Or, and OrderBy on one field. Without
        /// a folder only the items of the root folder are read; Scope='Recursive' reads every file
        /// below the query's folder.
        /// </summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            XElement caml = XElement.Parse("<Query>" + (query.Query ?? string.Empty) + "</Query>");
            string folder = query.Folder != null ? query.Folder.Url : RootFolderUrl;
            bool recursive = (query.ViewAttributes ?? string.Empty).Replace("\"", "'").Contains("Scope='Recursive'");

            IEnumerable<SPListItem> items = AllItems().Where(i => recursive
                ? !i.Data.IsFolder && SPUrl.Contains(folder, i.Data.Folder)
                : string.Equals(i.Data.Folder, folder, StringComparison.OrdinalIgnoreCase));

            XElement where = caml.Element("Where");
            // And and Or take any number of children here, where SharePoint's CAML allows exactly
            // two per element.
            if (where != null) items = items.Where(i => Matches(where.Elements().Single(), i));

            XElement orderBy = caml.Element("OrderBy");
            if (orderBy != null)
            {
                // Only one FieldRef is allowed here and a second throws, where SharePoint's
                // OrderBy sorts by several fields in turn.
                XElement field = orderBy.Elements("FieldRef").Single();
                bool ascending = !string.Equals((string)field.Attribute("Ascending"), "FALSE", StringComparison.OrdinalIgnoreCase);
                Func<SPListItem, object> key = i => i[(string)field.Attribute("Name")];
                items = ascending ? items.OrderBy(key, Comparer<object>.Default) : items.OrderByDescending(key, Comparer<object>.Default);
            }

            return new SPListItemCollection(this, items.ToList());
        }

        private static bool Matches(XElement condition, SPListItem item)
        {
            switch (condition.Name.LocalName)
            {
                case "And": return condition.Elements().All(c => Matches(c, item));
                case "Or": return condition.Elements().Any(c => Matches(c, item));
                case "Eq":
                    object actual = item[(string)condition.Element("FieldRef").Attribute("Name")];
                    XElement value = condition.Element("Value");
                    string text = value.Value;
                    switch ((string)value.Attribute("Type"))
                    {
                        case "Boolean": return actual is bool && (bool)actual == (text == "1" || text.ToLower() == "true");
                        case "Integer":
                        case "Number": return actual != null && Convert.ToInt64(actual) == long.Parse(text);
                        default: return actual != null && string.Equals(actual.ToString(), text, StringComparison.OrdinalIgnoreCase);
                    }
                default: throw new NotSupportedException("CAML element " + condition.Name.LocalName);
            }
        }
    }

    public class SPQuery
    {
        public string Query { get; set; }
        public string ViewAttributes { get; set; }
        public SPFolder Folder { get; set; }
    }

    public class SPListItemCollection : IEnumerable<SPListItem>
    {
        private readonly SPList list;
        private readonly List<SPListItem> items;

        internal SPListItemCollection(SPList list, IEnumerable<SPListItem> items)
        {
            this.list = list;
            this.items = items.ToList();
        }

        /// <summary>
        /// A new item, stored by its first Update.
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(list, new SPItemData { Folder = list.RootFolderUrl });
        }

        public IEnumerator<SPListItem> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// One view of a stored item: values set through the indexer are kept here until Update.
    /// </summary>
    public class SPListItem
    {
        private readonly Dictionary<string, object> changes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private SPFile file;

        internal SPListItem(SPList list, SPItemData data)
        {
            ParentList = list;
            Data = data;
        }

        internal SPItemData Data { get; private set; }
        public SPList ParentList { get; private set; }
        public int ID { get { return Data.Id; } }
        public string Name { get { return Data.Name; } }
        public string Title { get { return (string)this["Title"]; } }
        public string Url { get { return Data.Folder + "/" + Data.Name; } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(ParentList, this); } }

        public SPFile File
        {
            get
            {
                if (file == null && Data.File != null) file = new SPFile(this);
                return file;
            }
        }

        public SPListItemVersionCollection Versions
        {
            get { return new SPListItemVersionCollection(Data.File != null ? Data.File.Versions : new List<string>()); }
        }

        /// <summary>
        /// Takes a field's internal or display name; FileLeafRef and Name give the file name.
        /// </summary>
        public object this[string fieldName]
        {
            get
            {
                if (fieldName == "FileLeafRef" || fieldName == "Name") return Data.Name;
                string key = ParentList.Fields[fieldName].InternalName;
                object value;
                if (changes.TryGetValue(key, out value) || Data.Values.TryGetValue(key, out value)) return value;
                return null;
            }
            set { changes[ParentList.Fields[fieldName].InternalName] = value; }
        }

        /// <summary>
        /// Update makes no permission check here, unlike SharePoint, which refuses an update from a
        /// user without edit rights.
        /// </summary>
        public void Update()
        {
            foreach (KeyValuePair<string, object> change in changes) Data.Values[change.Key] = change.Value;
            changes.Clear();
            ParentList.Save(Data);
        }

        public void Delete()
        {
            // No permission check here either, unlike SharePoint, which refuses a delete from a
            // user without delete rights.
            ParentList.Records.Remove(Data);
        }

        /// <summary>
        /// Site admins have every right; other users the rights they were given.
        /// </summary>
        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            SPUser user = ParentList.ParentWeb.CurrentUser;
            return user != null && (user.IsSiteAdmin || (user.Permissions & permissionMask) == permissionMask);
        }
    }

    public class SPListItemVersion
    {
        internal SPListItemVersion(string label) { VersionLabel = label; }
        public string VersionLabel { get; private set; }
    }

    /// <summary>
    /// The newest version first.
    /// </summary>
    public class SPListItemVersionCollection
    {
        private readonly List<string> labels;
        internal SPListItemVersionCollection(List<string> labels) { this.labels = labels; }
        public int Count { get { return labels.Count; } }
        public SPListItemVersion this[int index] { get { return new SPListItemVersion(labels[index]); } }
    }

    public class SPFieldCollection
    {
        private readonly SPList list;
        private readonly SPListItem item;
        private readonly List<SPField> fields;

        internal SPFieldCollection(SPList list, SPListItem item)
        {
            this.list = list;
            this.item = item;
            fields = item == null ? new List<SPField>() : list.Fields.fields;
        }

        /// <summary>
        /// Takes the internal or the display name.
        /// </summary>
        public SPField this[string name]
        {
            get
            {
                // Internal names are tried before display names here. SharePoint's indexer finds a
                // field by display name only and offers GetFieldByInternalName for the other.
                SPField field = fields.FirstOrDefault(f => f.InternalName == name) ?? fields.FirstOrDefault(f => f.Title == name);
                if (field == null) throw new ArgumentException("No field named " + name + " in " + list.Title);
                return new SPField(field.InternalName, field.Title, field.Type, item);
            }
        }

        /// <summary>
        /// Stand-in only: adds a field with its internal and display name.
        /// </summary>
        public void Add(string internalName, string displayName, SPFieldType type)
        {
            // No check for a name the list already has; SharePoint refuses such a duplicate field.
            fields.Add(new SPField(internalName, displayName, type, null));
        }
    }

    public class SPField
    {
        internal SPField(string internalName, string title, SPFieldType type, SPListItem item)
        {
            InternalName = internalName;
            Title = title;
            Type = type;
            Item = item;
        }

        public string InternalName { get; private set; }
        public string Title { get; private set; }
        public SPFieldType Type { get; private set; }
        internal SPListItem Item { get; private set; }

        /// <summary>
        /// An edit control for this field of the item it was read from.
        /// </summary>
        public Microsoft.SharePoint.WebControls.BaseFieldControl FieldRenderingControl
        {
            get { return new Microsoft.SharePoint.WebControls.BaseFieldControl(this); }
        }
    }
}
