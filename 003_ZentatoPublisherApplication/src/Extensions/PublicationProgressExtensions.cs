/*
 * Advances a shared PublicationProgressInfo by one item, for either a processed file or an
 * uploaded item, and copies that item's name and size into it; for uploads it also copies the MD5
 * and the upload flag. Both methods change and return the same instance, and the percentage they
 * compute depends on TotalItems.
 */
using Zentato.Publisher.Model.Commom.Entities;
using System;
using System.IO;

namespace Zentato.Publisher.Application.Extensions
{
    internal static class PublicationProgressExtensions
    {
        public static PublicationProgressInfo Progress(this PublicationProgressInfo publicationProgressInfo, FileInfo file)
        {
            // ArgumentNullException is thrown without a parameter name when either argument is
            // null.
            if (publicationProgressInfo == null || file == null)
                throw new ArgumentNullException();

            publicationProgressInfo.SetCurrentItem(publicationProgressInfo.CurrentItem + 1);

            publicationProgressInfo.SetDescription(file.Name);
            publicationProgressInfo.SetSize(file.Length);

            // Integer division truncates, so item 1 of 3 gives 33. Once CurrentItem reaches or
            // passes TotalItems, the value is fixed at 100, which also keeps a TotalItems of zero
            // from ever being the divisor.
            publicationProgressInfo.SetPercentage(publicationProgressInfo.CurrentItem < publicationProgressInfo.TotalItems ? (100 * publicationProgressInfo.CurrentItem) / publicationProgressInfo.TotalItems : 100);

            // A truncated zero is raised to 1, so item 1 of 150 shows 1 rather than 0.
            if (publicationProgressInfo.Percentage < 1)
                publicationProgressInfo.SetPercentage(1);

            return publicationProgressInfo;
        }

        public static PublicationProgressInfo SetUploadProgress(this PublicationProgressInfo publicationProgressInfo, UploaderItem uploaderItem)
        {
            if (publicationProgressInfo == null || uploaderItem == null)
                throw new ArgumentNullException();

            publicationProgressInfo.SetCurrentItem(publicationProgressInfo.CurrentItem + 1);

            publicationProgressInfo.SetDescription(uploaderItem.Name);
            publicationProgressInfo.SetSize(uploaderItem.Size);
            publicationProgressInfo.SetMD5(uploaderItem.MD5);
            publicationProgressInfo.SetUploaded(uploaderItem.Uploaded);

            // Uses the same percentage rule as Progress, including the 100 cap and the minimum of
            // 1.
            publicationProgressInfo.SetPercentage(publicationProgressInfo.CurrentItem < publicationProgressInfo.TotalItems ? (100 * publicationProgressInfo.CurrentItem) / publicationProgressInfo.TotalItems : 100);

            if (publicationProgressInfo.Percentage < 1)
                publicationProgressInfo.SetPercentage(1);

            return publicationProgressInfo;
        }
    }
}
