/*
 * Application error code for an update check that returned inconsistent data.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum UpdateErrors
    {
        InconsistentData
    }
}
