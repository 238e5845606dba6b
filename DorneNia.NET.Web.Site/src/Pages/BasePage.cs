/*
 * Base for the site's pages: it gets a settings reader in OnInit and, on each non-postback
 * request, adds one to the stored "NoOfPageViews" count in OnLoad, so derived pages count views
 * simply by inheriting.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;

namespace DorneNia.NET.Web.Site.Pages
{
	public class BasePage : DorneNia.NET.Web.Pages.BaseWebPartPage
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
				UpdatePageViews();
			}
		}

		private void UpdatePageViews()
		{
			try
			{
				// A missing or non-numeric value throws here, and the empty catch then leaves the
				// count unchanged while the page still loads.
				int noOfPageViews = int.Parse(configurationSettingsReader.GetSettingValue("NoOfPageViews"));
				noOfPageViews++;

				configurationSettingsReader.UpdateSettingValue("NoOfPageViews", noOfPageViews.ToString());
			}
			catch
			{
			}
		}
	}
}
