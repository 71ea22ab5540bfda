/*
 * Application publication error codes; Zentato.Publisher.Model.Exceptions declares a different
 * PublicationErrors, so the imported namespace decides which one a reference gets.
 */
namespace Zentato.Publisher.Application.Exceptions.Errors
{
    public enum PublicationErrors
    {
        ErrorCreatingPublication,
        ErrorPostingPublication,
        ErrorPostingPublicationLog,
        MissingCompatibleComponent
    }
}
