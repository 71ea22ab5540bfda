/*
 * Sends a publisher authentication check to the update service and turns the reply into an
 * OperationResult that holds success, status code and body text.
 */
using System;
using System.Threading.Tasks;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.Results.DTOs;
using Zentato.Publisher.Model.Results.Entities;


namespace Zentato.Publisher.Data.Repositories
{
    internal sealed class ValidationRepository : IValidationRepository
    {
        private readonly IUpdateFunctionNetworkClient _updateFunctionNetworkClient;

        private readonly IJsonSerializer _jsonSerializer;

        public ValidationRepository(
            IUpdateFunctionNetworkClient updateFunctionNetworkClient,
            IJsonSerializer jsonSerializer)
        {
            _updateFunctionNetworkClient = updateFunctionNetworkClient;
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Ids are sent as strings, and a null id stays null in the request. Success follows the
        /// reply's status code, so a refusal (401/403) is not a success.
        /// </summary>
        public async Task<OperationResult> PostPublisherAuthenticateAsync(string serialNumber, int? componentId = null, int? productId = null)
        {
            try
            {
                var resource = new PostPublisherAuthenticateResource(
                    new PublisherValidationRequest(serialNumber, componentId?.ToString(), productId?.ToString()), _jsonSerializer);

                var remoteReponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

                // The body is read synchronously through Result and kept as text for any status,
                // so error details from the service reach the caller.
                return new OperationResult(remoteReponse.IsSuccessStatusCode, (int)remoteReponse.StatusCode, remoteReponse.Content.ReadAsStringAsync().Result);
            }
            catch(Exception) //Must not break app functioning
            {
                // Any exception, whether from building the request, sending it or reading the
                // reply, becomes a failed result with status 500 and no body instead of
                // propagating.
                return new OperationResult(false, 500, null);
            }
        }
    }
}
