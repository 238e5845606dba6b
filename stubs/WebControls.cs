// Stand-in for SharePoint's page bases and field controls, and for ASP.NET's WebPartManager, which
// Mono's System.Web lacks. Not SharePoint's or Microsoft's code.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid, Display, Edit, New }

    public class LayoutsPageBase : Page
    {
    }

    /// <summary>
    /// An edit control for one field of a list item: a check box for a yes/no field, else a text
    /// box, filled with the stored value.
    /// </summary>
    public class BaseFieldControl : Control, INamingContainer
    {
        private CheckBox checkBox;
        private TextBox textBox;

        public BaseFieldControl(SPField field)
        {
            Field = field;
            ID = "fc" + field.InternalName;
        }

        public SPField Field { get; private set; }

        public object ListItemFieldValue
        {
            get { return Field.Item[Field.InternalName]; }
        }

        /// <summary>
        /// The posted value, typed for the field.
        /// </summary>
        public object Value
        {
            get
            {
                EnsureChildControls();
                if (checkBox != null) return checkBox.Checked;
                if (Field.Type == SPFieldType.Integer) return int.Parse(textBox.Text);
                if (Field.Type == SPFieldType.DateTime) return DateTime.Parse(textBox.Text);
                return textBox.Text;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            object stored = ListItemFieldValue;
            if (Field.Type == SPFieldType.Boolean)
                Controls.Add(checkBox = new CheckBox { ID = "value", Checked = stored is bool && (bool)stored });
            else
                Controls.Add(textBox = new TextBox { ID = "value", Text = stored == null ? string.Empty : stored.ToString() });
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPartPage : Page
    {
    }
}

namespace System.Web.UI.WebControls.WebParts
{
    /// <summary>
    /// Put once on a page (the master page does); its display mode is the request's DisplayMode
    /// parameter, Browse when absent.
    /// </summary>
    public class WebPartManager : Control
    {
        public static WebPartManager GetCurrentWebPartManager(Page page)
        {
            if (page == null) throw new ArgumentNullException("page");
            return (WebPartManager)page.Items[typeof(WebPartManager)];
        }

        public WebPartDisplayMode DisplayMode
        {
            get { return new WebPartDisplayMode(Page.Request.QueryString["DisplayMode"] ?? "Browse"); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.Items[typeof(WebPartManager)] = this;
        }
    }

    public class WebPartDisplayMode
    {
        internal WebPartDisplayMode(string name) { Name = name; }
        public string Name { get; private set; }
    }
}
