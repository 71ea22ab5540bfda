/*
 * No members of its own; it is the base publication contract under this type.
 */
namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface ISystemPublicationService : IBasePublicationService
    {
    }
}
