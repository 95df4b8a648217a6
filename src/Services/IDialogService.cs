using Obdatix.App.Models;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Services;

/// <summary>Ouverture des fenêtres de dialogue.</summary>
public interface IDialogService
{
    Task<bool> OuvrirReceptionBalleAsync();
    Task<bool> OuvrirNoteArrivageAsync(int balleId);
    bool OuvrirNouvelleReference();
    Task<bool> OuvrirModifierReferenceAsync(int referenceId);
    /// <summary>
    /// Excluded rolls keep a roll from being added twice to the same sale; the returned list is the
    /// chosen lines.
    /// </summary>
    Task<List<LigneVenteVM>> OuvrirVenteLotAsync(IReadOnlyCollection<int> rouleauxExclus, int? referencePreselectionnee);
    Task AfficherDocumentAsync(Vente vente);
    /// <summary>
    /// Returns true when a return was recorded in the dialog.
    /// </summary>
    Task<bool> OuvrirVenteDetailAsync(int venteId);
    Task<bool> OuvrirOnboardingAsync();
    bool OuvrirActivation();
    void OuvrirAPropos();
    void OuvrirRemerciement();
    bool OuvrirConfirmationReinitialisation();
    /// <summary>
    /// Synchronous, and returns no result.
    /// </summary>
    void ProposerDocumentReception(Balle balle);
}
