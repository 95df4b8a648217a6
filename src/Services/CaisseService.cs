/*
 * Treats the cash register as a list of movements, computing the balance and the daily journal on
 * demand rather than storing a running balance. Manual entries are validated before a context is
 * opened, and their category follows their direction.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Caisse : solde, journal d'un jour, apports et dépenses manuels.</summary>
public class CaisseService(IDbContextFactory<ObdatixDbContext> fabrique) : ICaisseService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<decimal> GetSoldeAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var mouvements = await db.MouvementsCaisse.Select(m => new { m.Sens, m.Montant }).ToListAsync();
        // Entries add and outflows subtract, so the balance can go negative; with no movements it
        // is zero.
        return mouvements.Sum(m => m.Sens == SensCaisse.Entree ? m.Montant : -m.Montant);
    }

    public async Task<List<MouvementCaisse>> GetJournalAsync(DateTime jour)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // A half-open day runs from midnight to the next midnight; Id breaks ties between
        // movements with the same timestamp.
        var debut = jour.Date;
        var fin = debut.AddDays(1);
        return await db.MouvementsCaisse.Where(m => m.Date >= debut && m.Date < fin)
            .OrderBy(m => m.Date).ThenBy(m => m.Id).ToListAsync();
    }

    public async Task AjouterManuelAsync(SensCaisse sens, decimal montant, string libelle)
    {
        // Zero or negative amounts and blank labels are rejected with localised messages before
        // anything is saved.
        if (montant <= 0) throw new InvalidOperationException(Lang.Get("Caisse_MontantInvalide"));
        if (string.IsNullOrWhiteSpace(libelle)) throw new InvalidOperationException(Lang.Get("Caisse_LibelleRequis"));
        await using var db = await _fabrique.CreateDbContextAsync();
        db.MouvementsCaisse.Add(new MouvementCaisse
        {
            Sens = sens, Montant = montant, Libelle = libelle.Trim(),
            Categorie = sens == SensCaisse.Entree ? CategorieCaisse.ApportManuel : CategorieCaisse.DepenseManuelle
        });
        await db.SaveChangesAsync();
    }
}
