/*
 * Application error codes for file-system and packaging failures: missing files, over-long paths,
 * zip creation, config loading and log saving.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum IOErrors
    {
        FileNotFound,
        PathTooLong,
        TooLongFolder,
        ErrorCreatingZip,
        ErrorLoadingConfigFile,
        ErrorSavingLog
    }
}
