/*
 * Application error codes for an invalid serial number or library id.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum CommomErrors
    {
        InvalidSerialNumber,
        InvalidLibraryId
    }
}
