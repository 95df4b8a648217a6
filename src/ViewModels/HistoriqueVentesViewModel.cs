using System.Collections.ObjectModel;
using Obdatix.App.Models;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Consultation de l'historique des ventes, avec filtres.</summary>
public partial class HistoriqueVentesViewModel : ObservableObject
{
    private readonly IVenteService _venteService;
    private readonly IClientService _clientService;
    private readonly IStockService _stockService;
    private readonly IDialogService _dialogService;

    [ObservableProperty] private Client? _filtreClient;
    [ObservableProperty] private ItemSelection? _filtreReference;
    [ObservableProperty] private DateTime? _du;
    [ObservableProperty] private DateTime? _au;
    [ObservableProperty] private VenteHistoriqueVM? _venteSelectionnee;
    [ObservableProperty] private string? _messageVide;

    public ObservableCollection<VenteHistoriqueVM> Ventes { get; } = new();
    public ObservableCollection<Client> Clients { get; } = new();
    public ObservableCollection<ItemSelection> References { get; } = new();

    public HistoriqueVentesViewModel(IVenteService venteService, IClientService clientService,
        IStockService stockService, IDialogService dialogService)
    {
        _venteService = venteService;
        _clientService = clientService;
        _stockService = stockService;
        _dialogService = dialogService;
    }

    public async Task ChargerAsync()
    {
        Clients.Clear();
        foreach (var c in await _clientService.GetClientsAsync()) Clients.Add(c);
        References.Clear();
        foreach (var r in await _stockService.GetReferencesSelectionAsync()) References.Add(r);
        // Both lists are refilled before filtering, so the filter pickers are populated when the
        // first results appear.
        await FiltrerAsync();
    }

    [RelayCommand]
    private async Task FiltrerAsync()
    {
        var filtre = new VenteFiltre
        {
            ClientId = FiltreClient?.Id,
            ReferenceId = FiltreReference?.Id,
            Du = Du,
            Au = Au
        };
        var list = await _venteService.GetVentesAsync(filtre);
        // Cleared only after the query returns, so a failing query leaves the previous rows on
        // screen.
        Ventes.Clear();
        foreach (var v in list) Ventes.Add(new VenteHistoriqueVM(v));

        // Set to null whenever rows exist, so a message left from an earlier empty search
        // disappears.
        MessageVide = Ventes.Count == 0 ? Obdatix.App.Resources.Lang.Get("Historique_Vide") : null;
    }

    [RelayCommand]
    private async Task ReinitialiserAsync()
    {
        // All four filters are cleared before reloading, so the reload runs unfiltered.
        FiltreClient = null;
        FiltreReference = null;
        Du = null;
        Au = null;
        await FiltrerAsync();
    }

    [RelayCommand]
    private async Task OuvrirAsync(VenteHistoriqueVM? vente)
    {
        if (vente == null) return;
        // Reloads only when the dialog reports true; otherwise the list is kept as it is.
        if (await _dialogService.OuvrirVenteDetailAsync(vente.Id))
            await FiltrerAsync();   // la vente a pu être modifiée → on rafraîchit
    }
}
