namespace Zentato.Publisher.ViewModels
{
    /// <summary>
    /// Phase bar positions: every phase up to and including the value is shown active.
    /// </summary>
    public enum ProcessPhase
    {
        Inative = 0,
        Informations = 1,
        SaveCopy = 2,
        Publish = 3
    }
}
