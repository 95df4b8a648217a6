using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>
/// VM de la section Finance : conteneur avec 5 sous-sections —
/// Caisse, Créances, Dettes, Salaires, Bilan.
/// Pattern onglets : côté View, chaque sous-section est visible selon son drapeau Affiche*.
/// </summary>
public partial class FinanceViewModel : ObservableObject, IRafraichissable
{
    private readonly IAuthService _auth;

    [ObservableProperty]
    private bool _afficheCaisse = true;

    [ObservableProperty]
    private bool _afficheCreances;

    [ObservableProperty]
    private bool _afficheDettes;
    [ObservableProperty]
    private bool _afficheSalaires;
    [ObservableProperty]
    private bool _afficheBilan;

    /// <summary>
    /// A single instance holds all five sub-views; only one Affiche* flag is true at any time, and
    /// that flag decides which one the view shows.
    /// </summary>
    public FinanceViewModel(
        CaisseViewModel caisse,
        CreancesViewModel creances,
        DettesViewModel dettes,
        SalairesViewModel salaires,
        BilanViewModel bilan,
        IAuthService auth)
    {
        Caisse = caisse;
        Creances = creances;
        Dettes = dettes;
        Salaires = salaires;
        Bilan = bilan;
        _auth = auth;

        // Employé → vue limitée à Crédits (Créances). La sous-section par défaut
        // devient Créances pour ne pas atterrir sur une vue interdite.
        if (_auth.EstEmploye)
        {
            _afficheCaisse = false;
            _afficheCreances = true;
        }
    }

    public CaisseViewModel Caisse { get; }
    public CreancesViewModel Creances { get; }
    public DettesViewModel Dettes { get; }
    public SalairesViewModel Salaires { get; }
    public BilanViewModel Bilan { get; }

    /// <summary>Reflet de <see cref="IAuthService.EstPatron"/> — la View masque les onglets Caisse/Dettes/Salaires/Bilan si false.</summary>
    public bool EstPatron => _auth.EstPatron;

    /// <summary>
    /// Titre aligné sur le rôle : un employé accède à Finance via le bouton
    /// « Soldes clients » — le titre unique « Finance/Trésorerie » était incohérent avec
    /// l'entrée visible du menu. Le patron garde le titre Finance.
    /// </summary>
    public string TitreSection => _auth.EstEmploye
        ? Resources.Lang.Get("Nav_SoldesClients")
        : Resources.Lang.Get("Nav_Finance");

    /// <summary>
    /// Chargement explicite à l'arrivée sur la section (anti re-pop ; même logique que
    /// les onglets). Employé → Créances (seul onglet visible) ; patron → onglet Caisse/Trésorerie.
    /// </summary>
    public async Task ChargerAsync()
    {
        // The first load follows the role, not the current flags, so an employee never loads
        // Caisse.
        if (_auth.EstEmploye)
            await Creances.ChargerAsync();
        else
            await Caisse.ChargerAsync();
    }

    public async Task RafraichirAsync()
    {
        // Only the visible sub-section is reloaded. The order follows Basculer, which keeps
        // exactly one flag true.
        if (AfficheCaisse) await Caisse.ChargerAsync();
        else if (AfficheCreances) await Creances.ChargerAsync();
        else if (AfficheDettes) await Dettes.ChargerAsync();
        else if (AfficheSalaires) await Salaires.ChargerAsync();
        else if (AfficheBilan) await Bilan.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherCaisseAsync()
    {
        // This guard repeats the one in the view, so the command cannot switch an employee to a
        // forbidden tab even if it is called another way.
        if (_auth.EstEmploye) return;
        Basculer(caisse: true);
        await Caisse.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherCreancesAsync()
    {
        // Créances is the one tab open to every role, so it has no role check.
        Basculer(creances: true);
        await Creances.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherDettesAsync()
    {
        if (_auth.EstEmploye) return;
        Basculer(dettes: true);
        await Dettes.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherSalairesAsync()
    {
        if (_auth.EstEmploye) return;
        Basculer(salaires: true);
        await Salaires.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherBilanAsync()
    {
        if (_auth.EstEmploye) return;
        Basculer(bilan: true);
        await Bilan.ChargerAsync();
    }

    /// <summary>
    /// Every flag is reset on each call, so calling it with one argument leaves exactly that tab
    /// shown. The flags are switched before loading, so the view changes at once, before the data
    /// arrives.
    /// </summary>
    private void Basculer(bool caisse = false, bool creances = false, bool dettes = false, bool salaires = false, bool bilan = false)
    {
        AfficheCaisse = caisse;
        AfficheCreances = creances;
        AfficheDettes = dettes;
        AfficheSalaires = salaires;
        AfficheBilan = bilan;
    }
}
