/*
 * Builds the navigation sections from the SectionShell descriptors, keeping only those that have a
 * label key for the current role, and creates each section's view model up front. A section is
 * loaded on its first visit; on later visits it is refreshed if its view model supports that, and
 * otherwise loaded again. The command palette filters these same sections. Notifications are
 * rebuilt from dashboard, credit, debt, settings, trial and update data. The licence state drives
 * the trial flag, a one-time thanks dialog and the notification list.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Obdatix.App.Resources;
using Obdatix.App.Services;
using Wpf.Ui.Controls;

namespace Obdatix.App.ViewModels;

/// <summary>
/// Fenêtre principale : sections selon le rôle, barre latérale réductible, palette de commandes,
/// notifications et profil.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    private readonly IAuthService _auth;
    private readonly IDashboardService _dashboard;
    private readonly ICreanceService _creances;
    private readonly IDetteService _dettes;
    private readonly IParametresService _parametres;
    private readonly IEssaiService _essai;
    private readonly ILicenseService _licence;
    private readonly IDialogService _dialogs;
    /// <summary>
    /// _chargeurs holds each item's initial loader. _chargees records the items already shown once,
    /// and NaviguerAsync uses it to choose between loading and refreshing.
    /// </summary>
    private readonly Dictionary<NavItem, Func<Task>> _chargeurs = new();
    private readonly HashSet<NavItem> _chargees = new();

    public List<NavItem> Sections { get; } = new();
    public ObservableCollection<NavItem> PaletteItems { get; } = new();
    public ObservableCollection<NotificationItem> Notifications { get; } = new();
    public MiseAJourViewModel MiseAJour { get; }

    [ObservableProperty] private NavItem? _sectionCourante;
    /// <summary>
    /// Starts from the saved UI settings. Every later change is written back by
    /// OnSidebarReduiteChanged.
    /// </summary>
    [ObservableProperty] private bool _sidebarReduite = UiSettingsStore.Courant.SidebarReduite;
    [ObservableProperty] private bool _paletteOuverte;
    [ObservableProperty] private string _filtrePalette = string.Empty;
    /// <summary>
    /// -1 means no palette entry is highlighted. FiltrerPalette sets it to 0 whenever at least one
    /// entry matches.
    /// </summary>
    [ObservableProperty] private int _indexPalette = -1;
    [ObservableProperty] private bool _enEssai;

    public string NomUtilisateur => _auth.UtilisateurCourant?.Identifiant ?? string.Empty;
    public string RoleLibelle => Lang.Get(_auth.EstPatron ? "Role_Patron" : "Role_Vendeur");

    /// <summary>Déconnexion faite : la composition ramène l'écran de connexion.</summary>
    public event Action? Deconnexion;

    /// <summary>La composition ouvre la fenêtre des abonnements.</summary>
    public event Action? AbonnementsDemandes;

    public MainViewModel(IEnumerable<SectionShell> sections, IServiceProvider services, IAuthService auth,
        IDashboardService dashboard, ICreanceService creances, IDetteService dettes, IParametresService parametres,
        IEssaiService essai, ILicenseService licence, IDialogService dialogs, MiseAJourViewModel miseAJour)
    {
        (_auth, _dashboard, _creances, _dettes, _parametres) = (auth, dashboard, creances, dettes, parametres);
        (_essai, _licence, _dialogs, MiseAJour) = (essai, licence, dialogs, miseAJour);
        // This sets the backing field directly, so no change notification is raised during
        // construction.
        _enEssai = !licence.EstActivee();
        foreach (var s in sections)
        {
            // If the key for the current role is null, the section is dropped entirely. No view
            // model is created, and it appears neither in Sections nor in the palette.
            var cle = auth.EstEmploye ? s.CleLibelleEmploye : s.CleLibelle;
            if (cle is null) continue;
            var vm = s.Creer(services);
            var item = new NavItem { Section = s.Section, Libelle = Lang.Get(cle), Icone = s.Icone, Vm = vm };
            // The lambda captures this section's own vm, so each item loads its own view model.
            _chargeurs[item] = () => s.Charger(vm);
            Sections.Add(item);
        }
    }

    /// <summary>Première section ouverte, puis la licence et les notifications.</summary>
    public async Task InitialiserAsync()
    {
        // When the role has no sections nothing is shown, but the licence and notifications are
        // still read.
        if (Sections.Count > 0) await NaviguerAsync(Sections[0]);
        await ActualiserLicenceAsync();
    }

    /// <summary>Affiche la section : chargée la première fois, rafraîchie ensuite quand elle le sait.</summary>
    [RelayCommand]
    public async Task NaviguerAsync(NavItem item)
    {
        SectionCourante = item;
        // HashSet.Add returns true only on the first visit, and that visit always uses the loader.
        // On later visits an IRafraichissable view model is refreshed; any other view model is
        // loaded again through its loader.
        if (!_chargees.Add(item) && item.Vm is IRafraichissable r) await r.RafraichirAsync();
        else await _chargeurs[item]();
    }

    /// <summary>
    /// A name with no matching section, as when the role excludes it, completes without navigating.
    /// </summary>
    private Task AllerAsync(string section)
        => Sections.FirstOrDefault(s => s.Section == section) is { } item ? NaviguerAsync(item) : Task.CompletedTask;

    [RelayCommand]
    private void BasculerSidebar() => SidebarReduite = !SidebarReduite;

    partial void OnSidebarReduiteChanged(bool value)
    {
        UiSettingsStore.Courant.SidebarReduite = value;
        UiSettingsStore.Enregistrer();
    }

    // ---- Palette de commandes ----

    [RelayCommand]
    private void OuvrirPalette()
    {
        FiltrePalette = string.Empty;
        FiltrerPalette();
        PaletteOuverte = true;
    }

    partial void OnFiltrePaletteChanged(string value) => FiltrerPalette();

    /// <summary>Les sections dont le libellé contient le filtre, sans tenir compte de la casse ni des accents.</summary>
    private void FiltrerPalette()
    {
        PaletteItems.Clear();
        var comparaison = CultureInfo.InvariantCulture.CompareInfo;
        // CompareInfo.IndexOf returns 0 for an empty search string, so a blank filter lists every
        // section. IgnoreNonSpace drops accents, so "parametres" matches "Paramètres".
        foreach (var s in Sections.Where(s => comparaison.IndexOf(s.Libelle, FiltrePalette.Trim(),
                     CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0))
            PaletteItems.Add(s);
        IndexPalette = PaletteItems.Count > 0 ? 0 : -1;
    }

    [RelayCommand]
    private void FermerPalette() => PaletteOuverte = false;

    [RelayCommand]
    private void PaletteBas()
    {
        // The highlight is clamped at both ends and never wraps around.
        if (IndexPalette < PaletteItems.Count - 1) IndexPalette++;
    }

    [RelayCommand]
    private void PaletteHaut()
    {
        if (IndexPalette > 0) IndexPalette--;
    }

    [RelayCommand]
    private async Task ValiderPaletteAsync()
    {
        // This guards the -1 state of an empty list.
        if (IndexPalette < 0 || IndexPalette >= PaletteItems.Count) return;
        var item = PaletteItems[IndexPalette];
        // The palette is closed before navigating, so it is already hidden while the section
        // loads.
        PaletteOuverte = false;
        await NaviguerAsync(item);
    }

    // ---- Notifications ----

    /// <summary>
    /// Relit les chiffres : alertes de stock du tableau de bord, crédits clients en retard ; pour le
    /// patron, échéances fournisseurs en retard et jour de paie ; pendant l'essai, les jours restants.
    /// Relancée à chaque ouverture de la liste.
    /// </summary>
    [RelayCommand]
    public async Task ChargerNotificationsAsync()
    {
        var donnees = await _dashboard.ChargerAsync();
        var creances = (await _creances.GetCreancesAsync()).Count(c => c.EnRetard);
        // For anyone but the boss, the supplier and settings queries are skipped and 0 and null
        // are passed, so the overdue-debt and payday notices cannot appear.
        var echeances = _auth.EstPatron ? (await _dettes.GetDettesAsync()).Count(d => d.EnRetard) : 0;
        var jourPaie = _auth.EstPatron ? (await _parametres.GetAsync()).JourPaie : null;
        int? joursEssai = EnEssai ? _essai.Etat().JoursRestants : null;
        Notifications.Clear();
        // The counts and today's date are passed as plain arguments, so ConstruireNotifications
        // itself makes no service calls.
        foreach (var n in ConstruireNotifications(donnees.AlertesStock.Count, echeances, creances, jourPaie,
                     DateTime.Today, joursEssai, MiseAJour.MajDisponible))
            Notifications.Add(n);
    }

    /// <summary>Une notification par constat, avec son action ; la paie s'annonce trois jours avant.</summary>
    internal List<NotificationItem> ConstruireNotifications(int alertesStock, int echeancesEnRetard,
        int creancesEnRetard, int? jourPaie, DateTime aujourdhui, int? joursEssai, bool majDisponible)
    {
        var liste = new List<NotificationItem>();
        void Ajouter(bool si, string cle, string detail, SymbolRegular icone, GraviteNotif gravite, Action action)
        {
            if (si) liste.Add(new NotificationItem { Titre = Lang.Get(cle), Detail = detail, Icone = icone, Gravite = gravite, Executer = action });
        }
        string Texte(string cle, object valeur) => string.Format(Lang.Get(cle), valeur);

        Ajouter(alertesStock > 0, "Notif_StockBas", Texte("Notif_StockBasDetail", alertesStock),
            SymbolRegular.Warning24, GraviteNotif.Avertissement, () => _ = AllerAsync("stock"));
        Ajouter(echeancesEnRetard > 0, "Notif_Echeances", Texte("Notif_EcheancesDetail", echeancesEnRetard),
            SymbolRegular.CalendarClock24, GraviteNotif.Critique, () => _ = AllerAsync("finance"));
        Ajouter(creancesEnRetard > 0, "Notif_Creances", Texte("Notif_CreancesDetail", creancesEnRetard),
            SymbolRegular.Payment24, GraviteNotif.Avertissement, () => _ = AllerAsync("finance"));
        if (jourPaie is { } jour)
        {
            // The payday is clamped to the month's length. With jourPaie 31 on 28 April, min(31,
            // 30) − 28 = 2, so the notice shows. Once the day has passed, ecart is negative and
            // nothing shows: for jourPaie 2 on the 30th, ecart is −28.
            var ecart = Math.Min(jour, DateTime.DaysInMonth(aujourdhui.Year, aujourdhui.Month)) - aujourdhui.Day;
            Ajouter(ecart is >= 0 and <= 3, "Notif_Paie", Texte("Notif_PaieDetail", ecart),
                SymbolRegular.Wallet24, GraviteNotif.Info, () => _ = AllerAsync("finance"));
        }
        if (joursEssai is { } jours)
            Ajouter(true, "Notif_Essai", Texte("Notif_EssaiDetail", jours), SymbolRegular.Clock24,
                jours <= 3 ? GraviteNotif.Critique : GraviteNotif.Info, () => AbonnementsDemandes?.Invoke());
        Ajouter(majDisponible, "Notif_Maj", MiseAJour.MessageMaj, SymbolRegular.ArrowDownload24, GraviteNotif.Info,
            () => MiseAJour.TelechargerCommand.Execute(null));
        return liste;
    }

    [RelayCommand]
    private void ExecuterNotification(NotificationItem notification) => notification.Executer?.Invoke();

    // ---- Profil ----

    [RelayCommand]
    private void Deconnecter()
    {
        _auth.Deconnecter();
        Deconnexion?.Invoke();
    }

    [RelayCommand]
    private void APropos() => _dialogs.OuvrirAPropos();

    [RelayCommand]
    private void Abonnements() => AbonnementsDemandes?.Invoke();

    /// <summary>Une clé de licence saisie pendant l'essai.</summary>
    [RelayCommand]
    private async Task ActiverLicenceAsync()
    {
        // The licence is reread only when the activation dialog returns true.
        if (_dialogs.OuvrirActivation()) await ActualiserLicenceAsync();
    }

    /// <summary>
    /// Relit la licence (activée au démarrage, par une clé ou un abonnement) : l'essai se termine et
    /// le remerciement s'affiche une fois ; puis les notifications.
    /// </summary>
    public async Task ActualiserLicenceAsync()
    {
        EnEssai = !_licence.EstActivee();
        // The flag is saved before the dialog opens, so the thanks appears only once per settings
        // store after activation.
        if (!EnEssai && !UiSettingsStore.Courant.RemerciementAffiche)
        {
            UiSettingsStore.Courant.RemerciementAffiche = true;
            UiSettingsStore.Enregistrer();
            _dialogs.OuvrirRemerciement();
        }
        // Notifications are rebuilt after the trial flag changes, so the trial notice disappears
        // once the licence is active.
        await ChargerNotificationsAsync();
    }
}
