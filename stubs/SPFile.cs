// Stand-in for SharePoint's files and folders: content, check-out state, level and version labels
// held in memory. Not SharePoint's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPFileLevel { Published = 1, Draft = 2, Checkout = 255 }

    internal class SPFileData
    {
        public byte[] Content;
        public SPUser CheckedOutBy;
        public SPFileLevel Level;
        public SPFileLevel LevelBeforeCheckOut;
        public bool NeverCheckedIn = true;
        public readonly List<string> Versions = new List<string> { "0.1" };
    }

    public class SPFile
    {
        private readonly SPListItem item;

        internal SPFile(SPListItem item) { this.item = item; }

        private SPFileData Data { get { return item.Data.File; } }
        public SPListItem Item { get { return item; } }
        public string Name { get { return item.Name; } }
        public SPUser CheckedOutBy { get { return Data.CheckedOutBy; } }
        public SPFileLevel Level { get { return Data.Level; } }

        public byte[] OpenBinary() { return (byte[])Data.Content.Clone(); }

        /// <summary>
        /// Empty here; SharePoint's SPFile.Update saves the file's changed properties.
        /// </summary>
        public void Update() { }

        public void CheckOut()
        {
            if (Data.CheckedOutBy != null) throw new SPException("The file " + Name + " is checked out to " + Data.CheckedOutBy.LoginName + ".");
            if (!item.DoesUserHavePermissions(SPBasePermissions.EditListItems))
                throw new UnauthorizedAccessException("Access denied: " + Name + " may not be checked out by this user.");
            Data.CheckedOutBy = CurrentUser();
            Data.LevelBeforeCheckOut = Data.Level;
            Data.Level = SPFileLevel.Checkout;
        }

        /// <summary>
        /// The first check-in keeps the new file's 0.1; later ones add a minor version.
        /// </summary>
        public void CheckIn(string comment)
        {
            if (Data.CheckedOutBy == null) throw new SPException("The file " + Name + " is not checked out.");
            if (!Data.NeverCheckedIn) Data.Versions.Insert(0, Next(false));
            Data.NeverCheckedIn = false;
            Data.CheckedOutBy = null;
            Data.Level = SPFileLevel.Draft;
        }

        public void UndoCheckOut()
        {
            if (Data.CheckedOutBy == null) throw new SPException("The file " + Name + " is not checked out.");
            Data.CheckedOutBy = null;
            Data.Level = Data.LevelBeforeCheckOut;
        }

        public void Publish(string comment)
        {
            if (Data.CheckedOutBy != null) throw new SPException("The file " + Name + " must be checked in before it is published.");
            Data.Versions.Insert(0, Next(true));
            Data.Level = SPFileLevel.Published;
        }

        private string Next(bool major)
        {
            int[] parts = Data.Versions[0].Split('.').Select(int.Parse).ToArray();
            return major ? (parts[0] + 1) + ".0" : parts[0] + "." + (parts[1] + 1);
        }

        internal SPUser CurrentUser()
        {
            SPWeb web = item.ParentList.ParentWeb;
            return web.CurrentUser ?? web.Site.SystemAccount;
        }
    }

    public class SPFolder
    {
        private readonly SPList list;

        internal SPFolder(SPList list, string url)
        {
            this.list = list;
            Url = url;
        }

        public string Url { get; private set; }
        public SPFileCollection Files { get { return new SPFileCollection(list, Url); } }
        public SPFolderCollection SubFolders { get { return new SPFolderCollection(list, Url); } }
    }

    public class SPFolderCollection
    {
        private readonly SPList list;
        private readonly string url;

        internal SPFolderCollection(SPList list, string url)
        {
            this.list = list;
            this.url = url;
        }

        public SPFolder Add(string name)
        {
            list.Save(new SPItemData { Folder = url, Name = name, IsFolder = true });
            return new SPFolder(list, url + "/" + name);
        }
    }

    public class SPFileCollection
    {
        private readonly SPList list;
        private readonly string url;

        internal SPFileCollection(SPList list, string url)
        {
            this.list = list;
            this.url = url;
        }

        /// <summary>
        /// A new file is checked out to the current user at version 0.1.
        /// </summary>
        public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
        {
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            SPItemData existing = list.Records.FirstOrDefault(r => !r.IsFolder && r.Folder == url && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                if (!overwrite) throw new SPException("A file with the name " + url + "/" + name + " already exists.");
                existing.File.Content = file;
                return new SPListItem(list, existing).File;
            }

            SPItemData data = new SPItemData { Folder = url, Name = name, File = new SPFileData { Content = file, Level = SPFileLevel.Checkout } };
            list.Save(data);
            SPFile added = new SPListItem(list, data).File;
            data.File.CheckedOutBy = added.CurrentUser();
            return added;
        }
    }
}
