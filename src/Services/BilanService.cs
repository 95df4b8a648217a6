/*
 * Computes the figures for the calendar week, month or year that contains a reference date. It
 * derives a half-open date range and loads, within it, the non-cancelled sales with their lines,
 * the cash movements and the received bales. Every sale is netted of its returns through Net.
 * Outstanding receivables, debts and stock value come from EncoursAsync and cover all data, not
 * just the period.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Résultats d'une semaine (lundi à dimanche), d'un mois ou d'une année.</summary>
public class BilanService(IDbContextFactory<ObdatixDbContext> fabrique) : IBilanService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<BilanResultat> CalculerAsync(PeriodeBilan periode, DateTime dateReference)
    {
        var jour = dateReference.Date;
        // Weeks start on Monday. DayOfWeek is 0 for Sunday, so (0+6)%7 = 6 days back; for
        // Wednesday, (3+6)%7 = 2. Any value other than week or month falls through to the year.
        var debut = periode switch
        {
            PeriodeBilan.Semaine => jour.AddDays(-(((int)jour.DayOfWeek + 6) % 7)),
            PeriodeBilan.Mois => new DateTime(jour.Year, jour.Month, 1),
            _ => new DateTime(jour.Year, 1, 1),
        };
        // The end is exclusive, so filters use < and no time of day on the last day is lost; Fin
        // reports the day before it.
        var finExclue = periode switch
        {
            PeriodeBilan.Semaine => debut.AddDays(7),
            PeriodeBilan.Mois => debut.AddMonths(1),
            _ => debut.AddYears(1),
        };
        var libelle = periode switch
        {
            PeriodeBilan.Semaine => $"{Lang.Get("Bilan_Semaine")} {debut:dd/MM/yyyy}",
            PeriodeBilan.Mois => $"{Lang.Get("Bilan_Mois")} {debut:MM/yyyy}",
            _ => $"{Lang.Get("Bilan_Annee")} {debut:yyyy}",
        };

        await using var db = await _fabrique.CreateDbContextAsync();
        var ventes = await db.Ventes.AsNoTracking().Include(v => v.Lignes)
            .Where(v => v.Date >= debut && v.Date < finExclue && v.Statut != StatutVente.Annulee).ToListAsync();
        var nets = ventes.Select(Net).ToList();
        var ht = nets.Sum(n => n.Ht);
        // Cost is net quantity times the purchase price frozen on each line, so later price
        // changes do not alter past periods.
        var cout = ventes.SelectMany(v => v.Lignes).Sum(l => (decimal)l.QuantiteNette * l.PrixAchatIndicatifSnapshot);

        var caisse = await db.MouvementsCaisse.AsNoTracking()
            .Where(m => m.Date >= debut && m.Date < finExclue).ToListAsync();
        // Local function that groups one direction's loaded movements by category and sums them; a
        // category with no movements gets no key.
        Dictionary<CategorieCaisse, decimal> ParCategorie(SensCaisse sens) => caisse.Where(m => m.Sens == sens)
            .GroupBy(m => m.Categorie).ToDictionary(g => g.Key, g => g.Sum(m => m.Montant));
        var entrees = ParCategorie(SensCaisse.Entree);
        var sorties = ParCategorie(SensCaisse.Sortie);

        var achats = await db.Balles.AsNoTracking().Where(b => b.DateReception >= debut && b.DateReception < finExclue)
            .Select(b => b.MontantTotalAchat).ToListAsync();
        // Uses the same context, but over all records rather than only the period.
        var (creances, dettes, stock) = await EncoursAsync(db);

        // SalairesPayes is the Salaire outflow category, or zero when it is absent; the gross
        // margin is HT sales minus cost.
        return new BilanResultat
        {
            Periode = periode, Libelle = libelle, Debut = debut, Fin = finExclue.AddDays(-1),
            NbVentes = ventes.Count,
            VentesTTC = nets.Sum(n => n.Ttc), VentesHT = ht, VentesTva = nets.Sum(n => n.Tva),
            CoutAchat = cout, MargeBrute = ht - cout,
            EntreesCaisse = entrees.Values.Sum(), SortiesCaisse = sorties.Values.Sum(),
            EntreesParCategorie = entrees, SortiesParCategorie = sorties,
            SalairesPayes = sorties.GetValueOrDefault(CategorieCaisse.Salaire),
            AchatsBalles = achats.Sum(),
            CreancesEnCours = creances, DettesEnCours = dettes, ValeurStock = stock,
        };
    }

    /// <summary>
    /// Montants d'une vente nets de ses retours : les mètres retournés au prix de la ligne, avec la TVA de la vente.
    /// Les lignes doivent être chargées.
    /// </summary>
    internal static (decimal Ht, decimal Tva, decimal Ttc) Net(Vente v)
    {
        // Example: 2 m returned at 500 gives 1000 HT; at a rate of 19 the VAT is 190 after
        // rounding to 2 decimals, so TTC drops by 1190.
        var retourHt = v.Lignes.Sum(l => (decimal)l.QuantiteRetournee * l.PrixMetre);
        var retourTva = Math.Round(retourHt * v.TauxTva / 100, 2);
        return (v.MontantHT - retourHt, v.MontantTva - retourTva, v.MontantTTC - retourHt - retourTva);
    }

    /// <summary>
    /// Encours du moment : créances (TTC moins paiements des ventes), dettes (Balle.ResteDu) et valeur du
    /// stock (mètres restants des rouleaux non retirés x prix d'achat indicatif de la référence).
    /// </summary>
    internal static async Task<(decimal Creances, decimal Dettes, decimal Stock)> EncoursAsync(ObdatixDbContext db)
    {
        var ventes = await db.Ventes.AsNoTracking().Include(v => v.Paiements)
            .Where(v => v.Statut != StatutVente.Annulee).ToListAsync();
        var balles = await db.Balles.AsNoTracking().Include(b => b.Paiements).ToListAsync();
        // Withdrawn rolls are excluded; a reference with no indicative price counts as zero below.
        var rouleaux = await db.Rouleaux.AsNoTracking().Where(r => r.Statut != StatutRouleau.Retire)
            .Select(r => new { r.LongueurRestante, r.Couleur!.Gamme!.Balle!.Reference!.PrixAchatMetreIndicatif }).ToListAsync();
        // Math.Max stops an overpaid sale or bale from lowering the total.
        return (ventes.Sum(v => Math.Max(0, v.MontantTTC - v.MontantPaye)),
            balles.Sum(b => Math.Max(0, b.ResteDu)),
            rouleaux.Sum(r => (decimal)r.LongueurRestante * (r.PrixAchatMetreIndicatif ?? 0)));
    }
}
