/*
 * Contract for page access and editing: three overloads and a default-page variant look up a
 * publishing page, and five operations change its check-out, publish or delete state. One method
 * lists pages.
 */
using System.Collections.Generic;
using DorneNia.NET.Repositories;

namespace DorneNia.NET.Core
{
    public interface ISiteController
    {
        PublishingPageEntity GetPublishingPage();
        PublishingPageEntity GetPublishingPage(string absoluteUrl);
        PublishingPageEntity GetPublishingPage(string absoluteUrl, bool defaultPage);

        PublishingPageEntity GetDefaultPublishingPage();

        void Checkout(PublishingPageEntity publishingPage);
        void Checkin(PublishingPageEntity publishingPage);
        void UndoCheckout(PublishingPageEntity publishingPage);
        void Publish(PublishingPageEntity publishingPage);
        void Delete(PublishingPageEntity publishingPage);
        /// <summary>
        /// The default implementation leaves checked-out pages out of this list.
        /// </summary>
        List<PublishingPageEntity> GetPublishingPages();
    }
}
