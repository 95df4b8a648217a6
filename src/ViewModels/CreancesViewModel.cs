using System.Collections.ObjectModel;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Créances clients : liste (retards signalés), paiement puis son reçu.</summary>
public partial class CreancesViewModel(ICreanceService creances, IDocumentService documents) : ObservableObject
{
    public ObservableCollection<CreanceVente> Creances { get; } = [];

    [ObservableProperty] private CreanceVente? _selection;
    [ObservableProperty] private decimal _montant;
    [ObservableProperty] private string _note = string.Empty;
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        Creances.Clear();
        foreach (var c in await creances.GetCreancesAsync()) Creances.Add(c);
    }

    partial void OnSelectionChanged(CreanceVente? value)
    {
        // The amount is prefilled with the remaining balance. Clearing the selection keeps the
        // last amount.
        if (value is not null) Montant = value.Reste;
    }

    [RelayCommand]
    private async Task PayerAsync()
    {
        if (Selection is not { } creance) { Message = Lang.Get("Commun_Selection"); return; }
        // Values are captured before the await, so the receipt shows exactly what was paid.
        var (montant, note) = (Montant, Note);
        try
        {
            await creances.EnregistrerPaiementAsync(creance.VenteId, montant, note);
            // The amount is not reset. The next selection prefills it.
            Note = string.Empty;
            Message = Lang.Get("Msg_VersementEnregistre");
            await ChargerAsync();
            // Le reçu part de l'état d'avant le paiement.
            DocumentOuvert.Ouvrir(await documents.GenererRecuClientAsync(creance, montant, note));
        }
        catch (Exception ex) { Message = ex.Message; }
    }
}
