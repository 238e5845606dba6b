/*
 * Provides a toolbar for editing a publishing page, shown only to authenticated users through its
 * base class. On the first request it reads the checkout flag that BaseWebPartPage writes and
 * decides whether the edit-mode script placeholder appears. At pre-render it fills in the page
 * details, picks which buttons show, and then applies any stored hidden state. Check-in and
 * publish copy field values into the page's list item and check the page in. They then clear the
 * flag and redirect, using a different redirect when the page layout changed.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DorneNia.NET.Web.UserControls;
using DorneNia.NET.Web.Controls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using DorneNia.NET.Repositories;
using DorneNia.NET.Core;
using DorneNia.NET.Services;
using DorneNia.NET.Core.Global.ObjectPersistenceStorage;
using DorneNia.NET.Core.Global.WebContext;

namespace DorneNia.NET.Web.UserControls
{
    public class PageEditingToolbar : AuthenticatedUserControl 
    {
        #region ASP Controls

        protected Literal litVersion;
        protected Literal litStatus;
        protected Literal litContentType;
        protected HyperLink lnkVersionHistory;
        protected HyperLink lnkViewRecycleBin;

        protected Button btnUndoCheckout;
        protected Button btnCheckin;
        protected Button btnPublish;
        protected Button btnDelete;

        protected PlaceHolder plcToolbar;

        protected LinkButton btnHideToolbar;

        protected PlaceHolder plcJavascriptSetEditMode;

        #endregion ASP Controls

        #region Variables and Members

        protected IUserRepository userRepository;

        /// <summary>
        /// These viewers are declared in markup. CheckIn writes each one's FieldValue under its
        /// FieldName, and fldPageLayout also decides which redirect is used.
        /// </summary>
        protected FieldViewer fldPublishingStartDate;
        protected FieldViewer fldPublishingEndDate;
        protected FieldViewer fldPageLayout;
        protected FieldViewer fldIsVisible;
        protected FieldViewer fldIsEnabled;
        protected FieldViewer fldIsWelcomePage;
        protected FieldViewer fldMetaKeywords;
        protected FieldViewer fldMetaDescription;
        protected FieldViewer fldAlwaysPublished;
        protected FieldViewer fldNeverExpired;

        /// <summary>
        /// Redirect runs in a click handler, before GetPageDetails sets litCurrentPageLayout again.
        /// At that point it still holds the layout ID rendered on the previous request.
        /// </summary>
        protected Literal litCurrentPageLayout;
        protected Literal litPageFirstCreated;

        private ISiteController siteController;
        private ISiteRepository siteRepository;
        private IUserService userService;
        private IObjectPersistenceStorage objectPersistenceStorage;
        private IWebContext webContext;

        #endregion Variables and Members

        #region Override Methods

        protected override void OnInit(EventArgs e)
        {
            // Services are created before base.OnInit because, for an unauthenticated user, the
            // base hides the control. The rest of this method, including the handler wiring below,
            // still runs in that case.
            siteController = ControllerFactory.GetSiteController();
            userRepository = RepositoriesFactory.GetUserRepository();
            siteRepository = RepositoriesFactory.GetSiteRepository();
            userService = ServicesFactory.GetUserService();
            objectPersistenceStorage = ObjectPersistenceStorageFactory.GetObjectPersistenceStorage();
            webContext = WebContextFactory.GetWebContext();

            base.OnInit(e);
            btnUndoCheckout.Click += new EventHandler(UndoCheckout_Click);
            btnDelete.Click += new EventHandler(Delete_Click);
            btnCheckin.Click += new EventHandler(CheckIn_Click);
            btnPublish.Click += new EventHandler(Publish_Click);
            btnHideToolbar.Click += new EventHandler(HideShowToolbar_Click);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The checkout flag is read only on the first request, not on button postbacks.
            if (!this.Page.IsPostBack)
            {
                SetPostbackOnFirstCheckout();

                // Without a PageView query value, the flag entry is cleared again. A later Design
                // request then checks out the page, writes "1" and redirects once more.
                if(Request.Params["PageView"] == null)
                    RemovePostbackReference();
            }

            // Clicking Cancel in the confirm dialog makes the script return false, which stops the
            // postback, so Delete_Click never runs.
            btnDelete.Attributes.Add("onclick", "return confirm('Are you sure that you want to delete this page?');");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            GetPageDetails();
            // Called after GetPageDetails, so a stored hidden state overrides the visibility set
            // there.
            GetToolbarVisibility();
        }
        #endregion Override Methods

        #region Event Handlers

        /// <summary>
        /// Handlers run in the postback's event stage, after FieldViewer's OnLoad has rebuilt its
        /// edit controls, so FieldValue reads the posted values.
        /// </summary>
        protected void Publish_Click(object sender, EventArgs e)
        {
            CheckIn(true);
            RemovePostbackReference();
            Redirect();
        }

        protected void CheckIn_Click(object sender, EventArgs e)
        {
            CheckIn(false);
            RemovePostbackReference();
            Redirect();
        }

        /// <summary>
        /// Undo discards field edits and always returns to the absolute path, whatever the layout.
        /// </summary>
        protected void UndoCheckout_Click(object sender, EventArgs e)
        {
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();
            siteController.UndoCheckout(publishingPage);
            RemovePostbackReference();
            webContext.RedirectAbsolutePath();
        }

        /// <summary>
        /// Sends the user to the root path after deletion rather than back to the page.
        /// </summary>
        protected void Delete_Click(object sender, EventArgs e)
        {
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();
            siteController.Delete(publishingPage);            
            webContext.Redirect("/");
        }

        /// <summary>
        /// The new state is also stored, so GetToolbarVisibility applies it on this request and on
        /// later ones.
        /// </summary>
        protected void HideShowToolbar_Click(object sender, EventArgs e)
        {
            SetToolbarVisibility(!plcToolbar.Visible);
        }

        #endregion Event Handlers

        #region Private Methods


        /// <summary>
        /// The "1" written by BaseWebPartPage on first checkout becomes "0" and shows the edit-mode
        /// script placeholder once; "0" or no entry hides it. For example, a Design request sets
        /// "1" and redirects. The redirected request then shows the script and stores "0", and the
        /// next request hides it.
        /// </summary>
        private void SetPostbackOnFirstCheckout()
        {
            SPWeb currentWeb = siteRepository.GetCurrentWeb();
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();
            
            if (currentWeb.Properties[publishingPage.Id] != null)
            {
                if (currentWeb.Properties[publishingPage.Id] == "1")
                {
                    // Unsafe updates allow a GET request to change web properties; they are
                    // switched off right after the update.
                    currentWeb.AllowUnsafeUpdates = true;
                    currentWeb.Properties[publishingPage.Id] = "0";
                    currentWeb.Properties.Update();
                    currentWeb.AllowUnsafeUpdates = false;

                    plcJavascriptSetEditMode.Visible = true;
                }
                else plcJavascriptSetEditMode.Visible = false;
            }
            else
            {
                plcJavascriptSetEditMode.Visible = false;
            }
        }

        /// <summary>
        /// Users without write access leave the entry untouched. For others the value is set to
        /// null, which BaseWebPartPage's null check treats as no flag.
        /// </summary>
        private void RemovePostbackReference()
        {
            if (userService.HasWriteAccess())
            {
                PublishingPageEntity publishingPage = siteController.GetPublishingPage();
                SPWeb currentWeb = siteRepository.GetCurrentWeb();
                currentWeb.AllowUnsafeUpdates = true;
                currentWeb.Properties[publishingPage.Id] = null;
                currentWeb.Properties.Update();
                currentWeb.AllowUnsafeUpdates = false;
            }
        }

        /// <summary>
        /// A missing entry keeps the visibility set by GetPageDetails. A stored value is cast to
        /// bool, the type SetToolbarVisibility writes.
        /// </summary>
        private void GetToolbarVisibility()
        {
            object visible = objectPersistenceStorage.GetFromStorage("ToolbarVisibility");
            if (visible != null)
            {
                plcToolbar.Visible = (bool)visible;
            }
        }

        private void SetToolbarVisibility(bool visible)
        {
            plcToolbar.Visible = visible;
            objectPersistenceStorage.SetInStorage("ToolbarVisibility", plcToolbar.Visible);
        }

        /// <summary>
        /// Writes the ten named viewers first, then the FieldViewer controls among Parent's direct
        /// children. The list item takes the last value written for a field name.
        /// </summary>
        private void CheckIn(bool publish)
        {
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();

            publishingPage.CorrespondingListItem[fldPublishingStartDate.FieldName] = fldPublishingStartDate.FieldValue;
            publishingPage.CorrespondingListItem[fldPublishingEndDate.FieldName] = fldPublishingEndDate.FieldValue;
            publishingPage.CorrespondingListItem[fldPageLayout.FieldName] = fldPageLayout.FieldValue;
            publishingPage.CorrespondingListItem[fldIsVisible.FieldName] = fldIsVisible.FieldValue;
            publishingPage.CorrespondingListItem[fldIsEnabled.FieldName] = fldIsEnabled.FieldValue;
            publishingPage.CorrespondingListItem[fldIsWelcomePage.FieldName] = fldIsWelcomePage.FieldValue;
            publishingPage.CorrespondingListItem[fldMetaKeywords.FieldName] = fldMetaKeywords.FieldValue;
            publishingPage.CorrespondingListItem[fldMetaDescription.FieldName] = fldMetaDescription.FieldValue;
            publishingPage.CorrespondingListItem[fldAlwaysPublished.FieldName] = fldAlwaysPublished.FieldValue;
            publishingPage.CorrespondingListItem[fldNeverExpired.FieldName] = fldNeverExpired.FieldValue;
            
            // Only direct children of Parent whose type is exactly FieldViewer are taken;
            // subclasses and viewers nested deeper are skipped.
            foreach (Control item in Parent.Controls)
            {
                if (item.GetType() == typeof(FieldViewer))
                {
                    FieldViewer fieldControl = (FieldViewer)item;
                    object objectValue = fieldControl.FieldValue;
                    // An empty string becomes null, so the column is cleared rather than set to
                    // "". Values of other types pass through unchanged, and only this second pass
                    // applies the rule.
                    if (objectValue != null && objectValue.GetType() == typeof(string) && objectValue.ToString() == string.Empty) objectValue = null;
                    publishingPage.CorrespondingListItem[fieldControl.FieldName] = objectValue;
                }
            }

            // Publish follows the check-in on the same entity and is not reached if Checkin
            // throws.
            siteController.Checkin(publishingPage);

            if (publish) siteController.Publish(publishingPage);
        }

        private void Redirect()
        {           
            // The posted layout ID is compared, ignoring case, with the ID rendered on the
            // previous request. Only a change uses RedirectAfterPageLayoutChange; a null layout
            // value goes to the absolute path.
            if (fldPageLayout.FieldValue != null)
            {
                string pageLayoutId = (string)fldPageLayout.FieldValue;
                if (litCurrentPageLayout.Text.ToLower() != pageLayoutId.ToLower())
                {
                    webContext.RedirectAfterPageLayoutChange();
                }
                else webContext.RedirectAbsolutePath();
            }
            else webContext.RedirectAbsolutePath();
        }

        private void GetPageDetails()
        {
            PublishingPageEntity publishingPage = siteController.GetPublishingPage();

            // A checked-out page at version "0.1" opened without PageView is redirected to the
            // same path with PageView=Shared. That query value is what the shared-view buttons
            // below require.
            if (publishingPage.PageStatus.PageCurrentStatus == PageCurrentStatus.CheckedOut && publishingPage.Version == "0.1" && Request.Params["PageView"] == null)
                webContext.Redirect(webContext.GetAbsolutePath() + "?PageView=Shared");
            SPWeb currentWeb = siteRepository.GetCurrentWeb();

            litCurrentPageLayout.Text = publishingPage.PageLayout.Id;
            litContentType.Text = publishingPage.ContentType.Value;
            litVersion.Text = publishingPage.Version;
            litStatus.Text = publishingPage.PageStatus.PageCurrentStatusString;
            // The version history link passes the list ID and item ID, plus the request's file
            // path as both FileName and Source.
            lnkVersionHistory.NavigateUrl = currentWeb.Url + "/_layouts/Versions.aspx?list="
                                                           + publishingPage.CorrespondingListItem.ParentList.ID +
                                                           "&ID=" + publishingPage.Id + "&FileName=" + Request.FilePath +
                                                           "&Source=" + Request.FilePath;
            lnkViewRecycleBin.NavigateUrl = currentWeb.Url + "/_layouts/recyclebin.aspx";

            UserEntity currentUser = userRepository.GetCurrentUser();

            // On the first request for a checked-out "0.1" page, only the first-created literal is
            // shown and no button visibility is set here. Its postbacks go through the branch
            // below.
            if (publishingPage.PageStatus.PageCurrentStatus == PageCurrentStatus.CheckedOut 
                && publishingPage.Version == "0.1" && !Page.IsPostBack)
            {
                litPageFirstCreated.Visible = true;
            }
            else
            {
                if (publishingPage.PageStatus.PageCurrentStatus == PageCurrentStatus.CheckedOut)
                {
                    // The toolbar and buttons are shown only to the user holding the checkout, and
                    // the four buttons also need PageView=Shared. For example, the owner with
                    // PageView=Shared gets the toolbar and all four buttons. The owner without
                    // PageView gets the toolbar alone, and any other user gets nothing from this
                    // branch.
                    if (currentUser.Username == publishingPage.PageStatus.CheckedOutTo.Username)
                    {
                        if (Request.Params["PageView"] != null)
                        {
                            if (Request.Params["PageView"] == "Shared")
                            {
                                btnUndoCheckout.Visible = true;
                                btnCheckin.Visible = true;
                                btnPublish.Visible = true;
                                btnDelete.Visible = true;
                            }
                        }
                        plcToolbar.Visible = true;
                    }
                }
                else if (publishingPage.PageStatus.PageCurrentStatus == PageCurrentStatus.PendingApproval)
                {
                    // Pending approval shows Publish and Delete to any user reaching this point,
                    // without changing plcToolbar's visibility.
                    btnPublish.Visible = true;
                    btnDelete.Visible = true;
                }
            }
        }
        #endregion Private Methods
    }
}
