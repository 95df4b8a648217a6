/*
 * Reads and edits the catalogue of references, and each method opens and disposes its own context
 * from the factory. The summary list joins the active references with totals taken from every roll
 * that is not withdrawn. The code check and the guarded delete protect two things: codes stay
 * unique, and no reference still used by bales or sale lines can be removed.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.ViewModels;

namespace Obdatix.App.Services;

/// <summary>Catalogue des références, sur la base.</summary>
public class ReferenceService(IDbContextFactory<ObdatixDbContext> fabrique) : IReferenceService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<List<ReferenceResume>> GetReferencesResumeAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Loads only the reference id and remaining length of each non-withdrawn roll, reached
        // through colour, range and bale, and groups them in memory. A lookup gives an empty
        // sequence for a missing key, so a reference with no rolls shows 0 metres and 0 rolls.
        var rouleaux = (await db.Rouleaux.Where(r => r.Statut != StatutRouleau.Retire)
                .Select(r => new { r.Couleur!.Gamme!.Balle!.ReferenceId, r.LongueurRestante }).ToListAsync())
            .ToLookup(r => r.ReferenceId);
        // GetReferencesAsync opens a second context of its own, and only active references get a
        // summary line.
        return (await GetReferencesAsync()).Select(r => new ReferenceResume
        {
            Id = r.Id, Code = r.Code, Nom = r.Nom, Matiere = r.Matiere, CouleurHex = r.CouleurHex, PhotoPath = r.PhotoPath,
            MetresRestants = rouleaux[r.Id].Sum(x => x.LongueurRestante),
            NbRouleaux = rouleaux[r.Id].Count(),
        }).ToList();
    }

    public async Task<List<Reference>> GetReferencesAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return await db.References.Where(r => r.Actif).OrderBy(r => r.Code).ToListAsync();
    }

    public async Task<Reference?> GetReferenceAsync(int id)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // FindAsync returns null when no reference has this id, and unlike the list it does not
        // filter on Actif.
        return await db.References.FindAsync(id);
    }

    public async Task<Reference> AjouterReferenceAsync(Reference reference)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        db.References.Add(reference);
        await db.SaveChangesAsync();
        return reference;
    }

    public async Task MettreAJourReferenceAsync(Reference reference)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Update attaches the detached reference and marks every column modified, so the whole row
        // is rewritten.
        db.References.Update(reference);
        await db.SaveChangesAsync();
    }

    public async Task<bool> CodeExisteAsync(string code, int? exclureId = null)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Only the input is trimmed, while both sides are compared in lower case, so "AB " matches
        // a stored "ab". With exclureId null, no row is excluded; an edit passes its own id so it
        // does not clash with itself.
        var cle = code.Trim().ToLower();
        return await db.References.AnyAsync(r => r.Code.ToLower() == cle && r.Id != exclureId);
    }

    /// <summary>Refusée (false) tant qu'une balle ou une ligne de vente vise la référence.</summary>
    public async Task<bool> SupprimerReferenceAsync(int id)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        if (await db.Balles.AnyAsync(b => b.ReferenceId == id) || await db.LignesVente.AnyAsync(l => l.ReferenceId == id))
            return false;
        // Runs as a direct database delete and returns false also when no reference has this id.
        return await db.References.Where(r => r.Id == id).ExecuteDeleteAsync() > 0;
    }
}
