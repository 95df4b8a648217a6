/*
 * Declares asynchronous operations on the fabric reference catalogue: listings, lookup by id,
 * creation, update, code uniqueness check and deletion.
 */
using Obdatix.App.ViewModels;

namespace Obdatix.App.Services;

/// <summary>CRUD des références (catalogue tissus).</summary>
public interface IReferenceService
{
    Task<List<ReferenceResume>> GetReferencesResumeAsync();
    Task<List<Models.Reference>> GetReferencesAsync();
    /// <summary>
    /// Nullable result, so a lookup by id may find nothing.
    /// </summary>
    Task<Models.Reference?> GetReferenceAsync(int id);
    Task<Models.Reference> AjouterReferenceAsync(Models.Reference reference);
    Task MettreAJourReferenceAsync(Models.Reference reference);
    Task<bool> CodeExisteAsync(string code, int? exclureId = null);
    Task<bool> SupprimerReferenceAsync(int id);
}
