using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Finance : caisse, créances, dettes, salaires et bilan, un onglet à la fois ; l'employé n'a que les créances.</summary>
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

    public bool EstPatron => _auth.EstPatron;

    public string TitreSection => _auth.EstEmploye
        ? Resources.Lang.Get("Nav_SoldesClients")
        : Resources.Lang.Get("Nav_Finance");

    public async Task ChargerAsync()
    {
        if (_auth.EstEmploye)
            await Creances.ChargerAsync();
        else
            await Caisse.ChargerAsync();
    }

    public async Task RafraichirAsync()
    {
        if (AfficheCaisse) await Caisse.ChargerAsync();
        else if (AfficheCreances) await Creances.ChargerAsync();
        else if (AfficheDettes) await Dettes.ChargerAsync();
        else if (AfficheSalaires) await Salaires.ChargerAsync();
        else if (AfficheBilan) await Bilan.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherCaisseAsync()
    {
        if (_auth.EstEmploye) return;
        Basculer(caisse: true);
        await Caisse.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherCreancesAsync()
    {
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

    private void Basculer(bool caisse = false, bool creances = false, bool dettes = false, bool salaires = false, bool bilan = false)
    {
        AfficheCaisse = caisse;
        AfficheCreances = creances;
        AfficheDettes = dettes;
        AfficheSalaires = salaires;
        AfficheBilan = bilan;
    }
}
