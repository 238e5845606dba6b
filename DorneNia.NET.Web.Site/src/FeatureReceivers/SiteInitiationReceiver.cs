using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;

namespace DorneNia.NET.Web.Site.FeatureReceivers
{
	public class SiteInitiationReceiver : SPFeatureReceiver
	{
		public override void FeatureActivated(SPFeatureReceiverProperties properties)
		{
			InitSite(properties);
		}

		public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
		{
		}

		public override void FeatureInstalled(SPFeatureReceiverProperties properties)
		{
		}

		public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
		{
		}

		private void InitSite(SPFeatureReceiverProperties properties)
		{
			// The feature's parent is cast to SPWeb, so this receiver only works for a web-scoped
			// feature. That web belongs to the platform and is not disposed here.
			SPWeb web = (SPWeb)properties.Feature.Parent;
			IConfigurationSettingsReader configurationSettingsReader = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
			// Both counters are keyed by the web's URL and stored as the string "0". The pages
			// later parse them with int.Parse, so they must stay integer text.
			configurationSettingsReader.AddSettingValue(web.Url, "NoOfPageViews", "0");
			configurationSettingsReader.AddSettingValue(web.Url, "NoOfDownloads", "0");
		}
	}
}
