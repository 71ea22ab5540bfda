/*
 * Exception that carries the HTTP status of a failed remote call; the message text holds only the
 * status, and any extra detail stays in MessageErro.
 */
using System;
using System.Net;

namespace Zentato.Publisher.Data.Exceptions
{
    public class RemoteRequestException : Exception
    {
        public HttpStatusCode HttpStatusCode { get; }

        public string MessageErro { get; }

        /// <summary>
        /// For a 404 the message reads "Error to complete request. Status code: NotFound", because
        /// the enum formats as its member name.
        /// </summary>
        public RemoteRequestException(HttpStatusCode httpStatusCode, string messageErro = "")
            : base(string.Format("Error to complete request. Status code: {0}", httpStatusCode)) 
        {
            this.HttpStatusCode = httpStatusCode;
            this.MessageErro = messageErro;
        }
    }
}
