/*
 * Fetches a serial number's contract expiry and customer details through the Zentato network
 * client and wraps the deserialized response in a ContractExpirationAndCustomerInfo entity.
 */
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Exceptions;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Contracts.Entities;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Contracts.DTOs;

namespace Zentato.Publisher.Data.Repositories
{
    /// <summary>
    /// Reads contract expiry and customer details from the Zentato service. Failures throw rather
    /// than return an error result.
    /// </summary>
    internal sealed class ContractsRepository : IContractsRepository
    {
        private readonly IZentatoNetworkClient _zentatoNetworkClient;
        private readonly IJsonSerializer _jsonSerializer;

        public ContractsRepository(IZentatoNetworkClient zentatoNetworkClient, IJsonSerializer jsonSerializer)
        {
            _zentatoNetworkClient = zentatoNetworkClient;
            _jsonSerializer = jsonSerializer;
        }       

        /// <summary>
        /// serialNumber is not checked here; a null or empty value is handed to
        /// GetContractInfoResources as given.
        /// </summary>
        public async Task<ContractExpirationAndCustomerInfo> GetContractExpirationAndCustomerInformationAsync(string serialNumber)
        {
            var resource = new GetContractInfoResources(serialNumber);

            var result = await _zentatoNetworkClient.SendRequestAsync(resource);

            // Any non-success status, 404 included, throws RemoteRequestException carrying the
            // status code. A missing contract is therefore an exception, whereas
            // ProductsRepository returns null for 404.
            if (!result.IsSuccessStatusCode)
                throw new RemoteRequestException(result.StatusCode);

            // The body is deserialized into the DTO first, and the entity is then built from that
            // DTO.
            return new ContractExpirationAndCustomerInfo(_jsonSerializer.Deserialize<ContractExpirationAndCustomerGetResponse>(
                                                                    await result.Content.ReadAsStringAsync()));
        }
    }
}
