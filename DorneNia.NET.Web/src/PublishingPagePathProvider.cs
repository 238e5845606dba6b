using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using DorneNia.NET.Services;

namespace DorneNia.NET.Web
{
    /// <summary>
    /// Serves a page of a web's Pages library through its page layout (PublishingPageFile) and
    /// passes every other path to the previous provider.
    /// </summary>
    public class PublishingPagePathProvider : VirtualPathProvider
    {
        #region Override Methods

        public override bool FileExists(string virtualPath)
        {
            return IsPublishingPage(virtualPath) || Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            if (IsPublishingPage(virtualPath)) return new PublishingPageFile(virtualPath, this);

            return Previous.GetFile(virtualPath);
        }

        public override bool DirectoryExists(string virtualDir)
        {
            return IsPublishingPageDirectory(virtualDir) || Previous.DirectoryExists(virtualDir);
        }

        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            if (IsPublishingPageDirectory(virtualDir)) return new PublishingPageDirectory(virtualDir, this);

            return Previous.GetDirectory(virtualDir);
        }

        /// <summary>
        /// A publishing page has no file on disk to watch.
        /// </summary>
        public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
        {
            if (IsPublishingPage(virtualPath)) return null;

            return Previous.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
        }

        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Only a path inside a folder named Pages is looked up, as an absolute URL of the current
        /// request's host.
        /// </summary>
        private bool IsPublishingPage(string virtualPath)
        {
            string path = VirtualPathUtility.ToAbsolute(virtualPath);
            if (HttpContext.Current == null || !IsPagesFolder(VirtualPathUtility.GetDirectory(path))) return false;

            string absoluteUrl = new Uri(HttpContext.Current.Request.Url, path).AbsoluteUri;
            return ServicesFactory.GetSiteService().PublishingPageExists(absoluteUrl);
        }

        private bool IsPublishingPageDirectory(string virtualDir)
        {
            if (HttpContext.Current == null || !IsPagesFolder(VirtualPathUtility.AppendTrailingSlash(virtualDir))) return false;

            return ServicesFactory.GetSiteService().PublishingPageDirectoryExists();
        }

        private static bool IsPagesFolder(string directory)
        {
            return directory != null && directory.ToLower().EndsWith("/pages/");
        }

        #endregion Private Methods
    }
}
