/*
 * Application error code for a failure loading components; Zentato.Publisher.Model.Exceptions
 * declares a different enum with the same name.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum ComponentsErrors
    {
        ErrorLoadingComponents
    }
}
