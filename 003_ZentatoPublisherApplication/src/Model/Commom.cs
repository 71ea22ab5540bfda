/*
 * Holds the shared model of a publication run. PublisherConfig is the mutable settings object that
 * screens and services read and write during a run. The other classes are the XML-mapped
 * integration, constraint and log records, the progress and upload records, and the enums that
 * name message kinds, steps and log types. Set methods only assign, with no checks, so null and
 * empty values are accepted. Several classes are read and written by XmlSerializer. Renaming
 * properties whose XML name is not fixed by an attribute argument changes the stored format.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Model.Commom.Entities
{
    /// <summary>
    /// Settings shared by the screens and the publication services for the current run.
    /// </summary>
    public class PublisherConfig
    {
        /// <summary>
        /// Null until SetComponent runs; PublicationProcessFactory dereferences
        /// Component.ComponentType, so it must be set before a service is created.
        /// </summary>
        public Component Component { get; set; }
        public string SourceFolder { get; set; }
        public string SaveCopyFolder { get; set; }
        public string ComponentVersion { get; set; }
        public string ZentatoVersion { get; set; }
        public bool SourceIsCatalog { get; set; }
        public string IntegrationFilePath { get; set; }
        public PublicationIni PublicationIni { get; set; }
        public bool ContinuePublication { get; set; }

        /// <summary>
        /// Each Set method only assigns its property, exactly as the public setter would.
        /// </summary>
        public void SetComponent(Component component) => Component = component;
        public void SetSourceFolder(string sourceFolder) => SourceFolder = sourceFolder;
        public void SetSaveCopyFolder(string saveCopyFolder) => SaveCopyFolder = saveCopyFolder;
        public void SetComponentVersion(string componentVersion) => ComponentVersion = componentVersion;
        public void SetZentatoVersion(string zentatoVersion) => ZentatoVersion = zentatoVersion;
        public void SetSourceIsCatalog(bool sourceIsCatalog) => SourceIsCatalog = sourceIsCatalog;
        public void SetIntegrationFilePath(string integrationFilePath) => IntegrationFilePath = integrationFilePath;
        public void SetPublicationIni(PublicationIni publicationIni) => PublicationIni = publicationIni;
        public void SetContinuePublication(bool continuePublication) => ContinuePublication = continuePublication;
    }

    /// <summary>
    /// Integration file written by a catalog program that starts the publisher (loaded from XML).
    /// </summary>
    public class PublicationIni
    {
        public string SerialNumber { get; set; }
        public string LibraryId { get; set; }
        public string ProductId { get; set; }
        public string PublicationContentKey { get; set; }
        /// <summary>
        /// Each ignored item is written as an Item element inside IgnoredItems. The initializer
        /// gives an empty list when the property is never assigned.
        /// </summary>
        [XmlArrayItem("Item")]
        public List<string> IgnoredItems { get; set; } = new List<string>();
    }

    /// <summary>
    /// Progress report for one item of a run. The constructor sets only TotalItems and CurrentItem,
    /// so Description and MD5 stay null and the numbers and flag stay 0 or false until set.
    /// </summary>
    public class PublicationProgressInfo
    {
        public int TotalItems { get; set; }
        public int CurrentItem { get; set; }
        public string Description { get; set; }
        public long Size { get; set; }
        public string MD5 { get; set; }
        public bool Uploaded { get; set; }
        /// <summary>
        /// Not derived from CurrentItem and TotalItems; callers set it explicitly, for example 50
        /// for item 5 of 10.
        /// </summary>
        public int Percentage { get; set; }

        public PublicationProgressInfo(int totalItems, int currentItem)
        {
            TotalItems = totalItems;
            CurrentItem = currentItem;
        }

        public void SetTotalItems(int totalItems) => TotalItems = totalItems;
        public void SetCurrentItem(int currentItem) => CurrentItem = currentItem;
        public void SetDescription(string description) => Description = description;
        public void SetSize(long size) => Size = size;
        public void SetMD5(string md5) => MD5 = md5;
        public void SetUploaded(bool uploaded) => Uploaded = uploaded;
        public void SetPercentage(int percentage) => Percentage = percentage;
    }

    /// <summary>
    /// One zipped file to upload (BasePath\MD5) to the blob named MD5 in ContainerName.
    /// </summary>
    public class UploaderItem
    {
        public string Name { get; set; }
        public long Size { get; set; }
        public string MD5 { get; set; }
        public bool Uploaded { get; set; }
        public string BasePath { get; set; }
        public string ContainerName { get; set; }

        public UploaderItem(string name, long size, string md5, bool uploaded, string basePath, string containerName, string blobDirectory)
        {
            Name = name;
            Size = size;
            MD5 = md5;
            Uploaded = uploaded;
            BasePath = basePath;
            ContainerName = containerName;
        }
    }

    /// <summary>
    /// Publication constraints (config.xml or the service's config content).
    /// </summary>
    public class PublisherFileConstrains
    {
        public string InvalidCharacters { get; set; }
        /// <summary>
        /// Starts as an empty IgnoredItems, so its three lists can be read without null checks when
        /// the element is never assigned.
        /// </summary>
        public IgnoredItems IgnoredItems { get; set; } = new IgnoredItems();
        /// <summary>
        /// Each rule is written as a NotUpdateItem element inside NotUpdateList.
        /// </summary>
        [XmlArrayItem("NotUpdateItem")]
        public List<NotUpdateItem> NotUpdateList { get; set; } = new List<NotUpdateItem>();
    }

    /// <summary>
    /// Ignore rules grouped by kind, each list written with its own item element name: Extension,
    /// File or Directory.
    /// </summary>
    public class IgnoredItems
    {
        [XmlArrayItem("Extension")]
        public List<IgnoredItem> Extensions { get; set; } = new List<IgnoredItem>();
        [XmlArrayItem("File")]
        public List<IgnoredItem> Files { get; set; } = new List<IgnoredItem>();
        [XmlArrayItem("Directory")]
        public List<IgnoredItem> Directories { get; set; } = new List<IgnoredItem>();
    }

    /// <summary>
    /// One ignore rule; Name, AllowedComponents and ComponentType are all attributes on its
    /// element, and absent attributes read as null.
    /// </summary>
    public class IgnoredItem
    {
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>Semicolon-separated component ids the rule does not apply to (extensions).</summary>
        [XmlAttribute]
        public string AllowedComponents { get; set; }
        /// <summary>Component type name the rule applies to; absent means every type.</summary>
        [XmlAttribute]
        public string ComponentType { get; set; }
    }

    public class NotUpdateItem
    {
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>
        /// The attribute is written as RelativePath whatever the property is named, so renaming
        /// ReativePath keeps the XML unchanged.
        /// </summary>
        [XmlAttribute("RelativePath")]
        public string ReativePath { get; set; }
    }

    /// <summary>
    /// One entry of the local publication.log.
    /// </summary>
    public class PublisherLog
    {
        /// <summary>
        /// XmlSerializer writes the enum member's name, for example UploadStarted, not its number.
        /// </summary>
        [XmlAttribute]
        public eLogDataType LogType { get; set; }
        [XmlAttribute]
        public string Value { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create entries when reading the
        /// log.
        /// </summary>
        public PublisherLog() { }

        public PublisherLog(eLogDataType logType, string value)
        {
            LogType = logType;
            Value = value;
        }

        public void SetValue(string value) => Value = value;
    }

    /// <summary>
    /// One publication event sent to the service.
    /// </summary>
    public class PublicationLog
    {
        public int PublicationId { get; set; }
        public string LogType { get; set; }
        /// <summary>
        /// Alias of LogType: both read and write the same value, so setting either changes both.
        /// </summary>
        public string Type { get => LogType; set => LogType = value; }
        public string Description { get; set; }
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// PublicationId is left at 0 here; SetPublicationId assigns it later.
        /// </summary>
        public PublicationLog(string logType, string description, DateTime creationDate)
        {
            LogType = logType;
            Description = description;
            CreationDate = creationDate;
        }

        public void SetPublicationId(int publicationId) => PublicationId = publicationId;
    }

    /// <summary>
    /// Validation rules blob (JSON) read from storage.
    /// </summary>
    public class Rules
    {
    }
}

namespace Zentato.Publisher.Model.Commom.Enums
{
    public enum eMessageType
    {
        Information,
        Attention,
        Alert,
        Error,
        Success
    }

    /// <summary>
    /// Values follow declaration order, from 0 for CreatingControlList to 7 for DeletingTempFiles,
    /// so reordering members changes their numbers.
    /// </summary>
    public enum ePublicationSteps
    {
        CreatingControlList,
        RequestingFilesList,
        Copying,
        BackingupTempFiles,
        Uploading,
        Finishing,
        PerformingBackup,
        DeletingTempFiles
    }

    public enum eUploadSteps
    {
    }

    /// <summary>
    /// Tags of PublisherLog entries, saved by name. Renaming a member makes saved entries carrying
    /// the old name fail to parse.
    /// </summary>
    public enum eLogDataType
    {
        PublicationLogFile,
        FilesReadyForPublication,
        TotalLengthFiles,
        UploadStarted,
        ComponentFileCount,
        ComponentFileCountUploaded,
        ComponentFilesSize,
        PublishCreated
    }

    public enum ePublicationLogTypes
    {
        InitializePublication,
        UploadFiles,
        MachineName,
        UserName,
        ComputerNumber,
        FinishedPublicationProccess
    }
}
