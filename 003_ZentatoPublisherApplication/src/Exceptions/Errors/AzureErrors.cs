/*
 * Application error code for a failure while uploading files.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum AzureErrors
    {
        ErrorUploadingFiles
    }
}
