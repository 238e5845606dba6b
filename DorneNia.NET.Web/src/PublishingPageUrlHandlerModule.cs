/*
 * Registers PublishingPagePathProvider with the hosting environment on the first request any
 * instance of this module sees. Double-checked locking on static fields means concurrent first
 * requests register it only once per application domain.
 */
using System;
using System.Web;
using System.Web.Hosting;

namespace DorneNia.NET.Web
{
    public class PublishingPageUrlHandlerModule : IHttpModule
    {
        #region Variables and Members

        private static bool pathProviderInitialized = false;
        private static object locker = new object();

        #endregion Variables and Members

        #region IHttpModule Members

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += OnBeginRequest;
        }

        #endregion IHttpModule Members

        #region Private Methods

        private void OnBeginRequest(object s, EventArgs e)
        {
            // The unlocked check lets later requests skip the lock. The second check inside the
            // lock stops a thread that was waiting on it from registering a second provider.
            if(!pathProviderInitialized)
            {
                lock(locker)
                {
                    if(!pathProviderInitialized)
                    {
                        HostingEnvironment.RegisterVirtualPathProvider(new PublishingPagePathProvider());
                        pathProviderInitialized = true;
                    }
                }
            }
        }
        #endregion Private Methods
    }
}
