/*
 * Builds the service container and runs startup as a chain of modal gates. A pending restore is
 * applied before the database file is touched, and the schema is created if needed. The launch
 * counter and culture are then set, followed by the licence-or-trial gate, the account gate and,
 * if it was never completed, onboarding. A false result from any gate shuts the application down;
 * otherwise the sync cycle starts and the main window opens. Every Get call and window code share
 * the static Services provider, so nothing may resolve a service before OnStartup assigns it.
 */
using System.Globalization;
using System.Net.Http;
using System.Windows;
using System.Windows.Markup;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Obdatix.App.Data;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Obdatix.App.ViewModels;
using Obdatix.App.Views;
using Obdatix.Cloud.Contracts;
using Wpf.Ui.Controls;

namespace Obdatix.App;

/// <summary>
/// Composition des services et démarrage : restauration en attente, base, langue, licence ou essai,
/// compte, coordonnées de la société, puis la fenêtre principale. Quitter une étape ferme l'application.
/// </summary>
public partial class App : Application
{
    /// <summary>Les services et modèles de vue, pour le code des fenêtres et DialogService.</summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>
    /// Resolves a registered service from Services and throws if the type was never registered; it
    /// only works after OnStartup has assigned Services.
    /// </summary>
    private static T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    private static ServiceProvider Composer()
    {
        var s = new ServiceCollection();
        // A factory rather than one shared context: each service creates and disposes its own
        // short-lived context per operation, which suits services that live for the whole process.
        s.AddDbContextFactory<ObdatixDbContext>(o => o.UseSqlite($"Data Source={ObdatixPaths.CheminBase}"));
        // One shared HttpClient, so relative request URIs resolve against the cloud address.
        s.AddSingleton(new HttpClient { BaseAddress = CloudAdresse.Base });

        // Every service is a singleton, so in-memory state such as the connected user in
        // AuthService is the same for the whole process.
        s.AddSingleton<IAuthService, AuthService>();
        s.AddSingleton<IParametresService, ParametresService>();
        s.AddSingleton<IClientService, ClientService>();
        s.AddSingleton<IFournisseurService, FournisseurService>();
        s.AddSingleton<ICouleurConnueService, CouleurConnueService>();
        s.AddSingleton<IReferenceService, ReferenceService>();
        s.AddSingleton<IStockService, StockService>();
        s.AddSingleton<IReceptionService, ReceptionService>();
        s.AddSingleton<IVenteService, VenteService>();
        s.AddSingleton<ICaisseService, CaisseService>();
        s.AddSingleton<ICreanceService, CreanceService>();
        s.AddSingleton<IDetteService, DetteService>();
        s.AddSingleton<ISalaireService, SalaireService>();
        s.AddSingleton<IBilanService, BilanService>();
        s.AddSingleton<IDashboardService, DashboardService>();
        s.AddSingleton<IPremiersPasService, PremiersPasService>();
        s.AddSingleton<IRemiseAZeroService, RemiseAZeroService>();
        s.AddSingleton<ISauvegardeService, SauvegardeService>();
        s.AddSingleton<ILicenseService, LicenseService>();
        // The trial service is registered under its concrete type, and the interface maps to that
        // same instance. PasserLicenceAsync can therefore call Demarrer while other code reads the
        // same trial state through IEssaiService.
        s.AddSingleton<EssaiService>();
        s.AddSingleton<IEssaiService>(sp => sp.GetRequiredService<EssaiService>());
        s.AddSingleton<EssaiFileEnvoi>();
        s.AddSingleton<IEssaiCloudClient, EssaiCloudClient>();
        s.AddSingleton<ISyncService, SyncService>();
        s.AddSingleton<IPaiementCloudClient, PaiementCloudClient>();
        // The shutdown callback goes through the dispatcher because Application.Shutdown must run
        // on the UI thread that owns the application.
        s.AddSingleton<IMiseAJourService>(sp => new MiseAJourService(sp.GetRequiredService<HttpClient>(),
            () => Current.Dispatcher.Invoke(Current.Shutdown)));
        s.AddSingleton<IDocumentService, DocumentService>();
        s.AddSingleton<IImpressionService, ImpressionService>();
        s.AddSingleton<IDialogService, DialogService>();

        // Chaque modèle de vue est neuf à chaque demande.
        foreach (var type in typeof(App).Assembly.GetTypes().Where(t => t.Namespace == typeof(MainViewModel).Namespace
                     && t.Name.EndsWith("ViewModel") && t is { IsClass: true, IsAbstract: false }))
            s.AddTransient(type);

        // Les sections de la fenêtre principale, dans l'ordre de la barre latérale.
        s.AddSingleton(SectionShell.De<DashboardViewModel>("dashboard", "Nav_TableauDeBord", null, SymbolRegular.Home24, vm => vm.ChargerAsync()));
        s.AddSingleton(SectionShell.De<StockViewModel>("stock", "Nav_Stock", "Nav_Stock", SymbolRegular.Box24, vm => vm.ChargerAsync()));
        s.AddSingleton(SectionShell.De<VentesViewModel>("ventes", "Nav_Ventes", "Nav_Ventes", SymbolRegular.Cart24, vm => vm.ChargerAsync()));
        s.AddSingleton(SectionShell.De<ClientsViewModel>("clients", "Nav_Clients", "Nav_Clients", SymbolRegular.People24, vm => vm.ChargerAsync()));
        s.AddSingleton(SectionShell.De<FournisseursViewModel>("fournisseurs", "Nav_Fournisseurs", "Nav_Fournisseurs", SymbolRegular.VehicleTruck24, vm => vm.ChargerAsync()));
        s.AddSingleton(SectionShell.De<FinanceViewModel>("finance", "Nav_Finance", "Nav_SoldesClients", SymbolRegular.Money24, vm => vm.ChargerAsync()));
        // Registrations are fixed once the provider is built, so anything added after this point
        // cannot be resolved.
        return s.BuildServiceProvider();
    }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // Must run before the container exists and before the database is opened, so the restored
        // file replaces the base while no SQLite connection holds it.
        ObdatixPaths.AppliquerRestaurationEnAttente();
        Services = Composer();
        // Ensures the tables exist before PasserCompteAsync queries the users.
        ObdatixDbContext.Ouvrir(Get<IDbContextFactory<ObdatixDbContext>>());
        // The launch is counted and saved immediately, so launches that end at a gate are counted
        // too.
        UiSettingsStore.Courant.NbLancements++;
        UiSettingsStore.Enregistrer();
        // Runs before the first window is built, so every element picks up the overridden default
        // language.
        AppliquerLangue();

        // Short-circuit order: the account gate runs only after the licence gate passes, and
        // either one returning false ends the app before any main window exists.
        if (!await PasserLicenceAsync() || !await PasserCompteAsync())
        {
            Shutdown();
            return;
        }
        if (!UiSettingsStore.Courant.OnboardingFait && !await Get<IDialogService>().OuvrirOnboardingAsync())
        {
            Shutdown();
            return;
        }
        // The sync cycle starts only once every gate has passed.
        Get<ISyncService>().DemarrerCycle();
        await OuvrirFenetrePrincipaleAsync();
    }

    /// <summary>Culture des dates et nombres selon la langue choisie (appliquée au démarrage).</summary>
    private static void AppliquerLangue()
    {
        // Arabic selects ar-DZ and any other language selects fr-FR. Both the default culture for
        // new threads and the current thread's culture are set, so continuations on pool threads
        // format dates and numbers the same way.
        var culture = new CultureInfo(LangManager.EstArabe ? "ar-DZ" : "fr-FR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
        // WPF bindings format with the element's Language rather than CurrentCulture. Overriding
        // the default metadata makes them use the chosen culture. This override can be applied
        // only once per type, so the method must run only once per process.
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
    }

    /// <summary>
    /// Licence activée, sinon l'essai : la demande d'essai au premier démarrage (envoyée, ou mise en
    /// file hors ligne), puis l'activation obligatoire une fois l'essai terminé.
    /// </summary>
    private static async Task<bool> PasserLicenceAsync()
    {
        // An activated licence skips both the trial form and the expiry check.
        if (Get<ILicenseService>().EstActivee()) return true;
        var ui = UiSettingsStore.Courant;
        // The trial form is shown only once, because the flag is saved after the trial starts.
        if (!ui.SaisieEssaiFaite)
        {
            var saisie = Get<SaisieEssaiViewModel>();
            // Closing the window without confirming, or confirming without a request in Charge,
            // ends startup.
            if (new SaisieEssaiWindow { DataContext = saisie }.ShowDialog() != true || saisie.Charge is not { } demande)
                return false;
            // If sending fails, the request is queued; the trial starts either way, so an offline
            // first launch still gets its trial.
            if (!await Get<IEssaiCloudClient>().EnvoyerAsync(demande))
                Get<EssaiFileEnvoi>().Ajouter(demande);
            Get<EssaiService>().Demarrer();
            ui.SaisieEssaiFaite = true;
            UiSettingsStore.Enregistrer();
        }
        // Seul un essai démarré (début enregistré) et non terminé laisse passer.
        var essai = Get<IEssaiService>().Etat();
        // Example: a trial that was started and has not ended returns true here. A finished trial
        // falls through to the activation window, set up for an expired trial, and only a
        // confirmed activation lets startup continue.
        if (essai.Demarre && !essai.Termine) return true;
        var activation = Get<ActivationViewModel>();
        activation.ConfigurerEssaiExpire();
        return new ActivationWindow { DataContext = activation }.ShowDialog() == true;
    }

    /// <summary>Le premier compte, sinon la session mémorisée, sinon la connexion.</summary>
    private static async Task<bool> PasserCompteAsync()
    {
        var auth = Get<IAuthService>();
        // With no user in the database, the first account is created in the setup window, and that
        // window's result decides the gate without a separate login.
        if (!await auth.CompteExisteAsync())
            return new CompteSetupWindow { DataContext = Get<CompteSetupViewModel>() }.ShowDialog() == true;
        // A stored session takes priority; the login window appears only when no valid saved Id is
        // found.
        return await auth.RestaurerSessionAsync() || await ConnecterAsync();
    }

    private static async Task<bool> ConnecterAsync()
    {
        var login = Get<LoginViewModel>();
        // Accounts are loaded before the window opens, so its list is already filled.
        await login.ChargerComptesAsync();
        return new LoginWindow { DataContext = login }.ShowDialog() == true;
    }

    private async Task OuvrirFenetrePrincipaleAsync()
    {
        // View models are transient, so this is a fresh instance; after a logout it holds the
        // state of the newly connected account.
        var vm = Get<MainViewModel>();
        vm.Deconnexion += OnDeconnexion;
        // The handler deliberately discards the task so the event returns at once.
        vm.AbonnementsDemandes += () => _ = OuvrirAbonnementsAsync(vm);
        MainWindow = new MainWindow { DataContext = vm };
        if (LangManager.EstArabe) MainWindow.FlowDirection = FlowDirection.RightToLeft;
        // From here, closing the main window quits the app; OnDeconnexion turns this off before it
        // closes the window.
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        MainWindow.Show();

        // The window is shown first and initialised afterwards, so it is visible while data loads.
        await vm.InitialiserAsync();
        // Not awaited, so a slow or offline update check never delays the subscriptions prompt.
        _ = VerifierMiseAJourAsync(vm);
        // The subscriptions window opens at start only during a trial, and only if the user has
        // not chosen to hide it.
        if (vm.EnEssai && !UiSettingsStore.Courant.AbonnementsMasque)
            await OuvrirAbonnementsAsync(vm);
    }

    private async Task OuvrirAbonnementsAsync(MainViewModel vm)
    {
        // The licence is refreshed after the modal window closes, whatever the dialog result.
        new AbonnementsWindow { DataContext = Get<AbonnementsViewModel>(), Owner = MainWindow }.ShowDialog();
        // Un abonnement payé active la licence : l'essai s'arrête.
        await vm.ActualiserLicenceAsync();
    }

    /// <summary>Lancée sans attendre : hors ligne, la tâche échoue sans bandeau ni notification.</summary>
    private static async Task VerifierMiseAJourAsync(MainViewModel vm)
    {
        await vm.MiseAJour.VerifierAsync();
        // Notifications are reloaded only when an update is available.
        if (vm.MiseAJour.MajDisponible) await vm.ChargerNotificationsAsync();
    }

    /// <summary>Retour à la connexion ; la fenêtre principale est refaite pour le compte connecté.</summary>
    private async void OnDeconnexion()
    {
        // Explicit shutdown must be set first; otherwise closing the main window would quit before
        // the login window could open.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;
        MainWindow.Close();
        // A successful login rebuilds the main window through the same path as startup; cancelling
        // quits.
        if (await ConnecterAsync()) await OuvrirFenetrePrincipaleAsync();
        else Shutdown();
    }
}
