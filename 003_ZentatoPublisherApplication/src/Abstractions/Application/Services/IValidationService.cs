/*
 * Checks whether a system may be published and whether a publication may be generated, and
 * validates the publisher. Each check is keyed by serial number, with nullable library, component
 * or product ids.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.Results.Entities;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IValidationService
    {
        Task<bool> CanPublishSystemAsync(string serialNumber, string libraryId, int? productId);
        Task<bool> CanGeneratePublicationAsync(string serialNumber, string libraryId, int? productId);
        Task<OperationResult> ValidatePublisherAuthenticationAsync(string serialNumber, int? componentId = null, int? productId = null);
    }
}
