/*
 * Turns the remote contract-expiration reply into its domain entity, copying the contract end date
 * and the customer id.
 */
using Zentato.Publisher.Model.Contracts.DTOs;
using Zentato.Publisher.Model.Contracts.Entities;

namespace Zentato.Publisher.Data.Extensions
{
    internal static class ContractExpirationAndCustomerInformationExtensions
    {
        internal static ContractExpirationAndCustomerInfo MapToEntity(this ContractExpirationAndCustomerInfoGetResponse contractExpirationAndCustomerInfoGetResponse)
        {
            // A missing reply maps to null rather than throwing, so callers must null-check the
            // result.
            if (contractExpirationAndCustomerInfoGetResponse is null) return null;

            return new ContractExpirationAndCustomerInfo(contractExpirationAndCustomerInfoGetResponse.ContractEndDate, contractExpirationAndCustomerInfoGetResponse.CustomerId);
        }
    }
}
