/*
 * Decides whether a serial number may publish, or generate another publication, by chaining
 * contract, product, component, publication-count and component-type lookups. Most failed checks
 * return false rather than throwing, although blank input to CanPublishSystemAsync throws.
 * GetLicenseProductAsync resolves the license product and is shared by both checks: it prefers an
 * explicit product id and otherwise falls back to the first active product of the library.
 * ValidateResponse turns authentication results from the validation repository into localized
 * messages, mapping status codes first and then error names. A separate check compares the
 * installed version, read from a zentato.version file found above the working directory, against a
 * fixed threshold.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Application.Resources;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Components.DTOs.Responses;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Contracts.Entities;
using Zentato.Publisher.Model.Date.Entities;
using Zentato.Publisher.Model.Products.Entities;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.Results.Entities;

namespace Zentato.Publisher.Application.Services
{
    internal sealed class ValidationService : IValidationService
    {
        private readonly IContractsRepository _contractsRepository;
        private readonly IProductsRepository _productsRepository;
        private readonly IComponentsRepository _componentsRepository;
        private readonly IValidationRepository _validationRepository;
        private readonly ICalendarRepository _calendarRepository;
        private readonly IPublicationsRepository _publicationsRepository;
        private readonly IComponentTypesRepository _componentTypesRepository;

        public ValidationService(IContractsRepository contractsRepository,
                                 IProductsRepository productsRepository,
                                 IComponentsRepository componentsRepository,
                                 IValidationRepository validationRepository,
                                 ICalendarRepository calendarRepository,
                                 IPublicationsRepository publicationsRepository,
                                 IComponentTypesRepository componentTypesRepository)
        {
            this._contractsRepository = contractsRepository;
            this._productsRepository = productsRepository;
            this._componentsRepository = componentsRepository;
            this._validationRepository = validationRepository;
            this._calendarRepository = calendarRepository;
            this._publicationsRepository = publicationsRepository;
            this._componentTypesRepository = componentTypesRepository;
        }

        public async Task<bool> CanPublishSystemAsync(string serialNumber, string libraryId, int? productId)
        {
            // A blank serial number or library id is treated as a caller error and throws, unlike
            // the data checks below, which return false.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                throw new CustomException<CommomErrors>(CommomErrors.InvalidSerialNumber, new Exception());
            }

            if (string.IsNullOrWhiteSpace(libraryId))
            {
                throw new CustomException<CommomErrors>(CommomErrors.InvalidLibraryId, new Exception());
            }

            ContractExpirationAndCustomerInfo contractInformation = await _contractsRepository.GetContractExpirationAndCustomerInformationAsync(serialNumber);

            // A missing contract, a contract without an end date, or a contract without a customer
            // id all deny publishing.
            if (contractInformation is null || !contractInformation.ContractEndDate.HasValue || string.IsNullOrEmpty(contractInformation.CustomerId))
            {
                return false;
            }

            DateTime contractEndDateWithTolerance = await GetContractEndDateWithTolerance(contractInformation.ContractEndDate.Value);

            // The local time is compared with the tolerance date, which keeps the time of day of
            // the contract end date.
            if (DateTime.Now > contractEndDateWithTolerance)
            {
                return false;
            }

            LicenseProduct licenseProduct = await GetLicenseProductAsync(libraryId, productId);

            if (licenseProduct is null || string.IsNullOrEmpty(licenseProduct.DeveloperCustomerId))
            {
                return false;
            }

            // The contract customer must own the product as its developer. The comparison ignores
            // case.
            return contractInformation.CustomerId.Equals(licenseProduct.DeveloperCustomerId, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<bool> CanGeneratePublicationAsync(string serialNumber, string libraryId, int? productId)
        {
            LicenseProduct licenseProduct = await GetLicenseProductAsync(libraryId, productId);

            if (licenseProduct is null)
            {
                return false;
            }

            // Authentication uses the id of the resolved product, which can differ from the
            // productId passed in, and it passes no component id.
            OperationResult operationResult = await ValidatePublisherAuthenticationAsync(serialNumber, productId: licenseProduct.Id);

            if (!operationResult.Success)
            {
                return false;
            }

            // The component lookup also uses the resolved product id. A response that carries any
            // ComponentErrors counts as failure.
            ComponentGetResponse componentResponse = await _componentsRepository.GetComponentByProductIdAsync(serialNumber, licenseProduct.Id);

            if (componentResponse is null || componentResponse.ComponentErrors != null)
            {
                return false;
            }

            Component component = new Component(componentResponse);

            // Only publications that are not deleted count toward the limit.
            PublicationCountGetResponse publicationCountGetResponse = await _publicationsRepository.GetNotDeletedPublicationsByComponentsCountAsync(serialNumber, component.ComponentId);

            if (publicationCountGetResponse is null || publicationCountGetResponse.PublicationErrors != null)
            {
                return false;
            }

            ComponentTypeGetResponse componentTypeResponse = await _componentTypesRepository.GetComponentTypeAsync(component.ComponentId, serialNumber);

            // ComponentTypeErrors is nullable here, and any value it holds fails the check.
            if (componentTypeResponse is null || componentTypeResponse.ComponentTypeErrors.HasValue)
            {
                return false;
            }

            ComponentType componentType = new ComponentType(componentTypeResponse);

            // The test is strictly greater than. With MaxPublications 3, a count of 3 still passes
            // and a count of 4 fails.
            bool hitLimitOfPublications = publicationCountGetResponse.Count > componentType.MaxPublications;

            if (hitLimitOfPublications)
            {
                return false;
            }

            return true;
        }

        public async Task<OperationResult> ValidatePublisherAuthenticationAsync(string serialNumber, int? componentId = null, int? productId = null)
        {
            // ValidateResponse changes the repository result in place and returns that same
            // object.
            OperationResult response = await _validationRepository.PostPublisherAuthenticateAsync(serialNumber, componentId, productId);

            return ValidateResponse(response);
        }

        public bool Is3DexpressSerialNumber(string serialNumber)
        {
            // The serial number is compared first, so the version file is read only for that one
            // value. The method returns true when publishing is not allowed for the installed
            // version.
            if (serialNumber == "53771251" && CanPublish() == false)
            {
                return true;
            }

            return false;
        }

        private async Task<LicenseProduct> GetLicenseProductAsync(string libraryId, int? productId)
        {
            // With a productId, an inactive product or a library mismatch returns null straight
            // away, with no fallback. A product that is not found, or one linked to its library,
            // falls through to the library lookup.
            if (productId.HasValue)
            {
                LicenseProduct licenseProduct = await _productsRepository.GetLicenseProductAsync(productId.Value);

                if (licenseProduct != null)
                {
                    if (!licenseProduct.Active)
                    {
                        return null;
                    }

                    // This is an exact string comparison against the raw libraryId, whereas the
                    // fallback normalizes the id with FixLibraryId.
                    if (licenseProduct.Library != libraryId)
                    {
                        return null;
                    }

                    if (!licenseProduct.PublicationLinkedToLibrary)
                    {
                        return licenseProduct;
                    }
                }
            }

            return await GetProductAsync(libraryId);
        }

        private async Task<LicenseProduct> GetProductAsync(string libraryId)
        {
            System.Collections.Generic.IEnumerable<LicenseProduct> licenseProducts = await _productsRepository.GetLicenseProductsAsync(LibraryExtensions.FixLibraryId(libraryId));
            // The result is the first active product not linked to its library, in repository
            // order. It is null when the repository returns null or when nothing matches.
            return licenseProducts?.Where(p => p.Active && !p.PublicationLinkedToLibrary)?.FirstOrDefault();
        }

        private OperationResult ValidateResponse(OperationResult response)
        {
            // Status codes are checked before the message, so for 500, 412, 404, 401 and 403 any
            // message the service sent is replaced.
            if (response.StatusCode == 500)
            {
                response.StatusMessage = PublicationResources.UnexpectedError;
                return response;
            }

            if (response.StatusCode == 412 || response.StatusCode == 404)
            {
                response.StatusMessage = PublicationResources.CouldNotConnectWithService;
                return response;
            }

            if (response.StatusCode == 401 || response.StatusCode == 403)
            {
                response.StatusMessage = PublicationResources.Unauthorized;
                return response;
            }

            // With no message, a 200 passes through unchanged. Any other code gets UnexpectedError
            // but keeps its Success flag.
            if (string.IsNullOrEmpty(response.StatusMessage))
            {
                if (response.StatusCode != 200)
                {
                    response.StatusMessage = PublicationResources.UnexpectedError;
                }

                return response;
            }

            // A message that remains here is treated as the name of a ValidationErrors member. The
            // result is forced to failure with status 400 and the localized text.
            response.Success = false;
            response.StatusCode = 400;
            response.StatusMessage = GetErrorMessage(response.StatusMessage);
            return response;
        }

        private string GetErrorMessage(string error)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name. A
            // numeric string parses even if no member has that value, and then reaches the default
            // case.
            object errors = Enum.Parse(typeof(ValidationErrors), error);

            if (errors is ValidationErrors enumerator)
            {
                switch (enumerator)
                {
                    case ValidationErrors.DivergentCustomer:
                        return PublicationResources.DivergentCustomer;

                    case ValidationErrors.InvalidComponent:
                        return PublicationResources.InvalidComponent;

                    case ValidationErrors.InvalidComponentType:
                        return PublicationResources.InvalidComponentType;

                    case ValidationErrors.MissingAccountAddress:
                        return PublicationResources.MissingAccountAddress;

                    case ValidationErrors.MissingAccount:
                        return PublicationResources.MissingAccount;

                    case ValidationErrors.MissingActiveContract:
                        return PublicationResources.MissingActiveContract;

                    // MissingLicense and MissingLicenseProduct share one message, as do
                    // MissingProgramPublication and MissingProgramPublicationId.
                    case ValidationErrors.MissingLicense:
                        return PublicationResources.MissingLicenseProduct;

                    case ValidationErrors.MissingComponent:
                        return PublicationResources.MissingComponent;

                    case ValidationErrors.MissingComponentType:
                        return PublicationResources.MissingComponentType;

                    case ValidationErrors.MissingLicenseProduct:
                        return PublicationResources.MissingLicenseProduct;

                    case ValidationErrors.MissingProductUseRight:
                        return PublicationResources.MissingProductUseRight;

                    case ValidationErrors.MissingProgramPublication:
                        return PublicationResources.MissingProgramPublication;

                    case ValidationErrors.MissingProgramPublicationId:
                        return PublicationResources.MissingProgramPublication;

                    case ValidationErrors.MissingPublicationPackageItem:
                        return PublicationResources.MissingPublicationPackageItem;

                    case ValidationErrors.NotInternalUser:
                        return PublicationResources.NotInternalUser;

                    case ValidationErrors.ParametersNotInformedCorrectly:
                        return PublicationResources.ParametersNotInformedCorrectly;

                    default:
                        break;
                }
            }

            return PublicationResources.UnexpectedError;
        }

        private bool CanPublish()
        {
            string zentatoVersion = GetZentatoVersion();

            if (zentatoVersion == null)
            {
                return false;
            }

            // A negative comparison result means the installed version is below the threshold, so
            // publishing is refused. An equal or higher version is allowed.
            int result = zentatoVersion.CompareVersion("5.60.16.99");

            if (result < 0)
            {
                return false;
            }

            return true;
        }

        private string GetZentatoVersion()
        {
            string result = string.Empty;

            // When several ReleaseInfo elements exist, the last one wins. The result has the form
            // Version.Revision.Build.Commit.
            foreach (var element in System.Xml.Linq.XElement.Load(GetZentatoVersionFile()).Descendants("ReleaseInfo"))
            {
                result = element.Attribute("Version").Value + "."
                       + element.Attribute("Revision").Value + "."
                       + element.Attribute("Build").Value + "."
                       + element.Attribute("Commit").Value;
            }

            return result;
        }

        /// <summary>
        /// Walks up from the current directory until it finds Program\bin\zentato.version.
        /// </summary>
        private string GetZentatoVersionFile()
        {
            var directory = new System.IO.DirectoryInfo(Environment.CurrentDirectory);
            while (true)
            {
                // The same relative path is appended to the current directory and then to each
                // parent in turn.
                var file = System.IO.Path.Combine(directory.FullName, @"Program\bin\zentato.version");
                if (System.IO.File.Exists(file))
                {
                    return file;
                }
                directory = directory.Parent;
            }
        }

        private async Task<DateTime> GetContractEndDateWithTolerance(DateTime contractEndDate)
        {
            // For example, if the contract ends on a Sunday, adding 5 days gives Friday. If the
            // calendar marks that Friday as a business day, it is then moved back to Thursday. If
            // the date is not a business day, NextBusinessDay replaces it, and a Friday result
            // there is also moved back one day.
            var contractEndDateWithTolerance = contractEndDate.AddDays(5);
            Date dateInfo = await _calendarRepository.GetDateInfo(contractEndDateWithTolerance);
            // With no calendar entry, the date plus 5 days is kept as it is.
            if (dateInfo != null && dateInfo.DayType != Model.Date.Enums.eDayType.Útil)
            {
                contractEndDateWithTolerance = dateInfo.NextBusinessDay;
            }

            if (contractEndDateWithTolerance.DayOfWeek == DayOfWeek.Friday)
            {
                return contractEndDateWithTolerance = contractEndDateWithTolerance.AddDays(-1);
            }

            return contractEndDateWithTolerance;
        }
    }
}
