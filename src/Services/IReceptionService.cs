using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Enregistre la réception d'une nouvelle balle entrée en stock.</summary>
public interface IReceptionService
{
    /// <summary>
    /// Enregistre la balle avec ses gammes, couleurs et rouleaux.
    /// </summary>
    Task<Balle> EnregistrerReceptionAsync(Balle balle);

    /// <summary>Prochain code d'arrivage pour l'année donnée.</summary>
    Task<string> ProchainCodeArrivageAsync(int annee);

    /// <summary>
    /// Returns null when the bale has no note.
    /// </summary>
    Task<string?> GetNoteBalleAsync(int balleId);
    /// <summary>
    /// A null note is accepted.
    /// </summary>
    Task DefinirNoteBalleAsync(int balleId, string? note);
}
