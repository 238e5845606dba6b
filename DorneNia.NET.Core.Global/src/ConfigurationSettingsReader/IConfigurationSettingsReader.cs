/*
 * Contract for named string settings that can be read by key, added (optionally at a given site
 * URL), updated and initialized.
 */
namespace DorneNia.NET.Core.Global.ConfigurationSettingsReader
{
    public interface IConfigurationSettingsReader
    {
        string GetSettingValue(string key);
        void AddSettingValue(string key, string value);
        void AddSettingValue(string url, string key, string value);
        void UpdateSettingValue(string key, string value);
        void InitSettings();
    }
}
