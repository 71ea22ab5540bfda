using System.Threading;
using Zentato.Publisher.Application.Abstractions.Services;

namespace Zentato.Publisher.Application.Abstractions.Factory
{
    public interface IPublicationProcessFactory
    {
        /// <summary>Creates the publication service for the type of PublisherConfig.Component, for one run.</summary>
        IBasePublicationService CreatePublicationService(CancellationTokenSource cancellationTokenSource);
    }
}
