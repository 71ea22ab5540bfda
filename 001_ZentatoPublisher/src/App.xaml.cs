/*
 * Builds and starts a generic host with dependency injection when the application object is
 * constructed. At startup it reads a JWT from the command-line arguments, signs in interactively
 * when there is none, runs the update check, and then either shuts down or shows the main window
 * resolved from the container. The static IsToClose flag is shared state: the update check, the
 * identity event handlers and the integration file loader set it, and OnStartup and ReloginAsync
 * read it to decide whether to shut down. When arguments are present, the publication settings
 * come from an integration XML file that they name.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System;
using Zentato.Publisher.Data.Abstractions.Repositories;
using System.Threading.Tasks;
using System.Reflection;
using Zentato.Publisher.Infraestructure.Helpers;
using Zentato.Publisher.Infraestructure.Managers;
using Zentato.Publisher.Views.UserControlViews;
using Zentato.Publisher.Resources.PublisherResources;
using System.Windows;
using Zentato.Publisher.Configurations;
using Zentato.Publisher.Security.Configurations;
using Zentato.Publisher.Security.Providers;
using Zentato.Publisher.Stores;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.ViewModels;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Abstractions.Factory;
using Symeza.DataAccess.Infrastructure;
using Zentato.Publisher.Globalization.Providers;

namespace Zentato.Publisher;

/// <summary>
/// Lógica de interação para App.xaml
/// </summary>
public partial class App : System.Windows.Application
{
    /// <summary>
    /// Assigned in the constructor, so it is ready before OnStartup runs.
    /// </summary>
    private IHost _host = null!;
    /// <summary>
    /// Holds the JWT from the arguments or the access token after sign-in; if it is empty, an
    /// interactive sign-in follows.
    /// </summary>
    private string token = null!;
    public static bool IsToClose { get; set; }
    /// <summary>
    /// This one instance is registered as a singleton and handed to the view model, so what
    /// Bootstrap writes into it is seen by the main window.
    /// </summary>
    private readonly PublisherConfig _publisherConfig = new PublisherConfig();

    public App()
    {
        ConfigureDependencyInjection();
    }

    protected override async void OnStartup(StartupEventArgs args)
    {
        SecurityInternalDefaults.InitializeSecurityProperties(1, "", StartupArgs.GetJwt(args.Args));
        token = SecurityInternalDefaults.Jwt;

        CultureInfoProvider.SetCurrentCulture();

        // With no JWT in the arguments, the user signs in before the update check.
        if (string.IsNullOrEmpty(token))
        {
            await ReloginAsync();
        }

        await Bootstrap(args);

        // Bootstrap, the sign-in handlers or a failed integration file load may have set the flag.
        if (IsToClose)
        {
            Shutdown();
            return;
        }

        // MainWindow is resolved only now, so its view model is built from the configuration
        // Bootstrap has already filled in.
        MainWindow = _host.Services.GetRequiredService<MainWindow>();
        MainWindow.Show();

        base.OnStartup(args);
    }

    private async Task Bootstrap(StartupEventArgs args)
    {
        var actualApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version!.ToString(4);
        var updatesRepository = _host.Services.GetRequiredService<IUpdatesRepository>();

        Model.ApplicationVersionsReleases.DTOs.ApplicationVersionGetResponse? result = null;
        // A failed lookup shows a message and sets the close flag, but flow goes on and
        // AutoUpdateManager receives a null result.
        try
        {
            result = await updatesRepository.GetUpdateAsync(actualApplicationVersion,"ZentatoPublisher");
        }
        catch (Exception )
        {
            MessageWindow.Show(PublisherResources.ErrorGettingUpdate,
                "Zentato Publisher", Model.Commom.Enums.eMessageType.Information);
            IsToClose = true;
        }

        var isForceAuthentication = AutoUpdateManager.UpdateZentatoPublisher(args.Args, result);

        // A false result from AutoUpdateManager ends startup here.
        if (!isForceAuthentication)
        {
            IsToClose = true;
            return;
        }

        // True only when the arguments are non-null and non-empty.
        if (args.Args is not (null or {Length: 0}))
        {
            // The integration file path is read from the arguments before the file is loaded,
            // because the load at the end of this block uses it.
            _publisherConfig.SetSourceIsCatalog(true);
            _publisherConfig.SetIntegrationFilePath(StartupArgs.GetIntegrationFilePath(args.Args));
            StartupArgs.SetInitializationProperties(args.Args,_publisherConfig);

            _publisherConfig.SetPublicationIni(LoadIntegrationFile(_publisherConfig.IntegrationFilePath));
        }
        else
        {
            // OnStartup has already signed in when it got no token from the arguments.
            if (!_publisherConfig.SourceIsCatalog && string.IsNullOrEmpty(token))
            {
                await ReloginAsync();
            }
        }
    }

    protected override void OnExit(ExitEventArgs args)
    {
        // Blocks until the host has stopped, then disposes it.
        _host.StopAsync().GetAwaiter().GetResult();
        _host.Dispose();

        base.OnExit(args);
    }

    /// <summary>
    /// Sets the close flag unless the identity status exists and marks an internal user.
    /// </summary>
    private void IdentityControlOnUserLoggedIn(object sender, EventArgs args)
    {
        if (IdentityProvider.GetIdentityControl().IdentityStatus == null ||
            !IdentityProvider.GetIdentityControl().IdentityStatus.IsInternalUser)
        {
            MessageWindow.Show(PublisherResources.PublisherLocked,
                "Zentato Publisher", Model.Commom.Enums.eMessageType.Information);

            IsToClose = true;
        }
    }

    private void IdentityControlOnExternalUserLoggedIn(object sender, EventArgs e)
    {
        if (IdentityProvider.GetIdentityControl().IdentityStatus == null)
        {
            MessageWindow.Show(PublisherResources.PublisherLocked,
                "Zentato Publisher", Model.Commom.Enums.eMessageType.Information);

            IsToClose = false;
        }
    }

    /// <summary>
    /// The message is skipped when the login code is empty or equals "CanceledByUser" in any letter
    /// case; shutdown of the dispatcher happens either way.
    /// </summary>
    private void IdentityControlOnUserLoggedOut(object sender, EventArgs args)
    {
        IsToClose = true;
        // The null-forgiving operator assumes an identity status exists at logout.
        var loginCode = IdentityProvider.GetIdentityControl().IdentityStatus!.LoginCode;

        if (!string.IsNullOrEmpty(loginCode) &&
            !loginCode.Equals("CanceledByUser", StringComparison.OrdinalIgnoreCase))
        {
            MessageWindow.Show($"{PublisherResources.UnableToAuthenticate} {loginCode} | {IdentityProvider.GetIdentityControl().IdentityStatus!.LoginMessageDetail}",
            "Zentato Publisher", Model.Commom.Enums.eMessageType.Information);
        }

        Current.Dispatcher.InvokeShutdown();
    }

    private MainWindowViewModel CreateMainWindowViewModel(IServiceProvider services)
    {
        return MainWindowViewModel.LoadViewModel(
            services.GetRequiredService<NavigationStore>(),
            services.GetRequiredService<ModalNavigationStore>(),
            services.GetRequiredService<IValidationService>(),
            services.GetRequiredService<IComponentsService>(),
            services.GetRequiredService<IProductsService>(),
            services.GetRequiredService<ILogService>(),
            services.GetRequiredService<IIOService>(),
            services.GetRequiredService<IBackupService>(),
            services.GetRequiredService<IStorageService>(),
            services.GetRequiredService<IPublicationProcessFactory>(),
            _publisherConfig);
    }

    /// <summary>
    /// Resets the identity control, reinitialises the security properties with an empty JWT,
    /// subscribes the login and logout handlers, and awaits sign-in; the handlers may set
    /// IsToClose, which is checked afterwards.
    /// </summary>
    public async Task ReloginAsync()
    {
        IdentityProvider.ResetControl();

        SecurityInternalDefaults.InitializeSecurityProperties(1, "APPLICATION_ID_PLACEHOLDER", "");

        IdentityProvider.GetIdentityControl().OnUserLoggedIn += IdentityControlOnUserLoggedIn;
        IdentityProvider.GetIdentityControl().OnUserLoggedOut += IdentityControlOnUserLoggedOut;

        await IdentityProvider.GetIdentityControl().SignIn();

        // The null-conditional chain leaves the token null when there is no identity status.
        token = IdentityProvider.GetIdentityControl()?.IdentityStatus?.AccessToken;

        if (IsToClose)
        {
            Shutdown();
        }
    }

    /// <summary>
    /// Returns null when loading fails, after showing a message and requesting shutdown.
    /// </summary>
    private PublicationIni? LoadIntegrationFile(string integrationFilePath)
    {
        try
        {
            return XmlObjectSerializer<PublicationIni>.Load(integrationFilePath)!;
        }
        catch (Exception)
        {
            MessageWindow.Show(PublisherResources.NotFoundPublisherIni,
                "Zentato Publisher", Model.Commom.Enums.eMessageType.Information);

            Shutdown();
            IsToClose = true;
        }

        return null;
    }

    private void ConfigureDependencyInjection()
    {
        _host = Microsoft.Extensions.Hosting.Host
            .CreateDefaultBuilder()
            .ConfigureServices(services =>
            {
                services.AddSingleton(_publisherConfig);

                services.AddDependencyInjection();

                services.AddSingleton<NavigationStore>();
                services.AddSingleton<ModalNavigationStore>();

                // Transient registration, so each resolution calls CreateMainWindowViewModel;
                // MainWindow is a singleton, so in practice this runs once.
                services.AddTransient(CreateMainWindowViewModel);
                services.AddSingleton<MainWindow>(service => new MainWindow
                {
                    DataContext = service.GetRequiredService<MainWindowViewModel>()
                });
            })
            .Build();

        _host.Start();
    }
}
