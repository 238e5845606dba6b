using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using DorneNia.NET.Repositories;
using DorneNia.NET.Services;

namespace DorneNia.NET.Web.Controls
{
    /// <summary>
    /// Shows a publishing field as text in display mode, or as an editing control outside display
    /// mode.
    /// </summary>
    public class FieldViewer : Control
    {
        #region Variables and Members
        private string fieldName;
        private string fieldDisplayName;
        private Literal fieldValueLiteral;
        BaseFieldControl customFieldControl;
        private bool showOnlyInEdit = false;

        private ISiteRepository siteRepository;
        private ISiteService siteService;

        #endregion  Variables and Members

        #region Properties
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public string FieldDisplayName
        {
            set { fieldDisplayName = value; }
        }

        public object FieldValue
        {
            get
            {
                // Outside edit mode the value is the one stored in the current page's list item,
                // so a check-in made there keeps it.
                if (SPContext.Current.FormContext.FormMode == SPControlMode.Edit)
                {
                    // Assumes OnLoad has created the control; before that the field control is
                    // null and this throws.
                    if (customFieldControl.Field.Type == SPFieldType.DateTime)
                    {
                        // Dates are read from the calendar that AddCalendarControl added as the
                        // first child.
                        return ((Calendar)this.Controls[0]).SelectedDate;
                    }
                    else return customFieldControl.Value;
                }

                return SPContext.Current.ListItem[fieldName];
            }
        }

        public bool ShowOnlyInEdit
        {
            set { showOnlyInEdit = value; }
        }

        #endregion Properties

        #region Override Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            fieldValueLiteral = new Literal();
            siteRepository = RepositoriesFactory.GetSiteRepository();
            siteService = ServicesFactory.GetSiteService();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Display-mode text is rendered only on first load and only when the field is not
            // limited to edit mode.
            if (SPContext.Current.FormContext.FormMode == SPControlMode.Display && !Page.IsPostBack)
            {
                if (!showOnlyInEdit)
                {
                    fieldValueLiteral.Text = siteService.GetPublishingFieldValue(fieldName);
                    this.Controls.Add(fieldValueLiteral);
                }
            }
            else if (SPContext.Current.FormContext.FormMode != SPControlMode.Display)
            {
                // Edit controls are created on every request outside display mode, so the first
                // one shows them and CheckIn reads FieldValue on the postback. The lookup uses the
                // display name, while the item is written under FieldName.
                customFieldControl = siteService.GetPublishingFieldControl(fieldDisplayName);

                if (customFieldControl != null)
                {
                    if (customFieldControl.Field.Type == SPFieldType.DateTime)
                    {
                        AddCalendarControl(customFieldControl);
                    }
                    else this.Controls.Add(customFieldControl);
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        #endregion Override Methods

        #region Private Methods

        private void AddCalendarControl(BaseFieldControl fieldControl)
        {
            Calendar newCalendar = new Calendar();
            // The ID comes from the field title, so two date fields with the same title on one
            // page get the same ID.
            newCalendar.ID = "cal" + fieldControl.Field.Title;
            object fieldValue = fieldControl.ListItemFieldValue;

            // An empty date leaves the calendar with its default selection.
            if (fieldValue != null) newCalendar.SelectedDate = (DateTime)fieldValue;
            this.Controls.Add(newCalendar);
        }
        #endregion Private Methods
    }
}
