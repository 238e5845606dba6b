/*
 * Builds a default resource file reader and gives it a fresh settings reader from the settings
 * factory; each call creates new instances of both.
 */
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;

namespace DorneNia.NET.Core.Global.ResourceFileReaders
{
    public class ResourceFileReaderFactory
    {
        public static IResourceFileReader GetResourceFileReader()
        {
            IConfigurationSettingsReader configurationSettingsReader = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
            return new DefaultResourceFileReader(configurationSettingsReader);
        }
    }
}
