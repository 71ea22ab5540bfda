/*
 * Application error codes for failed validation of a publisher, its customer, account, contract,
 * license, component and product use right, and for bad parameters, failed publication generation
 * and a request sent for a lower version.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum ValidationErrors
    {
        DivergentCustomer,
        InvalidComponent,
        InvalidComponentType,
        MissingAccount,
        MissingAccountAddress,
        MissingActiveContract,
        MissingComponent,
        MissingComponentType,
        MissingLicense,
        MissingLicenseProduct,
        MissingProductUseRight,
        MissingProgramPublication,
        MissingProgramPublicationId,
        MissingPublicationPackageItem,
        NotInternalUser,
        ParametersNotInformedCorrectly,
        CouldNotGeneratePublication,
        RequestSentForLowerVersion
    }
}
