namespace Zentato.Publisher.Configurations
{
    /// <summary>
    /// Omitir warning de falta de comentario de codigo
    /// </summary>
    #pragma warning disable 1591
    
    internal sealed class PublisherSecurityInternalDefaults
    {
        /// <summary>
        /// These are compile-time constants, so their values are copied into each use site at
        /// build.
        /// </summary>
        public const int ApplicationTypeId = 1;
        public const string PublisherUserClientId = "00000000-0000-0000-0000-000000000000";
    }

    #pragma warning restore 1591
}
