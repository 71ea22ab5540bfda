/*
 * Declares the lookup of an application update by the current version and the application name.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.ApplicationVersionsReleases.DTOs;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IUpdatesRepository
    {
        Task<ApplicationVersionGetResponse> GetUpdateAsync(string version, string applicationName);
    }
}
