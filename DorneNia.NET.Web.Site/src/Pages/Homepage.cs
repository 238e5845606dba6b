/*
 * Shows the stored page-view and download counts in two literals during OnPreRender, which runs
 * after BasePage's OnLoad, so a first load already displays a view count that includes itself.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using DorneNia.NET.Core.Global.ConfigurationSettingsReader;

namespace DorneNia.NET.Web.Site.Pages
{
	public class Homepage : BasePage
	{
		private IConfigurationSettingsReader configurationSettingsReader;

		#region WebControls

		/// <summary>
		/// Protected so controls with these IDs in the page markup are bound.
		/// </summary>
		protected Literal litPageViews;
		protected Literal litDownloads;

		#endregion

		#region Page Events

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			configurationSettingsReader = ConfigurationSettingsReaderFactory.GetConfigurationSettingsReader();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			LoadPageInformation();
		}

		#endregion

		#region Private Section

		/// <summary>
		/// Loads the page information.
		/// </summary>
		private void LoadPageInformation()
		{
			// If a read fails or a literal is unbound, the exception is swallowed and any count
			// not yet set stays blank.
			try
			{
				litPageViews.Text = configurationSettingsReader.GetSettingValue("NoOfPageViews");
				litDownloads.Text = configurationSettingsReader.GetSettingValue("NoOfDownloads");
			}
			catch
			{
			}
		}

		#endregion
	}
}
