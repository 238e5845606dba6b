/*
 * On activation, copies a sub-site's master page settings from its parent web. It copies the
 * MasterPageUrl property when the parent has one, and always copies MasterUrl. A top-level web,
 * having no ParentWeb, is left unchanged. The other three feature events do nothing.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace DorneNia.NET.Web.FeatureReceivers
{
    public class MasterPageInitiationReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            SetWebMasterPage(properties);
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

        private void SetWebMasterPage(SPFeatureReceiverProperties properties)
        {
            // The feature is assumed to be scoped to a web; the cast throws for any other parent.
            // That web belongs to the platform and is not disposed here.
            SPWeb web = (SPWeb)properties.Feature.Parent;

            if (web.ParentWeb != null)
            {
                // Unsafe updates are switched on for the property and web updates below, then
                // switched off again after web.Update.
                web.AllowUnsafeUpdates = true;

                SPWeb parentWeb = web.ParentWeb;

                try
                {
                    // When the parent has no MasterPageUrl, the child keeps its own property while
                    // MasterUrl is still copied.
                    if (parentWeb.Properties["MasterPageUrl"] != null)
                    {
                        web.Properties["MasterPageUrl"] = parentWeb.Properties["MasterPageUrl"];
                        web.Properties.Update();
                    }

                    web.MasterUrl = parentWeb.MasterUrl;
                }
                finally
                {
                    // The parent is disposed once its values are copied; the child web is updated
                    // only after that.
                    if(parentWeb != null) parentWeb.Dispose();
                }
                web.Update();
                web.AllowUnsafeUpdates = false;
            }
        }
    }
}
