/*
 * Keeps application settings as items of the root web's list titled "Application Settings", with
 * Title as key and the Value field as value, and caches them in the factory's object storage,
 * which is session state in the shown code. GetSettingValue reads only that cache, so InitSettings
 * must run first. UpdateSettingValue writes both the list and the cache, while AddSettingValue
 * writes only the list, so an added setting shows up only after InitSettings runs again.
 */
using System;
using Microsoft.SharePoint;
using DorneNia.NET.Core.Global.ObjectPersistenceStorage;
using System.Windows.Forms;

namespace DorneNia.NET.Core.Global.ConfigurationSettingsReader
{
    public class SPListConfigurationSettingsReader : IConfigurationSettingsReader
    {
        private IObjectPersistenceStorage objectPersistenceStorage;

        public SPListConfigurationSettingsReader()
        {
            this.objectPersistenceStorage = ObjectPersistenceStorageFactory.GetObjectPersistenceStorage();
        }

        // Methods in this class will throw an exception if no valid SPContext is present.

        public string GetSettingValue(string key)
        {
            string result = string.Empty;

            // An absent key and a stored null both give an empty string, as does an item whose
            // Value was null when it was loaded.
            if (objectPersistenceStorage.ContainsInStorage(key))
            {
                object storedValue = objectPersistenceStorage.GetFromStorage(key);

                if (storedValue != null)
                {
                    result = (string)storedValue;
                }
            }

            return result;
        }

        public void InitSettings()
        {
            SPWeb web = SPContext.Current.Web;
            SPWeb rootWeb = web.Site.RootWeb;

            // Find the application settings list
            foreach (SPList list in rootWeb.Lists)
            {
                if (list.Title == "Application Settings")
                {
                    foreach (SPListItem item in list.Items)
                    {
                        string itemValue = (item["Value"] != null) ? item["Value"].ToString() : string.Empty;
                        // Items sharing a title overwrite each other here, so the last one
                        // enumerated wins.
                        objectPersistenceStorage.SetInStorage(item.Title, itemValue);
                    }

                    // Only the first list with this exact title is read.
                    break;
                }
            }
        }

        public void AddSettingValue(string key, string value)
        {
            SPWeb web = SPContext.Current.Web;
            // Takes the URL from the current web, so unlike the URL overload this one depends on
            // SPContext.
            AddSettingValue(web.Url, key, value);
        }

        public void AddSettingValue(string url, string key, string value)
        {
            using (SPSite site = new SPSite(url))
            {
                using (SPWeb rootWeb = site.RootWeb)
                {
                    // Find the application settings list
                    foreach (SPList list in rootWeb.Lists)
                    {
                        if (list.Title == "Application Settings")
                        {
                            // Add the item to the list
                            SPListItem item = list.Items.Add();
                            // A new item is added even if the key already exists; if no list
                            // matches, nothing is written and no error is raised.
                            item["Title"] = key;
                            item["Value"] = value;
                            item.Update();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes the list and the session cache, so GetSettingValue returns the new value at
        /// once. A key with no match does nothing.
        /// </summary>
        public void UpdateSettingValue(string key, string value)
        {
            SPWeb web = SPContext.Current.Web;
            SPWeb rootWeb = web.Site.RootWeb;

            // Find the application settings list
            foreach (SPList list in rootWeb.Lists)
            {
                if (list.Title == "Application Settings")
                {
                    // Update item
                    SPQuery query = new SPQuery();
                    // Escaping the key keeps characters such as & or < from breaking the CAML XML;
                    // for example, a key A&B is sent as A&amp;B.
                    query.Query = @"
<Where>
    <Eq>
        <FieldRef Name='Title'/>
        <Value Type='Text'>" + System.Security.SecurityElement.Escape(key) + @"</Value>
    </Eq>
</Where>
";
                    
                    // Every item whose Title equals the key is updated, and the cache entry is
                    // rewritten once for each match.
                    foreach (SPListItem item in list.GetItems(query))
                    {
                        // We need "unsafe updates" to be able to update the item
                        rootWeb.AllowUnsafeUpdates = true;
                        item["Value"] = value;
                        item.Update();
                        objectPersistenceStorage.UpdateInStorage(key, value);
                        rootWeb.AllowUnsafeUpdates = false;
                    }

                    break;
                }
            }
        }
    }
}
