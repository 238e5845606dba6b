/*
 * Counts downloads: on a non-postback load it adds one to the stored "NoOfDownloads" setting,
 * after BasePage's OnLoad has already added one to the page views.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;

namespace DorneNia.NET.Web.Site.Pages
{
	public class DownloadPage : BasePage
	{
		private IConfigurationSettingsReader configurationSettingsReader;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			configurationSettingsReader = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!Page.IsPostBack)
			{
				UpdateDownloads();
			}
		}

		private void UpdateDownloads()
		{
			try
			{
				// For example, a stored "41" is saved back as "42"; any parse or update error is
				// swallowed.
				int noOfDownloads = int.Parse(configurationSettingsReader.GetSettingValue("NoOfDownloads"));
				noOfDownloads++;

				configurationSettingsReader.UpdateSettingValue("NoOfDownloads", noOfDownloads.ToString());
			}
			catch
			{
			}
		}
	}
}
