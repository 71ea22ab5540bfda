/*
 * Holds the publication entity, its links to compatible components, the request and response
 * shapes for publications, publication servers, libraries and logs, and the error log entry. A
 * publication read from the service arrives as PublicationGetResponse and becomes a Publication
 * through its copying constructor. Going back out, PublicationPostRequest copies the eight
 * editable fields and PublicationPutRequest adds the id and the finished flag. Most response types
 * carry an error field, and their constructor that takes it fills only that field, leaving every
 * other property at its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.Exceptions;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.Publications.Entities;

namespace Zentato.Publisher.Model.Publications.Entities
{
    /// <summary>
    /// The eight-argument constructor leaves PublicationId at 0 and PublicationFinished at false.
    /// Only the constructor from a PublicationGetResponse, the public setters or
    /// SetPublicationFinished change them.
    /// </summary>
    public class Publication
    {
        public int PublicationId { get; set; }
        public bool IsActive { get; set; }
        public int ComponentId { get; set; }
        public string ActualVersion { get; set; }
        /// <summary>
        /// Length is text here, as in every request and response in this file, and nothing in this
        /// file parses it.
        /// </summary>
        public string Length { get; set; }
        /// <summary>Storage folder (container) of the publication's zipped files.</summary>
        public string LZipDir { get; set; }
        public string BasePath { get; set; }
        public string Version { get; set; }
        public string Observations { get; set; }
        public bool PublicationFinished { get; set; }

        public Publication(bool isActive, int componentId, string actualVersion, string length, string lZipDir, string basePath, string version, string observations)
        {
            IsActive = isActive;
            ComponentId = componentId;
            ActualVersion = actualVersion;
            Length = length;
            LZipDir = lZipDir;
            BasePath = basePath;
            Version = version;
            Observations = observations;
        }

        /// <summary>
        /// Chains to the eight-argument constructor for the shared fields, then copies the two
        /// fields it does not take. PublicationErrors is not carried over, so a response built only
        /// with an error yields a Publication with null strings, ComponentId 0 and false flags.
        /// </summary>
        public Publication(PublicationGetResponse publicationGetResponse)
            : this(publicationGetResponse.IsActive, publicationGetResponse.ComponentId, publicationGetResponse.ActualVersion, publicationGetResponse.Length,
                   publicationGetResponse.LZipDir, publicationGetResponse.BasePath, publicationGetResponse.Version, publicationGetResponse.Observations)
        {
            PublicationId = publicationGetResponse.PublicationId;
            PublicationFinished = publicationGetResponse.PublicationFinished;
        }

        public void SetPublicationFinished(bool publicationFinished) => PublicationFinished = publicationFinished;
    }

    /// <summary>
    /// Ties a publication id to a compatible component and the version of that compatibility.
    /// CompatibleComponentId is nullable, so an entry may name no component.
    /// </summary>
    public class PublicationsComponentsCompatibilities
    {
        public int? CompatibleComponentId { get; set; }
        public string CompatibilityVersion { get; set; }
        public int PublicationId { get; set; }

        public PublicationsComponentsCompatibilities(int? compatibleComponentId, string compatibilityVersion, int publicationId)
        {
            CompatibleComponentId = compatibleComponentId;
            CompatibilityVersion = compatibilityVersion;
            PublicationId = publicationId;
        }

        /// <summary>
        /// Copies the three fields as they are from the compatible component response.
        /// </summary>
        public PublicationsComponentsCompatibilities(CompatibleComponentGetResponse compatibleComponentGetResponse)
            : this(compatibleComponentGetResponse.CompatibleComponentId, compatibleComponentGetResponse.CompatibilityVersion, compatibleComponentGetResponse.PublicationId)
        {
        }
    }
}

namespace Zentato.Publisher.Model.Publications.DTOs.Requests
{
    /// <summary>
    /// Carries the eight editable publication fields but no PublicationId or PublicationFinished.
    /// The parameterless constructor leaves every field at its default, so the object can be filled
    /// property by property.
    /// </summary>
    public class PublicationPostRequest
    {
        public bool IsActive { get; set; }
        public int ComponentId { get; set; }
        public string ActualVersion { get; set; }
        public string Length { get; set; }
        public string LZipDir { get; set; }
        public string BasePath { get; set; }
        public string Version { get; set; }
        public string Observations { get; set; }

        public PublicationPostRequest() { }

        /// <summary>
        /// Every line dereferences publication, so a null argument throws NullReferenceException on
        /// the first assignment.
        /// </summary>
        public PublicationPostRequest(Publication publication)
        {
            IsActive = publication.IsActive;
            ComponentId = publication.ComponentId;
            ActualVersion = publication.ActualVersion;
            Length = publication.Length;
            LZipDir = publication.LZipDir;
            BasePath = publication.BasePath;
            Version = publication.Version;
            Observations = publication.Observations;
        }
    }

    /// <summary>
    /// The base constructor copies the shared eight fields before the id and finished flag are set
    /// here. For example, a Publication with id 42 that is marked finished becomes a request
    /// holding both values plus its other fields.
    /// </summary>
    public class PublicationPutRequest : PublicationPostRequest
    {
        public int PublicationId { get; set; }
        public bool PublicationFinished { get; set; }

        public PublicationPutRequest() { }

        public PublicationPutRequest(Publication publication) : base(publication)
        {
            PublicationId = publication.PublicationId;
            PublicationFinished = publication.PublicationFinished;
        }
    }

    public class PublicationLibraryPostRequest
    {
    }
}

namespace Zentato.Publisher.Model.Publications.DTOs.Responses
{
    /// <summary>
    /// Matches Publication field for field plus an error slot. Publication(PublicationGetResponse)
    /// reads every field except PublicationErrors.
    /// </summary>
    public class PublicationGetResponse
    {
        public int PublicationId { get; set; }
        public bool IsActive { get; set; }
        public int ComponentId { get; set; }
        public string ActualVersion { get; set; }
        public string Length { get; set; }
        public string LZipDir { get; set; }
        public string BasePath { get; set; }
        public string Version { get; set; }
        public string Observations { get; set; }
        public bool PublicationFinished { get; set; }
        public PublicationErrors? PublicationErrors { get; set; }

        public PublicationGetResponse() { }

        public PublicationGetResponse(PublicationErrors publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }

    /// <summary>
    /// The error constructor leaves the PublicationGetResponse list null rather than empty, so the
    /// list must be null-checked before it is iterated.
    /// </summary>
    public class PublicationsGetResponse
    {
        public List<PublicationGetResponse> PublicationGetResponse { get; set; }
        public PublicationErrors? PublicationErrors { get; set; }

        public PublicationsGetResponse() { }

        public PublicationsGetResponse(PublicationErrors publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }

    /// <summary>
    /// With the error constructor Count stays 0, and that can't be told apart from a real zero
    /// without looking at PublicationErrors.
    /// </summary>
    public class PublicationCountGetResponse
    {
        public int Count { get; set; }
        public PublicationErrors? PublicationErrors { get; set; }

        public PublicationCountGetResponse() { }

        public PublicationCountGetResponse(PublicationErrors publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }

    /// <summary>
    /// HasForAll likewise stays false when only an error was set.
    /// </summary>
    public class PublicationActiveForAllResponse
    {
        public bool HasForAll { get; set; }
        public PublicationErrors? PublicationErrors { get; set; }

        public PublicationActiveForAllResponse() { }

        public PublicationActiveForAllResponse(PublicationErrors publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }

    /// <summary>
    /// PublicationId is nullable and stays null when the error constructor is used. Errors come as
    /// an array, so one response can report several.
    /// </summary>
    public class PublicationPostResponse
    {
        public int? PublicationId { get; set; }
        public PublicationErrors[] PublicationErrors { get; set; }

        public PublicationPostResponse() { }

        public PublicationPostResponse(PublicationErrors[] publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }

    /// <summary>
    /// Carries only errors, as an array like the post response.
    /// </summary>
    public class PublicationPutResponse
    {
        public PublicationErrors[] PublicationErrors { get; set; }

        public PublicationPutResponse() { }

        public PublicationPutResponse(PublicationErrors[] publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }

    /// <summary>
    /// Carries at most one error and no payload.
    /// </summary>
    public class PublicationDeleteResponse
    {
        public PublicationErrors? PublicationErrors { get; set; }

        public PublicationDeleteResponse() { }

        public PublicationDeleteResponse(PublicationErrors publicationErrors)
        {
            PublicationErrors = publicationErrors;
        }
    }
}

namespace Zentato.Publisher.Model.PublicationServers.DTOs.Requests
{
    /// <summary>
    /// Holds only the publication id. The parameterless constructor leaves it at 0.
    /// </summary>
    public class PublicationServersPostRequest
    {
        public int PublicationId { get; set; }

        public PublicationServersPostRequest() { }

        public PublicationServersPostRequest(int publicationId)
        {
            PublicationId = publicationId;
        }
    }
}

namespace Zentato.Publisher.Model.PublicationServers.DTOs.Responses
{
    public class PublicationsServersPostResponse
    {
        public PublicationServersErrors? PublicationServersErrors { get; set; }

        public PublicationsServersPostResponse() { }

        public PublicationsServersPostResponse(PublicationServersErrors publicationServersErrors)
        {
            PublicationServersErrors = publicationServersErrors;
        }
    }
}

namespace Zentato.Publisher.Model.PublicationLibraries.DTOs.Responses
{
    public class PublicationLibraryPostRsponse
    {
        public PublicationLibraryErrors? PublicationLibraryErrors { get; set; }

        public PublicationLibraryPostRsponse() { }

        public PublicationLibraryPostRsponse(PublicationLibraryErrors publicationLibraryErrors)
        {
            PublicationLibraryErrors = publicationLibraryErrors;
        }
    }
}

namespace Zentato.Publisher.Model.Logs.DTOs.Requests
{
    /// <summary>
    /// Batches several log entries in one request.
    /// </summary>
    public class PublicationLogsPostRequest
    {
        public List<PublicationLogPostRequest> Logs { get; set; }

        public PublicationLogsPostRequest() { }

        public PublicationLogsPostRequest(IEnumerable<PublicationLogPostRequest> logs)
        {
            // ToList copies the sequence into a new list, so later changes to the source don't
            // reach Logs. A null sequence leaves Logs null rather than empty.
            Logs = logs?.ToList();
        }
    }

    /// <summary>
    /// One log line of a publication. Type is free text here, and CreationDate is whatever DateTime
    /// the caller passes.
    /// </summary>
    public class PublicationLogPostRequest
    {
        public int PublicationId { get; set; }
        public string Type { get; set; }
        public DateTime CreationDate { get; set; }
        public string Description { get; set; }

        public PublicationLogPostRequest() { }

        public PublicationLogPostRequest(int publicationId, string type, DateTime creationDate, string description, int? publicationLogId)
        {
            PublicationId = publicationId;
            Type = type;
            CreationDate = creationDate;
            Description = description;
        }
    }
}

namespace Zentato.Publisher.Model.PublicationLogs.DTOs.Responses
{
    /// <summary>
    /// The error constructor leaves PublicationLogPostResponses null.
    /// </summary>
    public class PublicationLogsPostResponse
    {
        public List<PublicationLogPostResponse> PublicationLogPostResponses { get; set; }
        public PublicationLogsErrors? PublicationLogsErrors { get; set; }

        public PublicationLogsPostResponse() { }

        public PublicationLogsPostResponse(PublicationLogsErrors publicationLogsErrors)
        {
            PublicationLogsErrors = publicationLogsErrors;
        }
    }

    public class PublicationLogPostResponse
    {
    }
}

namespace Zentato.Publisher.Model.Logs.Entities
{
    /// <summary>
    /// Error log written to Log.json.
    /// </summary>
    public class Log
    {
        /// <summary>
        /// AccountId and ProductId are nullable, so an entry can be logged with no account or
        /// product.
        /// </summary>
        public int? AccountId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public bool IsInternalUser { get; set; }
        public int? ProductId { get; set; }
        public string ProductName { get; set; }
        public string Message { get; set; }
        public string InnerException { get; set; }
        /// <summary>
        /// Exception and InnerException are held as strings, so the entry stores text rather than
        /// exception objects.
        /// </summary>
        public string Exception { get; set; }

        public Log(int? accountId, string userId, string userName, bool isInternalUser, int? productId, string productName, string message, string innerException, string exception)
        {
            AccountId = accountId;
            UserId = userId;
            UserName = userName;
            IsInternalUser = isInternalUser;
            ProductId = productId;
            ProductName = productName;
            Message = message;
            InnerException = innerException;
            Exception = exception;
        }
    }
}
