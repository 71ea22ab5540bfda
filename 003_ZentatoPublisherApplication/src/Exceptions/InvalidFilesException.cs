namespace Zentato.Publisher.Application.Exceptions
{
    /// <summary>
    /// Raised when file or folder names hold invalid characters; FilePath names the log that lists them.
    /// </summary>
    public class InvalidFilesException : CustomException
    {
        public string FilePath { get; }

        public InvalidFilesException(string message, string logFilePath) : base(message, null)
        {
            FilePath = logFilePath;
        }
    }
}
