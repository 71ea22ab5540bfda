/*
 * Prepares and publishes a catalog component by building control lists for the source subfolders
 * and, when the system has plugins, adding an encrypted plugins control file before a request id
 * is inserted and upload files are requested. Copy then reads a control list file named by
 * _componentFilesList's Name and RequestId, so it expects the pre-copy steps to have run. Copy
 * compresses each listed file into BasePath under its MD5 name. CreatePublicationAsync records one
 * compatibility per current plugin publication plus one for the program version. State such as
 * _componentFilesList, _componentFiles and PLUGINFILE is shared with the base class and carried
 * between these calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Enums;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Components.Enums;
using Zentato.Publisher.Model.Plugin.Entities;
using Zentato.Publisher.Model.Products.Entities;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.Publications.Entities;
using Serilog;
using Symeza.Cryptography;

namespace Zentato.Publisher.Application.Services
{
    /// <summary>
    /// Catalog publication flow built on BasePublicationService; the base constructor gets the
    /// shared dependencies and this class keeps its own references for the overrides and helpers
    /// below.
    /// </summary>
    internal class CatalogPublicationService : BasePublicationService, ICatalogPublicationService
    {
        readonly PublisherConfig _publisherConfig;
        readonly IStorageService _storageService;
        readonly IIOService _ioService;
        readonly IProductsRepository _productsRepository;
        readonly IPublicationsRepository _publicationsRepository;
        readonly IComponentsRepository _componentsRepository;

        public CatalogPublicationService(   CancellationTokenSource cancellationTokenSource,
                                            PublisherConfig publisherConfig,
                                            IPublicationsRepository publicationsRepository,
                                            IProductsRepository productsRepository,
                                            IComponentsRepository componentsRepository,
                                            IPublicationHistoryService publicationHistoryService,
                                            IIOService iOService,
                                            IStorageService storageService,
                                            IBackupService backupService) : base(cancellationTokenSource, publisherConfig, publicationsRepository, publicationHistoryService, iOService, storageService, backupService)
        {
            _storageService = storageService;
            _publisherConfig = publisherConfig;
            _ioService = iOService;
            _productsRepository = productsRepository;
            _publicationsRepository = publicationsRepository;
            _componentsRepository = componentsRepository;
        }      

        /// <summary>
        /// Order matters. Control lists for the subfolders are built first and the plugins control
        /// entry is appended next. Only then is a request id inserted, the list saved as
        /// ControlList.xml and the files to upload requested, so the saved list already holds the
        /// plugin entry.
        /// </summary>
        public override async Task PreCopyAsync(string sourceFolder)
        {
            LoadPublisherLog(Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "publication.log"));
            await LoadConfigConstrainsAsync();

            // Only direct subfolders are enumerated, so files lying directly in sourceFolder are
            // not passed to CreateControlListAsync.
            DirectoryInfo[] dirs = new DirectoryInfo(sourceFolder).GetDirectories();

            //create control list for each folder found in the source folder
            foreach (var dir in dirs)            
                await CreateControlListAsync(dir.FullName); 

            // A missing PublicationIni or LibraryId yields null here, which makes
            // AddPluginsControlAsync skip the plugin file entirely.
            string libraryId = _publisherConfig?.PublicationIni?.LibraryId;
            List<string> pluginsProduckKey = await GetPluginsProductKeyAsync();
            await AddPluginsControlAsync(libraryId, pluginsProduckKey);

            //Request walk
            await _storageService.InsertRequestIdAsync(_componentFilesList);
            _ioService.SaveControlList(ApplicationInfo.BASETEMPFOLDER, "ControlList.xml", _componentFilesList);
            await RequestFilesToUploadAsync();
        }        

        public override void Copy(string sourceFolder)
        {
            // The loaded list supplies the files to compress, while the in-memory
            // _componentFilesList still supplies BasePath as the destination in
            // RunCatalogTempCopy.
            string controlFile = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, _componentFilesList.RequestId.ToString());
            ComponentFilesList componentFilesList = _ioService.Load<ComponentFilesList>(controlFile);

            RunCatalogTempCopy(componentFilesList, sourceFolder);
        }

        /// <summary>
        /// Runs the base creation first, then posts compatibilities for the current plugin
        /// publications and finally one for the program version.
        /// </summary>
        public override async Task CreatePublicationAsync()
        {
            await base.CreatePublicationAsync();

            //Compatible Component Program
            PublicationsComponentsCompatibilities programCompatibility = new(compatibleComponentId: (int)eCompatibleComponents.Program, _publisherConfig.ZentatoVersion, _componentFilesList.PublicationId);

            // A MissingCompatibleComponent error is rethrown as is, carrying the missing names in
            // its inner exception, and the publication is kept. Any other failure while gathering
            // or posting plugin compatibilities deletes the publication just created and is
            // wrapped as ErrorCreatingPublication.
            try
            {
                // Convert.ToInt32 turns a null ProductId into 0 rather than throwing.
                List<PublicationsComponentsCompatibilities> compatibilities = await GetComponentsCompatibilitiesAsync(_componentFilesList.PublicationId, Convert.ToInt32(_publisherConfig?.PublicationIni?.ProductId));              
                if(compatibilities != null && compatibilities.Count > 0)
                {
                    foreach (var compatibility in compatibilities)
                    {
                        await PostCompatibleComponentsAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, compatibility);
                    }
                }
            }
            catch (CustomException<PublicationErrors> ex) when (ex.ErrorCode == PublicationErrors.MissingCompatibleComponent)
            {
                throw;
            }
            catch (Exception ex)
            {
                await _publicationsRepository.DeleteInvalidPublicationAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, _componentFilesList.PublicationId);
                throw new CustomException<PublicationErrors>(PublicationErrors.ErrorCreatingPublication, ex);
            }

            // The program compatibility is posted outside the try, so a failure here is not
            // wrapped and does not delete the publication.
            await PostCompatibleComponentsAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, programCompatibility);
        }

        /// <summary>
        /// Builds an inactive publication from the instance's component id, the total length of its
        /// files and the configured component version, with empty actual version and observations.
        /// </summary>
        public override async Task<Publication> BuildPublicationAsync(ComponentFilesList componentFilesList)
        {
            int componentId = _componentFilesList.ComponentId;
            string length = GetTotalLength(_componentFilesList);
            string version = await GetVersionAsync();

            return new Publication(isActive: false, componentId, actualVersion: string.Empty, length, lZipDir: "files", basePath: "http://files-cdn.example", version, observations: string.Empty);
        }

        #region Configuration Constrains
        //----------------------------------
        /// <summary>
        /// Get the version from config file
        /// </summary>
        /// <returns>The File version as Task<string></returns>
        public override Task<string> GetVersionAsync()
        {
            return Task.FromResult(_publisherConfig.ComponentVersion);
        }
        #endregion

        #region Plugins
        //----------------------------
        private async Task AddPluginsControlAsync(string libraryId, List<string> pluginsProductKey)
        {
            // With no library id or no plugin product keys no plugin entry is added, and
            // PreCopyAsync carries on with the folder control lists alone.
            if (string.IsNullOrEmpty(libraryId) || pluginsProductKey == null || pluginsProductKey.Count <= 0)            
                return;            

            AddComponentFile(await CreatePluginsControlFileAsync(libraryId, pluginsProductKey));
        }

        /// <summary>
        /// Writes the plugin control data encrypted to a temp file with a GUID name, then copies it
        /// to a file named after its MD5 hash and keeps that file in PLUGINFILE.
        /// ZipPublicationCopyFiles later reads the pluginsControl.data entry from it. Because the
        /// entry's MD5 is that hash, the compressed copy in the destination is also named by it.
        /// </summary>
        private async Task<ComponentFile> CreatePluginsControlFileAsync(string libraryId, List<string> pluginProductKeys)
        {
            if (!Directory.Exists(ApplicationInfo.PLUGINCONTROLFILETEMPFOLDER))
                Directory.CreateDirectory(ApplicationInfo.PLUGINCONTROLFILETEMPFOLDER);

            string pluginControlFile = Path.Combine(ApplicationInfo.PLUGINCONTROLFILETEMPFOLDER, Guid.NewGuid().ToString());

            if (File.Exists(pluginControlFile))
                File.Delete(pluginControlFile);

            PluginControl pluginControl = new PluginControl(libraryId, pluginProductKeys);
            var crypt = new Cryptographer("PLUGIN_CONTROL_KEY_PLACEHOLDER");
            crypt.WriteEncryptedFile(pluginControl.ConvertToXmlString(), pluginControlFile);

            string hash = await (new FileInfo(pluginControlFile)).CalcularStringMD5Async();
            // Identical plugin content maps to the same package name. An existing package of that
            // name is deleted first because File.Copy without overwrite throws when the target
            // exists.
            string pluginPackage = Path.Combine(ApplicationInfo.PLUGINCONTROLFILETEMPFOLDER, hash);

            if (File.Exists(pluginPackage))
                File.Delete(pluginPackage);

            File.Copy(pluginControlFile, pluginPackage);

            string zipFileName = "pluginsControl.data.zip";
            PLUGINFILE = new FileInfo(pluginPackage);
            string length = PLUGINFILE.Length.ToString();

            // Name must stay pluginsControl.data, since ZipPublicationCopyFiles matches that exact
            // name to read from PLUGINFILE instead of the source folder.
            ComponentFile componentFile = new ComponentFile()
            {
                FileIsToUpdate = true,
                Lenght = length,
                MD5 = hash,
                Name = "pluginsControl.data",
                RelativePath = "Program/Plugins",
                Uploaded = false,
                ZippedName = zipFileName
            };

            return componentFile;
        }

        /// <summary>
        /// After the append, RemoveItemsToIgnore and FixItemsForUpdate run again over
        /// _componentFiles, so the new entry goes through the same filtering as the folder entries.
        /// </summary>
        private void AddComponentFile(ComponentFile componentFile)
        {
            _componentFiles.Add(componentFile);
            RemoveItemsToIgnore();
            FixItemsForUpdate();
        }

        /// <summary>
        /// Collects the ERP codes of the license products behind the system plugins for this serial
        /// number, component and product. Returns an empty list, never null, when there are no
        /// plugins or no products.
        /// </summary>
        private async Task<List<string>> GetPluginsProductKeyAsync()
        {
            List<string> pluginsProductKey = new List<string>();
            var systemPlugins = await _publicationsRepository.GetSystemPluginsAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, Convert.ToInt32(_publisherConfig?.PublicationIni?.ProductId));
            if (systemPlugins != null && systemPlugins.Any())
            {
                var systemPluginProductIds = systemPlugins.Select(p => p.UseRightProductId);
                var systemPluginProducts = await _productsRepository.GetLicenseProductsAsync(systemPluginProductIds);
                if (systemPluginProducts != null && systemPlugins.Any())
                {
                    pluginsProductKey = systemPluginProducts.Select(p => p.ErpCode).ToList();
                }
            }

            return pluginsProductKey;
        }

        /// <summary>
        /// Maps each current plugin publication to a compatibility linking the new publicationId to
        /// that plugin's component id and version, skipping null entries. The program version used
        /// to filter plugin publications is derived from the configured version for the Catalog
        /// component type.
        /// </summary>
        private async Task<List<PublicationsComponentsCompatibilities>> GetComponentsCompatibilitiesAsync(int publicationId, int productId)
        {
            List<PublicationsComponentsCompatibilities> compatibilities = new();

            string programVersion = eComponentType.Catalog.GetProgramVersion(_publisherConfig.ZentatoVersion);
            var curentPublications = await GetCurentPublicationsComponentsCompatiblesAsync(programVersion, productId);
            foreach (var publication in curentPublications)
            {
                if (publication == null)
                    continue;

                PublicationsComponentsCompatibilities compatibility = new(compatibleComponentId: publication.ComponentId, publication.Version, publicationId);
                compatibilities.Add(compatibility);
            }

            return compatibilities;
        }        

        /// <summary>
        /// Returns an empty list when the system has no plugins. Otherwise each plugin product is
        /// resolved to a component, and the current publication of each component is fetched
        /// requiring activation for all. If fewer publications than components come back, it logs
        /// and throws MissingCompatibleComponent naming the friendly names without a publication.
        /// Example: products 10 and 11 map to components 5 and 6; only 5 has a qualifying
        /// publication, so the counts 1 and 2 differ and the error names component 6.
        /// </summary>
        private async Task<List<Publication>> GetCurentPublicationsComponentsCompatiblesAsync(string zentatoVersion, int productId)
        {
            List<Publication> currentPublications = new();
            List<string> missingPublications = new();

            var systemPlugins = await _publicationsRepository.GetSystemPluginsAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, productId);
            if (systemPlugins != null && systemPlugins.Count > 0)
            {
                List<int> systemPluginProductIds = systemPlugins.Select(p => p.UseRightProductId).ToList();
                var systemPluginComponents = await GetProductRelatedComponentsByProductsIdAsync(_publisherConfig?.PublicationIni?.SerialNumber, systemPluginProductIds);
                if (systemPluginComponents.Any(c => c == null))
                {
                    throw new CustomException<ComponentsErrors>(ComponentsErrors.ErrorLoadingComponents);
                }

                List<int> componentIds = systemPluginComponents.Select(c => c.ComponentId).ToList();
                var publications = await GetCurrentPublicationsAsync(componentIds, zentatoVersion, true);
                if (publications is null || publications.Count != componentIds.Count)
                {
                    foreach (var component in systemPluginComponents)
                    {
                        if (publications is null || !publications.Any(p => p.ComponentId == component.ComponentId))
                            missingPublications.Add(component.FriendlyName);
                    }

                    string missingComponents = string.Join(", ", missingPublications);
                    Log.Error($"Publications not found: {missingComponents}");
                    throw new CustomException<PublicationErrors>(PublicationErrors.MissingCompatibleComponent, new System.Exception(missingComponents));
                }

                currentPublications.AddRange(publications);
            }

            return currentPublications;
        }

        /// <summary>
        /// Looks up one component per product id in order, so the result matches productsId in
        /// length and order.
        /// </summary>
        private async Task<List<Component>> GetProductRelatedComponentsByProductsIdAsync(string serialNumber, List<int> productsId)
        {
            List<Component> components = new List<Component>();
            foreach (var productId in productsId)
            {
                var component = await GetProductRelatedComponentByProductIdAsync(serialNumber, productId);
                components.Add(component);
            }

            return components;
        }

        /// <summary>
        /// The repository result is wrapped in a new Component without checking it for errors.
        /// </summary>
        private async Task<Component> GetProductRelatedComponentByProductIdAsync(string serialNumber, int productId)
        {
            var componentResult = await _componentsRepository.GetComponentByProductIdAsync(serialNumber, productId);
            Component component = new(componentResult);

            return component;
        }

        /// <summary>
        /// Components with no qualifying publication are left out, so the returned list can be
        /// shorter than componentsId; the caller relies on that count difference to detect missing
        /// ones.
        /// </summary>
        private async Task<List<Publication>> GetCurrentPublicationsAsync(List<int> componentsId, string zentatoVersion, bool activeForAll = false)
        {
            List<Publication> publications = new();

            foreach (var id in componentsId)
            {
                Component component = null;
                // Failing to fetch component details is only logged. The publication lookup still
                // runs, and its log messages then use the component id instead of a friendly name.
                try
                {
                    var componentResult = await _componentsRepository.GetComponentByComponentIdAsync(_publisherConfig?.PublicationIni?.SerialNumber, id);
                    if (componentResult != null)
                        component = new Component(componentResult);   
                }
                catch (Exception ex)
                {
                    Log.Warning($"Could not retrieve component information for ComponentId: {id}. Error: {ex.Message}");
                }

                var pub = await GetCurrentPublicationAsync(id, zentatoVersion, activeForAll, component);
                    
                if (pub != null)
                {
                    publications.Add(pub);
                }
                    
                component = null;
            }

            return publications;
        }

        /// <summary>
        /// Picks the first publication, in descending version order, that meets two conditions.
        /// When activeForAll is set it must be active for all, and it must declare a Program
        /// compatibility for which zentatoVersion.CompareVersion of its CompatibilityVersion is
        /// zero or more. An error on the response or on any single item logs and returns null,
        /// whereas an error loading compatible components throws.
        /// </summary>
        private async Task<Publication> GetCurrentPublicationAsync(int componentId, string zentatoVersion, bool activeForAll = false, Component component = null)
        {            
            string componentName = component?.FriendlyName ?? $"ComponentId: {componentId}";

            var publicationGetResponseResult = await _publicationsRepository.GetActivePublicationsAsync(_publisherConfig?.PublicationIni?.SerialNumber, componentId);
            if (publicationGetResponseResult == null || publicationGetResponseResult?.PublicationErrors != null ||
                publicationGetResponseResult.PublicationGetResponse == null || 
                publicationGetResponseResult.PublicationGetResponse.Any(p => p.PublicationErrors != null) 
                )
            {
                Log.Error("Error while getting Publications for " + componentName);
                return null;
            }

            List<Publication> publications = publicationGetResponseResult.PublicationGetResponse.Select(p => new Publication(p)).ToList();
            if (publications is null || publications.Count == 0)
                return null;

            // Ordered descending with ComparerExtensions; later entries are tried only when
            // earlier ones fail the checks below.
            publications = publications.OrderByDescending(p => p.Version, new ComparerExtensions()).ToList();
            foreach (Publication publication in publications)
            {
                //if the service parameter "activeForAll"  is true check if the publication is actived for all user registerd
                if (activeForAll)
                {
                    // The check is made under the configured component's id. A null response or a
                    // null HasForAll counts as not active for all, so the publication is skipped.
                    bool? activeForAllResult = (await _publicationsRepository.IsPublicationActiveForAllAsync(publication.PublicationId, _publisherConfig?.PublicationIni?.SerialNumber, _publisherConfig.Component.ComponentId))?.HasForAll;

                    if (!(activeForAllResult ?? false))
                        continue;
                }

                CompatibleComponentsGetRequest compatibilities = new(publication.PublicationId, (int)eCompatibleComponents.Program);

                var compatibleComponentGetResponseResult = await _componentsRepository.GetCompatibleComponentsAsync(compatibilities, _publisherConfig?.PublicationIni?.SerialNumber, _publisherConfig.Component.ComponentId);
                if (compatibleComponentGetResponseResult == null ||
                   compatibleComponentGetResponseResult?.ComponentErrors != null ||
                   compatibleComponentGetResponseResult.CompatibleComponentGetResponse == null ||
                   compatibleComponentGetResponseResult.CompatibleComponentGetResponse.Any(c => c.ComponentErrors != null)
                   )
                {
                    throw new CustomException<ComponentsErrors>(errorCode: ComponentsErrors.ErrorLoadingComponents, new Exception("Error while getting Compatible Components"));
                }

                var componentsCompatibilities = compatibleComponentGetResponseResult.CompatibleComponentGetResponse.Select(c => new PublicationsComponentsCompatibilities(c));
                if (componentsCompatibilities is not null)
                {
                    // A publication with no compatibility entries is skipped rather than accepted.
                    if (componentsCompatibilities.Count() is 0)
                        continue;

                    if (componentsCompatibilities.Where(c => c.CompatibleComponentId.GetValueOrDefault() is (int)eCompatibleComponents.Program)
                                                 .Any(c => zentatoVersion.CompareVersion(c.CompatibilityVersion) >= 0)
                       )
                    {
                        return publication;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reports the Copying step before compressing from sourceFolder into the instance's
        /// BasePath.
        /// </summary>
        private void RunCatalogTempCopy(ComponentFilesList componentFilesList, string sourceFolder)
        {
            ReportProgressAction?.Invoke(ePublicationSteps.Copying);
            ZipPublicationCopyFiles(componentFilesList.ComponentFiles, sourceFolder, _componentFilesList.BasePath);
        }

        /// <summary>
        /// Either path longer than 260 characters is rejected before any folder is created.
        /// Progress totals are reset to the file count, then each file is compressed to destFolder
        /// under its MD5 name. The compression is skipped when that target already exists, so
        /// entries sharing an MD5 are compressed once. Cancellation is checked before each file,
        /// and a requested cancel returns early, leaving earlier outputs in place.
        /// </summary>
        public void ZipPublicationCopyFiles(List<ComponentFile> componentFiles, string sourceFolder, string destFolder)
        {
            if (sourceFolder.Length > 260)
                throw new CustomException<IOErrors>(IOErrors.PathTooLong, new PathTooLongException($"{sourceFolder}"));

            if (destFolder.Length > 260)
                throw new CustomException<IOErrors>(IOErrors.PathTooLong, new PathTooLongException($"{destFolder}"));

            if (!Directory.Exists(destFolder))            
                Directory.CreateDirectory(destFolder);            

            _publicationProgressInfo.SetTotalItems(componentFiles.Count());
            _publicationProgressInfo.SetCurrentItem(0);

            foreach (ComponentFile file in componentFiles)
            {
                string sourceFile = string.Empty;
                string compressedFile = string.Empty;
                FileInfo sourceFileInfo = null;

                try
                {
                    // The plugin entry reads from PLUGINFILE, set by
                    // CreatePluginsControlFileAsync; every other entry resolves as sourceFolder,
                    // RelativePath and Name combined.
                    if (file.Name.Equals("pluginsControl.data"))                    
                        sourceFile = PLUGINFILE.FullName;                    
                    else                    
                        sourceFile = Path.Combine(sourceFolder, file.RelativePath, file.Name);                    

                    sourceFileInfo = new FileInfo(sourceFile);
                }
                catch (Exception ex)
                {
                    throw new CustomException<IOErrors>(IOErrors.ErrorCreatingZip, ex);
                }

                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                    return;
                }

                // Progress is advanced and reported before the file is compressed, so it counts
                // the file as it starts.
                _publicationProgressInfo.Progress(sourceFileInfo);
                ReportProgressActionAsync.Invoke(_publicationProgressInfo, ePublicationSteps.Copying);
                try
                {
                    compressedFile = Path.Combine(destFolder, file.MD5);
                    if (!File.Exists(compressedFile))
                        _ioService.CompactFile(sourceFileInfo.FullName, compressedFile);
                }
                catch (Exception ex)
                {
                    throw new CustomException<IOErrors>(IOErrors.ErrorCreatingZip, ex);
                }
            }
        }
        #endregion
    }
}
