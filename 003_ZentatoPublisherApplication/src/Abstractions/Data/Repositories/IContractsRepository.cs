/*
 * Gets the contract expiration and customer information for a serial number.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.Contracts.Entities;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IContractsRepository
    {
        Task<ContractExpirationAndCustomerInfo> GetContractExpirationAndCustomerInformationAsync(string serialNumber);
    }
}
