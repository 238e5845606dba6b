/*
 * Acts as a virtual file whose content is a page layout fetched from the site service. The layout
 * is chosen by the current request's absolute URI, not by the virtual path the file was created
 * with. Open writes that text into a memory stream and rewinds it, so the reader starts at the
 * first byte.
 */
using System.Web.Hosting;
using System.IO;
using DorneNia.NET.Services;
using DorneNia.NET.Core.Global;

namespace DorneNia.NET.Web
{
    public class PublishingPageFile : VirtualFile
    {
        #region Variables and Members
        private PublishingPagePathProvider provider;
        private ISiteService siteService;
        #endregion Variables and Members

        #region Constructor

        public PublishingPageFile(string virtualPath, PublishingPagePathProvider provider) : base(virtualPath)
        {
            this.provider = provider;
            siteService = ServicesFactory.GetSiteService();
        }

        #endregion Constructor

        #region Override Methods
        public override Stream Open()
        {
            string pageLayoutContent = siteService.GetPageLayoutContent(Functions.GetAbsoluteUri());
            Stream stream = new MemoryStream();
            // The writer is flushed but not disposed, since disposing a StreamWriter also closes
            // the stream being returned.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(pageLayoutContent);
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
        #endregion Override Methods
    }
}
