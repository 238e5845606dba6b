/*
 * Hides the control for users who are not authenticated. base.OnInit runs only when the user
 * service reports an authenticated user, so for others the Init event is not raised and Visible is
 * set to false.
 */
using System;
using DorneNia.NET.Services;

namespace DorneNia.NET.Web.UserControls
{
    public class AuthenticatedUserControl : BaseUserControl
    {
        #region Variables and Members
        private IUserService userService;


        #endregion Variables and Members

        #region Override Methods

        protected override void OnInit(EventArgs e)
        {
            userService = ServicesFactory.GetUserService();

            if (userService.IsAuthenticated())
            {
                base.OnInit(e);
            }
            else this.Visible = false;
        }

        #endregion Override Methods
    }
}
