/*
 * Handles client receivables built from sales that are not cancelled. It lists the sales still
 * owing, records a payment against one sale, and builds a client statement. Each call opens and
 * disposes its own context. The remaining amount is always TTC minus paid, computed in memory
 * after loading the sales with their payments.
 */
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Créances clients : ventes restant à payer, paiements, relevé d'un client.</summary>
public class CreanceService(IDbContextFactory<ObdatixDbContext> fabrique) : ICreanceService
{
    /// <summary>
    /// Fixed French culture, used to format the remaining amount shown in the error message.
    /// </summary>
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<List<CreanceVente>> GetCreancesAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var ventes = await db.Ventes.Include(v => v.Client).Include(v => v.Paiements)
            .Where(v => v.Statut != StatutVente.Annulee).OrderBy(v => v.Date).ToListAsync();
        // The filter runs after loading because the remainder is computed in memory, and only a
        // strictly positive remainder is kept. A sale with no due date is never marked late,
        // because comparing null gives false.
        return ventes.Where(v => v.MontantTTC - v.MontantPaye > 0).Select(v => new CreanceVente
        {
            VenteId = v.Id, Numero = v.Numero, Date = v.Date, ClientId = v.ClientId,
            ClientNom = v.Client?.Nom ?? Lang.Get("Commun_ClientPassage"),
            MontantTTC = v.MontantTTC, MontantPaye = v.MontantPaye, Reste = v.MontantTTC - v.MontantPaye,
            Echeance = v.Echeance, EnRetard = v.Echeance < DateTime.Today
        }).ToList();
    }

    public async Task EnregistrerPaiementAsync(int venteId, decimal montant, string note)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // FirstAsync throws when no sale has this id.
        var vente = await db.Ventes.Include(v => v.Paiements).FirstAsync(v => v.Id == venteId);
        var reste = vente.MontantTTC - vente.MontantPaye;
        // The amount must be above zero and no more than the remainder: with TTC 1000 and 700
        // paid, the remainder is 300, so 300 is accepted and 300.01 is rejected.
        if (montant <= 0 || montant > reste)
            throw new InvalidOperationException(string.Format(Lang.Get("Creance_MontantInvalide"), reste.ToString("N2", Fr), Lang.Devise));
        db.PaiementsVente.Add(new PaiementVente { VenteId = venteId, Montant = montant, Note = note });
        db.MouvementsCaisse.Add(new MouvementCaisse
        {
            Sens = SensCaisse.Entree, Montant = montant, Categorie = CategorieCaisse.EncaissementVente,
            VenteId = venteId, Libelle = string.Format(Lang.Get("Creance_Libelle"), vente.Numero)
        });
        // One save stores the payment and its incoming cash entry together.
        await db.SaveChangesAsync();
    }

    public async Task<ReleveClient> GetReleveAsync(int clientId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var client = await db.Clients.FirstAsync(c => c.Id == clientId);
        var ventes = await db.Ventes.Include(v => v.Paiements)
            .Where(v => v.ClientId == clientId && v.Statut != StatutVente.Annulee).OrderBy(v => v.Date).ToListAsync();
        var lignes = ventes.Select(v => new LigneReleve
        {
            VenteId = v.Id, Numero = v.Numero, Date = v.Date,
            MontantTTC = v.MontantTTC, MontantPaye = v.MontantPaye, Reste = v.MontantTTC - v.MontantPaye
        }).ToList();
        // Totals are summed from the statement lines, and payments from every listed sale are
        // flattened into a single list ordered by date.
        return new ReleveClient
        {
            Client = client, Ventes = lignes,
            Paiements = ventes.SelectMany(v => v.Paiements).OrderBy(p => p.Date).ToList(),
            TotalVentes = lignes.Sum(l => l.MontantTTC), TotalPaye = lignes.Sum(l => l.MontantPaye), TotalReste = lignes.Sum(l => l.Reste)
        };
    }
}
