/*
 * Serves as the virtual directory type for PublishingPagePathProvider. Its three private lists
 * start empty and nothing in the class adds to them, so Children, Directories and Files always
 * enumerate no entries. The provider reference is only stored.
 */
using System.Collections;
using System.Web.Hosting;

namespace DorneNia.NET.Web
{
    public class PublishingPageDirectory : VirtualDirectory
    {
        private PublishingPagePathProvider provider;
        private ArrayList children = new ArrayList();
        private ArrayList directories = new ArrayList();
        private ArrayList files = new ArrayList();

        public PublishingPageDirectory(string virtualDir, PublishingPagePathProvider provider) : base(virtualDir)
        {
            this.provider = provider;
        }

        public override IEnumerable Children
        {
            get 
            {
                return children;
            }
        }

        public override IEnumerable Directories
        {
            get 
            {
                return directories;
            }
        }

        public override IEnumerable Files
        {
            get 
            {
                return files;
            }
        }
    }
}
