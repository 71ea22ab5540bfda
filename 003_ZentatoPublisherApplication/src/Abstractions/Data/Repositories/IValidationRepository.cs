/*
 * Declares the publisher authentication check for a serial number, optionally narrowed by
 * component and product ids.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.Results.Entities;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IValidationRepository
    {
        Task<OperationResult> PostPublisherAuthenticateAsync(string serialNumber, int? componentId = null, int? productId = null);
    }
}
