/*
 * Looks up publishing pages through the site repository and refuses disabled, unpublished or
 * expired pages to ordinary and anonymous users. It also drives check-out, check-in, publish and
 * delete on each page's list item and file. Both repositories come from the repositories factory
 * when the controller is built, and every method shares them. The no-argument and default-page
 * lookups read the current absolute URL and then call the three-argument GetPublishingPage, which
 * does all the availability checks. Check-in and publish write the current user's name into their
 * comments.
 */
using System;
using System.Collections.Generic;
using DorneNia.NET.Repositories;
using DorneNia.NET.Core.Global;
using DorneNia.NET.Core.Exceptions;

namespace DorneNia.NET.Core
{
    public class DefaultSiteController : ISiteController
    {
        private ISiteRepository siteRepository;
        private IUserRepository userRepository;

        public DefaultSiteController()
        {
            siteRepository = RepositoriesFactory.GetSiteRepository();
            userRepository = RepositoriesFactory.GetUserRepository();
        }

        #region ISiteController Members

        public PublishingPageEntity GetPublishingPage()
        {
            string absoluteUrl = Functions.GetAbsoluteUri();

            return this.GetPublishingPage(absoluteUrl, false);
        }
        public PublishingPageEntity GetPublishingPage(string absoluteUrl)
        {
            return this.GetPublishingPage(absoluteUrl, false);
            
        }
        public PublishingPageEntity GetPublishingPage(string absoluteUrl, bool defaultPage)
        {
            PublishingPageEntity publishingPage = siteRepository.GetPublishingPage(absoluteUrl, defaultPage);



            #region start check here
            // Admins and approvers never set this flag, so they skip every availability check and
            // can load disabled, unpublished or expired pages. Anonymous callers (a null user) and
            // all other users are checked.
            bool hasPermissionToAccess = false;

            // When the repository finds no page, null is returned with no checks and no exception.
            if (publishingPage != null)
            {

                UserEntity user = userRepository.GetCurrentUser();

                if (user != null)
                {
                    if (!user.IsAdmin && !user.IsApprover)
                        hasPermissionToAccess = true;
                }
                else
                {
                    hasPermissionToAccess = true;
                }

                if (hasPermissionToAccess)
                {
                    if (!publishingPage.Enabled)
                        throw new PageNotAvailableException("This page is not enabled.");

                    // is page published

                    if (!publishingPage.AlwaysPublished)
                    {
                        // The start date is compared with local DateTime.Now. For example, a start
                        // date one hour ahead throws here unless AlwaysPublished is set.
                        if (publishingPage.PublishingStartDate > DateTime.Now)
                            throw new PageNotAvailableException("This page is not yet published.");
                    }

                    // is page expired

                    if (!publishingPage.NeverExpired)
                    {
                        if (publishingPage.PublishingEndDate < DateTime.Now)

                            throw new PageNotAvailableException("This page is expired.");
                    }

                    #endregion start check here

                }
            }

            return publishingPage;
        }

        public PublishingPageEntity GetDefaultPublishingPage()
        {
            string absoluteUrl = Functions.GetAbsoluteUri();

            return this.GetPublishingPage(absoluteUrl, true);
        }

        public void Checkout(PublishingPageEntity publishingPage)
        {
            // The file is checked out only when the page is not already checked out, so a second
            // call does nothing.
            if (publishingPage.PageStatus.PageCurrentStatus != PageCurrentStatus.CheckedOut)
            {
                publishingPage.CorrespondingListItem.File.CheckOut();
            }
        }

        public void Checkin(PublishingPageEntity publishingPage)
        {
            // Nothing happens unless the page is checked out. The list item and its file are
            // updated before CheckIn, and the check-in comment carries the current user's name.
            if (publishingPage.PageStatus.PageCurrentStatus == PageCurrentStatus.CheckedOut)
            {
                UserEntity user = this.userRepository.GetCurrentUser();

                publishingPage.CorrespondingListItem.Update();
                publishingPage.CorrespondingListItem.File.Update();
                publishingPage.CorrespondingListItem.File.CheckIn("Checked in by " + user.Username + ".");
            }
        }

        public void UndoCheckout(PublishingPageEntity publishingPage)
        {
            // Unlike Checkout and Checkin, this method does not look at the page status first.
            publishingPage.CorrespondingListItem.File.UndoCheckOut();
        }

        public void Publish(PublishingPageEntity publishingPage)
        {
            UserEntity user = this.userRepository.GetCurrentUser();
            publishingPage.CorrespondingListItem.File.Publish("Published by " + user.Username + ".");
        }

        public void Delete(PublishingPageEntity publishingPage)
        {
            publishingPage.CorrespondingListItem.Delete();
        }

        public List<PublishingPageEntity> GetPublishingPages()
        {
            Microsoft.SharePoint.SPWeb web = this.siteRepository.GetCurrentWeb();

            List<PublishingPageEntity> publishingPages = this.siteRepository.GetPublishingPages(web.Url);

            List<PublishingPageEntity> resultPage = new List<PublishingPageEntity>();
            
            // Checked-out pages are dropped, so the result holds only pages from the current web's
            // URL that are not checked out.
            foreach (PublishingPageEntity p in publishingPages)
            {
                if (p.PageStatus.PageCurrentStatus != PageCurrentStatus.CheckedOut)
                {
                    resultPage.Add(p);
                }
            }
                

            return resultPage;
        }

        #endregion
    }
}
