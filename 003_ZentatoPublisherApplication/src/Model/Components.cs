/*
 * Models components and the files of a publication run, maps the component service's answers onto
 * them, and holds the component enums and compatible component records. Component and
 * ComponentType are built from the GetResponse records, with the type name parsed into
 * eComponentType, which later selects the publication service. ComponentFile and
 * ComponentFilesList are read and written by XmlSerializer as the saved control list. Errors
 * travel as nullable enum fields on each response, null unless an error constructor or the sender
 * sets them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.Components.DTOs.Responses;
using Zentato.Publisher.Model.Components.Enums;
using Zentato.Publisher.Model.Exceptions;
using Zentato.Publisher.Model.Publications.Entities;

namespace Zentato.Publisher.Model.Components.Entities
{
    /// <summary>
    /// A component with its type. The protected constructor is shared with GeneralComponent, and
    /// the public one maps a service answer.
    /// </summary>
    public class Component
    {
        public int ComponentId { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public ComponentType ComponentType { get; set; }
        public int ComponentTypeId { get; set; }

        protected Component(string name, string friendlyName, int componentId, ComponentType componentType, int componentTypeId)
        {
            Name = name;
            FriendlyName = friendlyName;
            ComponentId = componentId;
            ComponentType = componentType;
            ComponentTypeId = componentTypeId;
        }

        /// <summary>
        /// A response without type data gives a null ComponentType while ComponentTypeId is still
        /// copied. Code that reads ComponentType.EComponentType, such as PublicationProcessFactory,
        /// then throws NullReferenceException. A null componentGetResponse throws in this
        /// initializer.
        /// </summary>
        public Component(ComponentGetResponse componentGetResponse)
            : this(componentGetResponse.Name,
                   componentGetResponse.FriendlyName,
                   componentGetResponse.ComponentId,
                   componentGetResponse.ComponentTypeGetResponse == null ? null : new ComponentType(componentGetResponse.ComponentTypeGetResponse),
                   componentGetResponse.ComponentTypeId)
        {
        }

        public void SetComponentId(int componentId) => ComponentId = componentId;
        public void SetComponentName(string name) => Name = name;
        public void SetComponentFriendlyName(string friendlyName) => FriendlyName = friendlyName;
    }

    /// <summary>
    /// A component built on the client from its parts rather than from a service answer.
    /// </summary>
    public class GeneralComponent : Component
    {
        public GeneralComponent(string name, string friendlyName, int componentId, ComponentType componentType, int componentTypeId)
            : base(name, friendlyName, componentId, componentType, componentTypeId)
        {
        }
    }

    public class ComponentType
    {
        public int ComponentTypeId { get; set; }
        public int MaxPublications { get; set; }
        public string Name { get; set; }
        /// <summary>The type's name read as an eComponentType (case ignored); an unknown name gives General.</summary>
        public eComponentType EComponentType { get; set; }

        /// <summary>
        /// Copies the service values unchanged; a null argument throws NullReferenceException.
        /// </summary>
        public ComponentType(ComponentTypeGetResponse componentTypeGetResponse)
        {
            ComponentTypeId = componentTypeGetResponse.ComponentTypeId;
            MaxPublications = componentTypeGetResponse.MaxPublications;
            Name = componentTypeGetResponse.Name;
            // TryParse with ignoreCase: "plugins" gives Plugins, while "Menu" matches nothing and
            // falls back to General, as does null. Numeric text also parses: "3" gives Catalog,
            // and "42" succeeds with an undefined value that reaches the factory's default branch.
            EComponentType = Enum.TryParse(Name, true, out eComponentType type) ? type : eComponentType.General;
        }
    }

    /// <summary>
    /// One file of a control list (saved as XML).
    /// </summary>
    public class ComponentFile
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string ZippedName { get; set; }
        /// <summary>
        /// Lenght is a string attribute, so the size is not checked as a number when a list is
        /// read.
        /// </summary>
        [XmlAttribute]
        public string Lenght { get; set; }
        [XmlAttribute]
        public string RelativePath { get; set; }
        [XmlAttribute]
        public string MD5 { get; set; }
        [XmlAttribute]
        public bool FileIsToUpdate { get; set; }
        /// <summary>
        /// Saved with the other attributes, so the flag survives writing the list and reading it
        /// back.
        /// </summary>
        [XmlAttribute]
        public bool Uploaded { get; set; }
    }

    /// <summary>
    /// Control list of a publication run (saved as XML); the constraints are not saved with it.
    /// </summary>
    public class ComponentFilesList
    {
        public string RequestId { get; set; }
        public int PublicationId { get; set; }
        public string PublicationVersion { get; set; }
        public string ComponentType { get; set; }
        public int ComponentId { get; set; }
        public string Name { get; set; }
        public string SourceFolder { get; set; }
        public string BasePath { get; set; }
        /// <summary>
        /// Each file becomes a ComponentFile element inside ComponentFiles.
        /// </summary>
        [XmlArrayItem("ComponentFile")]
        public List<ComponentFile> ComponentFiles { get; set; }
        /// <summary>
        /// After a list is read back from XML, this is null until it is assigned again.
        /// </summary>
        [XmlIgnore]
        public PublisherFileConstrains Constrains { get; set; }

        /// <summary>
        /// Needed by XmlSerializer; leaves ComponentFiles null.
        /// </summary>
        public ComponentFilesList() { }

        /// <summary>
        /// Sets identity only; ComponentFiles stays null, so callers must create the list before
        /// adding files.
        /// </summary>
        public ComponentFilesList(string name, int componentId, string componentType)
        {
            Name = name;
            ComponentId = componentId;
            ComponentType = componentType;
        }

        /// <summary>
        /// Stores the given list reference itself, so later changes through either reference are
        /// seen by both.
        /// </summary>
        public ComponentFilesList(string requestId, int publicationId, string componentType, int componentId, string name, string sourceFolder, string basePath, List<ComponentFile> componentFiles)
        {
            RequestId = requestId;
            PublicationId = publicationId;
            ComponentType = componentType;
            ComponentId = componentId;
            Name = name;
            SourceFolder = sourceFolder;
            BasePath = basePath;
            ComponentFiles = componentFiles;
        }
    }
}

namespace Zentato.Publisher.Model.Components.Enums
{
    /// <summary>
    /// ComponentType names are parsed against these member names without case, so renaming a member
    /// changes which service names map to it. General is 0 and the fallback.
    /// </summary>
    public enum eComponentType
    {
        General,
        Tools,
        Plugins,
        Catalog,
        Menus,
        Project,
        ProgramProject2D,
        ProgramZentato,
        System,
        SystemCore
    }
}

namespace Zentato.Publisher.Model.Components.DTOs.Responses
{
    public class ComponentsGetResponse
    {
        public List<ComponentGetResponse> ComponentGetResponse { get; set; }
        public ComponentsErrors? ComponentErrors { get; set; }
    }

    public class ComponentGetResponse
    {
        public int ComponentId { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public int ComponentTypeId { get; set; }
        public ComponentTypeGetResponse ComponentTypeGetResponse { get; set; }
        public ComponentsErrors? ComponentErrors { get; set; }

        public ComponentGetResponse() { }

        /// <summary>
        /// Error-only answer: the other fields stay at defaults and ComponentTypeGetResponse stays
        /// null, so a Component built from it has a null ComponentType.
        /// </summary>
        public ComponentGetResponse(ComponentsErrors componentErrors)
        {
            ComponentErrors = componentErrors;
        }
    }

    public class ComponentTypeGetResponse
    {
        public int ComponentTypeId { get; set; }
        public int MaxPublications { get; set; }
        public string Name { get; set; }
        public ComponentTypeErrors? ComponentTypeErrors { get; set; }

        public ComponentTypeGetResponse() { }

        /// <summary>
        /// componentTypeErrors is nullable, so an answer without an error can pass null.
        /// </summary>
        public ComponentTypeGetResponse(ComponentTypeErrors? componentTypeErrors, int componentTypeId, int maxPublications, string name)
        {
            ComponentTypeErrors = componentTypeErrors;
            ComponentTypeId = componentTypeId;
            MaxPublications = maxPublications;
            Name = name;
        }
    }
}

namespace Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests
{
    public class CompatibleComponentsGetRequest
    {
        public int PublicationId { get; set; }
        public int CompatibleComponentId { get; set; }

        public CompatibleComponentsGetRequest(int publicationId, int compatibleComponentId)
        {
            PublicationId = publicationId;
            CompatibleComponentId = compatibleComponentId;
        }
    }

    public class CompatibleComponentsPostRequest
    {
        /// <summary>
        /// Nullable; a request copied from an entity without a compatible id sends null.
        /// </summary>
        public int? CompatibleComponentId { get; set; }
        public string CompatibilityVersion { get; set; }
        public int PublicationId { get; set; }

        public CompatibleComponentsPostRequest() { }

        /// <summary>
        /// Copies all three values from the entity; a null argument throws NullReferenceException.
        /// </summary>
        public CompatibleComponentsPostRequest(PublicationsComponentsCompatibilities publicationsComponentsCompatibilities)
        {
            CompatibleComponentId = publicationsComponentsCompatibilities.CompatibleComponentId;
            CompatibilityVersion = publicationsComponentsCompatibilities.CompatibilityVersion;
            PublicationId = publicationsComponentsCompatibilities.PublicationId;
        }
    }
}

namespace Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses
{
    public class CompatibleComponentsGetResponse
    {
        public List<CompatibleComponentGetResponse> CompatibleComponentGetResponse { get; set; }
        public ComponentsErrors? ComponentErrors { get; set; }

        public CompatibleComponentsGetResponse() { }

        public CompatibleComponentsGetResponse(ComponentsErrors componentErrors)
        {
            ComponentErrors = componentErrors;
        }
    }

    /// <summary>
    /// The error field is carried per item as well as on the list, so an error can be reported for
    /// one entry or for the whole answer.
    /// </summary>
    public class CompatibleComponentGetResponse
    {
        public int? CompatibleComponentId { get; set; }
        public string CompatibilityVersion { get; set; }
        public int PublicationId { get; set; }
        public ComponentsErrors? ComponentErrors { get; set; }
    }

    public class CompatibleComponentsPostResponse
    {
        public ComponentsErrors? ComponentErrors { get; set; }

        public CompatibleComponentsPostResponse() { }

        public CompatibleComponentsPostResponse(ComponentsErrors componentErrors)
        {
            ComponentErrors = componentErrors;
        }
    }
}
