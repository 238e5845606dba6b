/*
 * Looks up localized strings in .resx files under the SharePoint 12 Resources folder, choosing the
 * file from a class name and the current UI culture. Each call opens, scans and closes the file,
 * and nothing is cached between calls.
 */
using System.Globalization;
using System.Resources;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;

namespace DorneNia.NET.Core.Global.ResourceFileReaders
{
    public class DefaultResourceFileReader : IResourceFileReader
    {
        private IConfigurationSettingsReader configurationSettingsReader;

        public DefaultResourceFileReader(IConfigurationSettingsReader configurationSettingsReader)
        {
            this.configurationSettingsReader = configurationSettingsReader;
        }

        public string GetValue(string key)
        {
            // Defaults to the csnet resource file.
            return GetValue("csnet", key);
        }

        public string GetValue(string className, string key)
        {
            string result = string.Empty;
            string resourceFilesPathInSharepoint = @"C:\Program Files\Common Files\Microsoft Shared\Web Server Extensions\12\Resources";

            // Open the Resource Store
            ResXResourceReader resourceStore =
                new ResXResourceReader(resourceFilesPathInSharepoint + @"\" + className + "." + CultureInfo.CurrentUICulture.Name + ".resx");

            // Get the key/value pair from the Resource Store
            foreach (System.Collections.DictionaryEntry de in resourceStore)
            {
                // A linear scan returns the first entry whose key matches exactly; a missing key
                // yields an empty string.
                if (de.Key.ToString() == key)
                {
                    result = de.Value.ToString();
                    break;
                }
            }

            // Close the Resource Store
            resourceStore.Close();

            // Return the value corresponding to the key
            return result;
        }
    }
}
