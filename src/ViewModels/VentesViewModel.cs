/*
 * Hosts three sub-view-models behind one panel switch, with three booleans marking which panel is
 * shown. Each Afficher command sets these flags through Basculer, then loads that panel's data.
 * ChargerAsync loads only the new-sale panel, whichever panel is flagged. RafraichirAsync reloads
 * the flagged panel, checking new sale, then history, then settings, and does nothing if no flag
 * is set.
 */
namespace Obdatix.App.ViewModels;

public partial class VentesViewModel : ObservableObject, IRafraichissable
{
    /// <summary>
    /// Starts with the new-sale panel shown, the same panel that ChargerAsync loads.
    /// </summary>
    [ObservableProperty] private bool _afficheNouvelle = true;
    [ObservableProperty] private bool _afficheHistorique;
    [ObservableProperty] private bool _afficheParametres;

    public NouvelleVenteViewModel NouvelleVente { get; }
    public HistoriqueVentesViewModel Historique { get; }
    public ParametresViewModel Parametres { get; }

    public VentesViewModel(NouvelleVenteViewModel nouvelleVente,
        HistoriqueVentesViewModel historique,
        ParametresViewModel parametres)
    {
        NouvelleVente = nouvelleVente;
        Historique    = historique;
        Parametres    = parametres;
    }

    public async Task ChargerAsync()
    {
        await NouvelleVente.ChargerAsync();
    }

    public async Task RafraichirAsync()
    {
        if (AfficheNouvelle)     await NouvelleVente.ChargerAsync();
        else if (AfficheHistorique) await Historique.ChargerAsync();
        else if (AfficheParametres) await Parametres.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherNouvelleAsync()
    {
        Basculer(nouvelle: true);
        await NouvelleVente.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherHistoriqueAsync()
    {
        Basculer(historique: true);
        await Historique.ChargerAsync();
    }

    [RelayCommand]
    private async Task AfficherParametresAsync()
    {
        Basculer(parametres: true);
        await Parametres.ChargerAsync();
    }

    /// <summary>
    /// Every parameter defaults to false, so naming one sets its flag and clears the other two.
    /// Callers run this before awaiting the load, so the flag changes are raised before loading
    /// starts.
    /// </summary>
    private void Basculer(bool nouvelle = false, bool historique = false, bool parametres = false)
    {
        AfficheNouvelle     = nouvelle;
        AfficheHistorique   = historique;
        AfficheParametres   = parametres;
    }
}
