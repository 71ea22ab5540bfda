namespace Zentato.Publisher.Infraestructure.Helpers
{
    using System;
    using System.Linq;
    using Zentato.Publisher.Model.Commom.Entities;

    /// <summary>
    /// Reads the arguments a catalog starts the publisher with, each in the form name=value:
    /// jwt (sign-in token), ini (integration file path), source (catalog folder), version (catalog
    /// version) and zentatoversion (program version). Names ignore case; a missing one reads as "".
    /// </summary>
    public static class StartupArgs
    {
        public static string GetJwt(string[] args)
        {
            return GetValue(args, "jwt");
        }

        public static string GetIntegrationFilePath(string[] args)
        {
            return GetValue(args, "ini");
        }

        public static void SetInitializationProperties(string[] args, PublisherConfig publisherConfig)
        {
            publisherConfig.SetSourceFolder(GetValue(args, "source"));
            publisherConfig.SetComponentVersion(GetValue(args, "version"));
            publisherConfig.SetZentatoVersion(GetValue(args, "zentatoversion"));
        }

        private static string GetValue(string[] args, string name)
        {
            var prefix = name + "=";
            var arg = args?.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            return arg?.Substring(prefix.Length) ?? string.Empty;
        }
    }
}
