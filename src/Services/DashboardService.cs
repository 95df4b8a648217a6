/*
 * Builds every dashboard figure with one context: net sales for today, the month and the last
 * seven days, progress towards the monthly target, the cash balance, outstanding totals, stock
 * alerts and supplier due dates. A single sales query covers both the month and the seven-day
 * chart. Netting and outstanding totals come from BilanService, and the cash balance comes from a
 * CaisseService built on the same context factory.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Chiffres du jour et du mois, objectif, encours et alertes du tableau de bord.</summary>
public class DashboardService(IDbContextFactory<ObdatixDbContext> fabrique) : IDashboardService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<DashboardData> ChargerAsync()
    {
        var aujourdhui = DateTime.Today;
        var debutMois = new DateTime(aujourdhui.Year, aujourdhui.Month, 1);
        // Loading starts at whichever is earlier: on the 3rd, today minus 6 falls in the previous
        // month and is chosen; on the 20th, the 1st is earlier and is chosen.
        var depuis = debutMois < aujourdhui.AddDays(-6) ? debutMois : aujourdhui.AddDays(-6);

        await using var db = await _fabrique.CreateDbContextAsync();
        var ventes = (await db.Ventes.AsNoTracking().Include(v => v.Lignes)
                .Where(v => v.Date >= depuis && v.Statut != StatutVente.Annulee).ToListAsync())
            .Select(v => (Jour: v.Date.Date, BilanService.Net(v).Ttc)).ToList();
        var ventesMois = ventes.Where(v => v.Jour >= debutMois).Sum(v => v.Ttc);
        var objectif = (await db.ParametresSociete.AsNoTracking().FirstOrDefaultAsync())?.ObjectifCaMensuel;

        var (creances, dettes, stock) = await BilanService.EncoursAsync(db);

        // Withdrawn rolls are left out, and each remaining roll carries its colour id and, through
        // its range and ball, its reference id.
        var rouleaux = await db.Rouleaux.AsNoTracking().Where(r => r.Statut != StatutRouleau.Retire)
            .Select(r => new { r.CouleurId, r.Couleur!.Gamme!.Balle!.ReferenceId, r.LongueurRestante }).ToListAsync();
        var references = await db.References.AsNoTracking().Where(r => r.SeuilAlerteMetres > 0).ToListAsync();
        var couleurs = await db.Couleurs.AsNoTracking().Where(c => c.SeuilAlerteMetres > 0)
            .Select(c => new { c.Id, c.Nom, c.SeuilAlerteMetres, c.Gamme!.Balle!.Reference!.Code }).ToListAsync();
        // Only thresholds above zero are checked. A reference totals the rolls of all its balls,
        // while a colour totals only its own rolls. A colour with threshold 50 alerts at 20 metres
        // left but not at 0.
        var alertes = references
            .Select(r => new AlerteStock
            {
                Type = TypeNoeud.Reference, Id = r.Id, Libelle = $"{r.Code} {r.Nom}", Seuil = r.SeuilAlerteMetres,
                MetresRestants = rouleaux.Where(x => x.ReferenceId == r.Id).Sum(x => x.LongueurRestante),
            })
            .Concat(couleurs.Select(c => new AlerteStock
            {
                Type = TypeNoeud.Couleur, Id = c.Id, Libelle = $"{c.Code} · {c.Nom}", Seuil = c.SeuilAlerteMetres,
                MetresRestants = rouleaux.Where(x => x.CouleurId == c.Id).Sum(x => x.LongueurRestante),
            }))
            // Une couleur épuisée n'alerte plus (sa balle est finie) : sa référence prend le relais.
            .Where(a => a.MetresRestants < a.Seuil && (a.Type == TypeNoeud.Reference || a.MetresRestants > 0))
            .ToList();

        // The strict comparison with today plus 8 days at midnight keeps unpaid due dates up to
        // any time on day seven, along with all overdue ones.
        var limite = aujourdhui.AddDays(8);
        var echeances = (await db.Echeances.AsNoTracking().Include(e => e.Balle).ThenInclude(b => b!.Fournisseur)
                .Where(e => !e.EstPaye && e.DateEcheance < limite).ToListAsync())
            .OrderBy(e => e.DateEcheance)
            .Select(e => new EcheanceAlerte
            {
                EcheanceId = e.Id, BalleId = e.BalleId, CodeBalle = e.Balle?.CodeBalle ?? string.Empty,
                FournisseurNom = e.Balle?.Fournisseur?.Nom ?? string.Empty, DateEcheance = e.DateEcheance,
                Reste = e.MontantPrevu - e.MontantPaye, EnRetard = e.DateEcheance.Date < aujourdhui,
            }).ToList();

        return new DashboardData
        {
            VentesJour = ventes.Where(v => v.Jour == aujourdhui).Sum(v => v.Ttc),
            VentesMois = ventesMois,
            ObjectifMois = objectif,
            PourcentageObjectif = objectif > 0 ? (double)(ventesMois / objectif.Value * 100) : 0,
            SoldeCaisse = await new CaisseService(_fabrique).GetSoldeAsync(),
            CreancesEnCours = creances, DettesEnCours = dettes, ValeurStock = stock,
            AlertesStock = alertes,
            Echeances = echeances,
            Ventes7Jours = Enumerable.Range(0, 7).Select(i => aujourdhui.AddDays(i - 6))
                .Select(j => new VenteJour { Jour = j, Montant = ventes.Where(v => v.Jour == j).Sum(v => v.Ttc) }).ToList(),
        };
    }
}
