namespace Zentato.Publisher.Infraestructure.Helpers
{
    using System;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Resources.PublisherResources;

    /// <summary>
    /// Writes an error to the log file and gives the error dialog its message.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of a CustomException is its error code; the text of that code is taken from
        /// the resources when they hold one.
        /// </summary>
        public static string HandleException(this CustomException exception, ILogService logService)
        {
            logService.Log(exception);

            return PublisherResources.ResourceManager.GetString(exception.Message, PublisherResources.Culture) ?? exception.Message;
        }

        public static string HandleException(this Exception exception, ILogService logService)
        {
            logService.Log(exception);

            return exception.Message;
        }
    }
}
