/*
 * Holds one reception record, set through Initialiser, and exposes two commands on it. One command
 * sends the reception ticket to the print service. The other asks the document service to generate
 * the reception document and opens the returned file. Both commands follow the same pattern: they
 * clear the status message, raise Occupe, await the service, and then report success or the
 * exception text through MessageStatut.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obdatix.App.Models;
using Obdatix.App.Resources;
using Obdatix.App.Services;

namespace Obdatix.App.ViewModels;

/// Impression du ticket de réception d'une balle et ouverture du document généré.
public partial class ReceptionDocumentViewModel : ObservableObject
{
    private readonly IDocumentService _documentService;
    private readonly IImpressionService _impressionService;
    /// <summary>
    /// Stays null until Initialiser runs, and both commands return without effect while it is null.
    /// </summary>
    private Balle? _balle;

    [ObservableProperty] private string _sousTitre = string.Empty;
    [ObservableProperty] private string? _messageStatut;
    [ObservableProperty] private bool _occupe;

    public ReceptionDocumentViewModel(IDocumentService documentService, IImpressionService impressionService)
    {
        _documentService = documentService;
        _impressionService = impressionService;
    }

    public void Initialiser(Balle balle)
    {
        _balle = balle;
        // The subtitle joins the code and the reception date, formatted as day/month/four-digit
        // year, with a middle dot between them.
        SousTitre = $"{balle.CodeBalle} · {balle.DateReception:dd/MM/yyyy}";
    }

    [RelayCommand]
    private async Task ImprimerTicketAsync()
    {
        if (_balle is null) return;
        MessageStatut = null;
        Occupe = true;
        try
        {
            await _impressionService.ImprimerTicketReceptionAsync(_balle);
            MessageStatut = Lang.Get("Msg_ImpressionEnvoyee");
        }
        catch (Exception ex)
        {
            MessageStatut = Lang.Get("Msg_ImpressionErreur") + " " + ex.Message;
        }
        finally
        {
            // This runs in finally so the busy flag drops whether the service call succeeds or
            // throws.
            Occupe = false;
        }
    }

    [RelayCommand]
    private async Task OuvrirFactureAsync()
    {
        if (_balle is null) return;
        MessageStatut = null;
        Occupe = true;
        try
        {
            var chemin = await _documentService.GenererReceptionAsync(_balle);
            // UseShellExecute makes the operating system open the generated path with the
            // application associated with its file type, rather than starting it as an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(chemin) { UseShellExecute = true });
            MessageStatut = Lang.Get("Doc_Genere") + " " + chemin;
        }
        catch (Exception ex)
        {
            MessageStatut = Lang.Get("Msg_Erreur") + " : " + ex.Message;
        }
        finally
        {
            Occupe = false;
        }
    }
}
