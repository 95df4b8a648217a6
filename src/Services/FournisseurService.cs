/*
 * Reads, adds and updates supplier records, each call using its own short-lived context from the
 * factory. The list is read untracked, with bales and their payments loaded, and each supplier's
 * debt is then summed in memory rather than in the query.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Fiches fournisseurs, avec la dette en cours (reste dû de leurs balles).</summary>
public class FournisseurService : IFournisseurService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique;

    public FournisseurService(IDbContextFactory<ObdatixDbContext> fabrique) => _fabrique = fabrique;

    public async Task<List<Fournisseur>> GetFournisseursAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var fournisseurs = await db.Fournisseurs.AsNoTracking().Include(f => f.Balles).ThenInclude(b => b.Paiements)
            .OrderBy(f => f.Nom).ToListAsync();
        // DetteEnCours is filled only here, after loading: bales owing 300 and 0 give 300, and a
        // supplier with no bales gets 0.
        foreach (var f in fournisseurs)
            f.DetteEnCours = f.Balles.Sum(b => b.ResteDu);
        return fournisseurs;
    }

    public async Task<Fournisseur> AjouterFournisseurAsync(Fournisseur fournisseur)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        db.Fournisseurs.Add(fournisseur);
        await db.SaveChangesAsync();
        return fournisseur;
    }

    public async Task MettreAJourFournisseurAsync(Fournisseur fournisseur)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Only this entity is marked as modified, so all of its columns are written, while any
        // bales hanging off it are left alone.
        db.Entry(fournisseur).State = EntityState.Modified;
        await db.SaveChangesAsync();
    }
}
