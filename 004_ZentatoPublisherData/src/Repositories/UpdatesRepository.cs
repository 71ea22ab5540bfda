/*
 * Asks the update service for the release that matches an application name and version, and
 * returns the raw reply object without mapping it to an entity.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Exceptions;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.ApplicationVersionsReleases.DTOs;

namespace Zentato.Publisher.Data.Repositories
{
    internal sealed class UpdatesRepository : IUpdatesRepository
    {
        private readonly IUpdateFunctionNetworkClient _updateFunctionNetworkClient;

        private readonly IJsonSerializer _jsonSerializer;

        public UpdatesRepository(IUpdateFunctionNetworkClient updateFunctionNetworkClient, IJsonSerializer jsonSerializer)
        {
            _updateFunctionNetworkClient = updateFunctionNetworkClient;
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Returns null on Not Found; every other failure, including a non-success status or bad
        /// JSON, reaches the caller only as a CustomException.
        /// </summary>
        public async Task<ApplicationVersionGetResponse> GetUpdateAsync(string version, string applicationName)
        {
            try
            {
                var resource = new GetUpdatesResource(version, applicationName);

                var remoteReponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

                if (remoteReponse.StatusCode == HttpStatusCode.NotFound)
                    return null;

                // This exception is thrown inside the try, so the catch below wraps it again;
                // callers never see RemoteRequestException from this method.
                if (!remoteReponse.IsSuccessStatusCode)
                    throw new RemoteRequestException(remoteReponse.StatusCode);

                var applicationVersionGetResponseString = await remoteReponse.Content.ReadAsStringAsync();

                return _jsonSerializer.Deserialize<ApplicationVersionGetResponse>(applicationVersionGetResponseString);
            }
            catch(Exception ex)
            {
                // Every cause is reported as InconsistentData, so the kind of error does not
                // reflect the status code.
                throw new Application.Exceptions.CustomException<Application.Exceptions.Errors.UpdateErrors>(Application.Exceptions.Errors.UpdateErrors.InconsistentData, ex);
            }

        }
    }
}
