/*
 * Sets a literal's text from a resource value on the first request only. It looks up KeyName
 * within ResourceClass when a class is given, and by key alone otherwise. The reader comes from a
 * factory in OnInit, so both properties must be set before OnLoad runs. On postbacks Text is not
 * set again, so the text shown is whatever the literal keeps across the postback.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DorneNia.NET.Core.Global.ResourceFileReaders;

namespace DorneNia.NET.Web.Controls
{
    public class ResourceFileLiteral : Literal
    {
        #region Variables and Members

        private string keyName;
        private string resourceClass;

        private IResourceFileReader resourceFileReader;

        #endregion Variables and Members

        #region Properties

        public string KeyName
        {
            set { keyName = value; }
        }

        public string ResourceClass
        {
            set { resourceClass = value; }
        }

        #endregion Properties

        #region Override Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            resourceFileReader = ResourceFileReaderFactory.GetResourceFileReader();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!this.Page.IsPostBack)
            {
                // A null or empty key leaves Text unchanged, whatever ResourceClass holds.
                if (keyName != null && keyName != string.Empty)
                {
                    if (resourceClass != null && resourceClass != string.Empty) Text = resourceFileReader.GetValue(resourceClass, keyName);
                    else Text = resourceFileReader.GetValue(keyName);
                }
            }
        }

        #endregion Override Methods
    }
}
