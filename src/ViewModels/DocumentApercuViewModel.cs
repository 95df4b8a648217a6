/*
 * Shows a saved sale so its ticket can be printed or its invoice generated and opened with the
 * shell's default program. Initialiser must set the sale first. Both commands go through
 * ExecuterAsync, which returns at once without a sale, clears the status and turns any exception
 * into an error status. Fermer is raised so the window can close.
 */
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// <summary>Aperçu d'une vente enregistrée : ticket à imprimer, facture à ouvrir.</summary>
public partial class DocumentApercuViewModel(IImpressionService impression, IDocumentService documents) : ObservableObject
{
    public event Action? Fermer;

    [ObservableProperty] private Vente? _vente;
    [ObservableProperty] private string? _messageStatut;

    public void Initialiser(Vente vente) => Vente = vente;

    [RelayCommand]
    private Task ImprimerTicketAsync() => ExecuterAsync(async v =>
    {
        await impression.ImprimerTicketAsync(v);
        MessageStatut = Lang.Get("Msg_ImpressionEnvoyee");
    });

    [RelayCommand]
    private Task OuvrirFactureAsync() => ExecuterAsync(async v =>
    {
        var chemin = await documents.GenererAsync(v);
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(chemin) { UseShellExecute = true });
        MessageStatut = Lang.Get("Doc_Genere") + " " + chemin;
    });

    private async Task ExecuterAsync(Func<Vente, Task> action)
    {
        if (Vente is null) return;
        // The status is cleared before each attempt, so a success message from an earlier action
        // does not linger over a new one.
        MessageStatut = null;
        try { await action(Vente); }
        catch (Exception ex) { MessageStatut = Lang.Get("Msg_Erreur") + " : " + ex.Message; }
    }

    [RelayCommand]
    private void FermerFenetre() => Fermer?.Invoke();
}
