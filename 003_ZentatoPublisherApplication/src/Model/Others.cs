/*
 * Collects small records exchanged with the services: calendar days, publisher validation, shared
 * access signatures, plugin control and plugin data, update answers and the model-level error
 * enums. Response records are plain property bags, and the entity constructors copy values from
 * their parameters. PluginControl is the only type with behavior: it turns itself into an XML
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Zentato.Publisher.Model.Date.Enums;

namespace Zentato.Publisher.Model.Date.DTOs
{
    /// <summary>
    /// DayType is text here, while the Date entity holds it as eDayType.
    /// </summary>
    public class DateGetResponse
    {
        public DateTime BaseDate { get; set; }
        public string DayType { get; set; }
        public DateTime NextBusinessDay { get; set; }
    }
}

namespace Zentato.Publisher.Model.Date.Entities
{
    public class Date
    {
        public eDayType DayType { get; set; }
        public DateTime NextBusinessDay { get; set; }

        public Date(DateTime baseDate, eDayType dayType, DateTime nextBusinessDay)
        {
            DayType = dayType;
            NextBusinessDay = nextBusinessDay;
        }
    }
}

namespace Zentato.Publisher.Model.Date.Enums
{
    /// <summary>Kind of day as the calendar service names it.</summary>
    public enum eDayType
    {
        /// <summary>
        /// The accent is part of this member's name, so parsing text by name matches only the
        /// accented form.
        /// </summary>
        Útil,
        FimDeSemana,
        Feriado
    }
}

namespace Zentato.Publisher.Model.Results.DTOs
{
    public class PublisherValidationRequest
    {
        public string SerialNumber { get; set; }
        /// <summary>
        /// The ids travel as strings in this request, while IValidationRepository takes them as
        /// nullable ints.
        /// </summary>
        public string ComponentId { get; set; }
        public string ProductId { get; set; }

        public PublisherValidationRequest(string serialNumber, string componentId, string productId)
        {
            SerialNumber = serialNumber;
            ComponentId = componentId;
            ProductId = productId;
        }
    }
}

namespace Zentato.Publisher.Model.Results.Entities
{
    /// <summary>
    /// Success is stored apart from StatusCode and is not derived from it.
    /// </summary>
    public class OperationResult
    {
        public bool Success { get; set; }
        public int StatusCode { get; set; }
        public string StatusMessage { get; set; }

        public OperationResult(bool success, int statusCode, string statusMessage)
        {
            Success = success;
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }
    }
}

namespace Zentato.Publisher.Model.SharedAccessSignature.DTOs
{
    public class SharedAccessSignatureResponse
    {
        /// <summary>Token with its leading '?'.</summary>
        public string SasToken { get; set; }
        /// <summary>
        /// With the token's leading '?', the token can be appended directly to this URI to form a
        /// signed address.
        /// </summary>
        public string ContainerUri { get; set; }
        /// <summary>Seconds the token stays valid.</summary>
        public int ExpiresIn { get; set; }
    }
}

namespace Zentato.Publisher.Model.SharedAccessSignature.Entities
{
    public class SharedAccessSignature
    {
        public string SasToken { get; set; }
        public string ContainerUri { get; set; }

        public SharedAccessSignature(string sasToken, string containerUri, int expiresIn)
        {
            SasToken = sasToken;
            ContainerUri = containerUri;
        }
    }
}

namespace Zentato.Publisher.Model.Plugin.Entities
{
    /// <summary>
    /// Plugin control file of a catalog: its library and the product keys of its system plugins.
    /// </summary>
    public class PluginControl
    {
        public string LibraryId { get; set; }
        /// <summary>
        /// Each key is written as a ProductKey element inside ProductKeys.
        /// </summary>
        [XmlArrayItem("ProductKey")]
        public List<string> ProductKeys { get; set; }

        /// <summary>
        /// Needed by XmlSerializer; leaves ProductKeys null, which the serializer then omits.
        /// </summary>
        public PluginControl() { }

        public PluginControl(string libraryId, List<string> productKeys)
        {
            LibraryId = libraryId;
            ProductKeys = productKeys;
        }

        /// <summary>
        /// A StringWriter reports UTF-16, so the XML declaration says encoding utf-16 even if the
        /// string is later saved in another encoding.
        /// </summary>
        public string ConvertToXmlString()
        {
            // using var disposes the writer when the method returns, after ToString has read the
            // text.
            using var writer = new StringWriter();
            new XmlSerializer(typeof(PluginControl)).Serialize(writer, this);
            return writer.ToString();
        }
    }

    /// <summary>
    /// Version and release annotation read from a plugin's plugin.data.
    /// </summary>
    public class PluginData
    {
        public string Version { get; set; }
        public string ReleaseAnnotation { get; set; }

        public PluginData(string version, string releaseAnnotation)
        {
            Version = version;
            ReleaseAnnotation = releaseAnnotation;
        }
    }
}

namespace Zentato.Publisher.Model.Exceptions
{
    /// <summary>
    /// None is 0. The response fields are nullable, so a reader must handle both null and None.
    /// </summary>
    public enum ComponentsErrors
    {
        None,
        InvalidParameters,
        IncorrectFormat,
        GetComponentsFailed,
        PublicationIdMustBeGreaterThanZero,
        CompatibleComponentIdMustBeGreaterThanZero,
        GetCompatibleComponentsFailed,
        InternalServerError
    }

    public enum ComponentTypeErrors
    {
        InvalidParameters,
        GetComponentTypeFailed
    }

    /// <summary>
    /// Shares its name with the application PublicationErrors, so code importing both namespaces
    /// must qualify it.
    /// </summary>
    public enum PublicationErrors
    {
        InvalidSerialNumber,
        InvalidComponentId,
        InvalidPublicationId,
        InvalidYear,
        InvalidBody,
        PublicationDatabaseConnectionError,
        PublicationCountDatabaseConnectionError,
        PublicationPostError,
        PublicationPutError,
        PublicationDeleteError
    }

    public enum PublicationServersErrors
    {
        InvalidComponentId,
        InvalidRequest,
        PublicationServersSaveError
    }

    public enum PublicationLogsErrors
    {
        InvalidRequest,
        PublicationLogsSaveFailed
    }

    public enum PublicationLibraryErrors
    {
        InvalidRequest,
        PublicationLibrarySaveError
    }
}

namespace Zentato.Publisher.Model.ApplicationVersionsReleases.DTOs
{
    /// <summary>
    /// The update service's answer when a newer version of the application exists.
    /// </summary>
    public class ApplicationVersionGetResponse
    {
        /// <summary>
        /// Address to fetch the newer version from.
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
