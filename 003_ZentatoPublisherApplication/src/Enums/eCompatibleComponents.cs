namespace Zentato.Publisher.Application.Enums
{
    /// <summary>
    /// Ids of the components a publication can declare compatibility with.
    /// </summary>
    public enum eCompatibleComponents
    {
        Program = 1
    }
}
