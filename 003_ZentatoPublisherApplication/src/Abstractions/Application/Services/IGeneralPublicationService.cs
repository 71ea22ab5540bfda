/*
 * Adds no members to IBasePublicationService; it only gives a distinct type.
 */
namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IGeneralPublicationService : IBasePublicationService
    {
    }
}
