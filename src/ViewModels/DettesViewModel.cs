/*
 * Lists supplier debts and records a payment against the chosen one, then opens a receipt for it.
 * Picking a debt presets the amount to its remaining balance. A payment is sent with the debt's
 * BalleId; then the note is cleared, the list is reloaded and the receipt is generated. Any
 * exception on that path becomes the message.
 */
using System.Collections.ObjectModel;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Dettes fournisseurs : liste (échéances en retard signalées), paiement puis son reçu.</summary>
public partial class DettesViewModel(IDetteService dettes, IDocumentService documents) : ObservableObject
{
    public ObservableCollection<DetteBalle> Dettes { get; } = [];

    [ObservableProperty] private DetteBalle? _selection;
    [ObservableProperty] private decimal _montant;
    [ObservableProperty] private string _note = string.Empty;
    [ObservableProperty] private string? _message;

    public async Task ChargerAsync()
    {
        Dettes.Clear();
        foreach (var d in await dettes.GetDettesAsync()) Dettes.Add(d);
    }

    partial void OnSelectionChanged(DetteBalle? value)
    {
        // This only presets the amount, which the user can still edit before paying. A null
        // selection leaves the previous amount in place.
        if (value is not null) Montant = value.Reste;
    }

    [RelayCommand]
    private async Task PayerAsync()
    {
        if (Selection is not { } dette) { Message = Lang.Get("Commun_Selection"); return; }
        // Amount and note are copied here because Note is cleared below before the receipt is
        // built. The receipt must show the values that were actually paid.
        var (montant, note) = (Montant, Note);
        try
        {
            await dettes.EnregistrerPaiementAsync(dette.BalleId, montant, note);
            Note = string.Empty;
            Message = Lang.Get("Msg_VersementEnregistre");
            await ChargerAsync();
            // Le reçu part de l'état d'avant le paiement.
            DocumentOuvert.Ouvrir(await documents.GenererRecuFournisseurAsync(dette, montant, note));
        }
        catch (Exception ex) { Message = ex.Message; }
    }
}
