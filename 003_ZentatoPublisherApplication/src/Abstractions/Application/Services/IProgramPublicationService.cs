/*
 * An empty extension of IBasePublicationService that only gives a separate type.
 */
namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IProgramPublicationService : IBasePublicationService
    {
    }
}
