/*
 * Maps product, use-right and contract answers from the services into entities. LicenseProduct and
 * ContractExpirationAndCustomerInfo copy fields one for one from their GetResponse and throw
 * NullReferenceException on a null argument. ProductUseRight is instead built from plain ids. No
 * value is validated or transformed on the way.
 */
using System;
using System.Collections.Generic;
using Zentato.Publisher.Model.Contracts.DTOs;
using Zentato.Publisher.Model.Products.DTOs;

namespace Zentato.Publisher.Model.Products.DTOs
{
    public class ProductGetResponse
    {
        public int Id { get; set; }
        public bool Active { get; set; }
        public string Library { get; set; }
        public string ErpCode { get; set; }
        public string DeveloperCustomerId { get; set; }
        public bool PublicationLinkedToLibrary { get; set; }
        public int ProductGroupId { get; set; }
    }

    public class ProductsGetResponse
    {
        public List<ProductGetResponse> Products { get; set; }
    }

    /// <summary>
    /// Carries the same three ids as the ProductUseRight entity.
    /// </summary>
    public class ProductUseRightGetResponse
    {
        public int Id { get; set; }
        public int UseRightProductId { get; set; }
        public int ProductId { get; set; }
    }
}

namespace Zentato.Publisher.Model.Products.Entities
{
    public class LicenseProduct
    {
        public int Id { get; set; }
        public bool Active { get; set; }
        public string Library { get; set; }
        public string ErpCode { get; set; }
        public string DeveloperCustomerId { get; set; }
        public bool PublicationLinkedToLibrary { get; set; }

        /// <summary>
        /// Copies each field unchanged; an inactive product keeps Active false.
        /// </summary>
        public LicenseProduct(ProductGetResponse productGetResponse)
        {
            Id = productGetResponse.Id;
            Active = productGetResponse.Active;
            Library = productGetResponse.Library;
            ErpCode = productGetResponse.ErpCode;
            DeveloperCustomerId = productGetResponse.DeveloperCustomerId;
            PublicationLinkedToLibrary = productGetResponse.PublicationLinkedToLibrary;
        }
    }

    public class ProductUseRight
    {
        public int Id { get; set; }
        public int UseRightProductId { get; set; }
        public int ProductId { get; set; }

        /// <summary>
        /// Takes plain ids rather than a response record, so the caller maps
        /// ProductUseRightGetResponse values onto it.
        /// </summary>
        public ProductUseRight(int id, int useRightProductId, int productId)
        {
            Id = id;
            UseRightProductId = useRightProductId;
            ProductId = productId;
        }
    }
}

namespace Zentato.Publisher.Model.Contracts.DTOs
{
    public class ContractExpirationAndCustomerGetResponse
    {
        /// <summary>
        /// Null when the answer carries no end date.
        /// </summary>
        public DateTime? ContractEndDate { get; set; }
        public string CustomerId { get; set; }
    }
}

namespace Zentato.Publisher.Model.Contracts.Entities
{
    public class ContractExpirationAndCustomerInfo
    {
        public DateTime? ContractEndDate { get; set; }
        public string CustomerId { get; set; }

        /// <summary>
        /// Copies both fields unchanged, including a null end date or customer id.
        /// </summary>
        public ContractExpirationAndCustomerInfo(ContractExpirationAndCustomerGetResponse contractExpirationAndCustomerGetResponse)
        {
            ContractEndDate = contractExpirationAndCustomerGetResponse.ContractEndDate;
            CustomerId = contractExpirationAndCustomerGetResponse.CustomerId;
        }
    }
}
