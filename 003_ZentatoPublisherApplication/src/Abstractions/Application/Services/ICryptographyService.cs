/*
 * Declares no members, so nothing can be called through it.
 */
namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface ICryptographyService
    {
    }
}
