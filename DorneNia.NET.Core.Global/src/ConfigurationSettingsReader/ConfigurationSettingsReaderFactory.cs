/*
 * Hands out a new SharePoint list-backed settings reader on each call, typed as
 * IConfigurationSettingsReader.
 */
namespace DorneNia.NET.Core.Global.ConfigurationSettingsReader
{
    public class ConfigurationSettingsReaderFactory
    {
        public static IConfigurationSettingsReader GetConfigurationSettingsReader()
        {
            return new SPListConfigurationSettingsReader();
        }
    }
}
