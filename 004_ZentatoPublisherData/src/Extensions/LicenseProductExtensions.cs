/*
 * Maps remote license-product replies, one at a time or as a sequence, into LicenseProduct
 * entities by copying each field in constructor order.
 */
using Zentato.Publisher.Model.Products.DTOs;
using System.Collections.Generic;
using Zentato.Publisher.Model.Products.Entities;

namespace Zentato.Publisher.Data.Extensions
{
    internal static class LicenseProductExtensions
    {
        internal static LicenseProduct MapToEntity(this LicenseProductGetResponse licenseProductGetResponse)
        {
            if (licenseProductGetResponse is null) return null;

            return new LicenseProduct(licenseProductGetResponse.Id, licenseProductGetResponse.Name, licenseProductGetResponse.Active, licenseProductGetResponse.Library, licenseProductGetResponse.ErpCode, licenseProductGetResponse.DeveloperCustomerId, licenseProductGetResponse.PublicationLinkedToLibrary, licenseProductGetResponse.InstallationName);
        }

        /// <summary>
        /// A null input yields null, not an empty list; an empty sequence yields an empty list.
        /// </summary>
        internal static IEnumerable<LicenseProduct> MapToEntities(this IEnumerable<LicenseProductGetResponse> licenseProductsGetResponse)
        {
            if (licenseProductsGetResponse is null) return null;

            var entities = new List<LicenseProduct>();

            // The input is enumerated once, eagerly, and a null element becomes a null entry
            // because MapToEntity passes nulls through.
            foreach (var licenseProductdResponse in licenseProductsGetResponse)
            {
                entities.Add(licenseProductdResponse.MapToEntity());
            }

            return entities;
        }
    }
}
