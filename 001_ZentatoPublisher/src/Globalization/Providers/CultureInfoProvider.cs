namespace Zentato.Publisher.Globalization.Providers
{
    using System.Globalization;
    using Zentato.Publisher.Resources.PublisherResources;

    public static class CultureInfoProvider
    {
        /// <summary>
        /// Makes the user's interface culture the one of every thread and of the resources, so the
        /// dialog threads and the tasks show the same language.
        /// </summary>
        public static void SetCurrentCulture()
        {
            var culture = CultureInfo.CurrentUICulture;

            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            PublisherResources.Culture = culture;
        }
    }
}
