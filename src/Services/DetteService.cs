/*
 * Tracks what remains owed to suppliers on each ball and records payments against it. The list
 * keeps balls with a positive remaining debt, attaches the earliest unpaid due date, and sorts by
 * that date. A payment is checked against the remaining debt, added to the ball, spread over
 * unpaid due dates from oldest to newest, and mirrored by an outgoing cash entry.
 */
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Dettes fournisseurs : ce qui reste à payer sur chaque balle, et ses paiements.</summary>
public class DetteService(IDbContextFactory<ObdatixDbContext> fabrique) : IDetteService
{
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    public async Task<List<DetteBalle>> GetDettesAsync()
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var balles = await db.Balles.Include(b => b.Fournisseur).Include(b => b.Paiements).Include(b => b.Echeances)
            .AsNoTracking().ToListAsync();
        // Balls are filtered in memory on their remaining debt, after their payments and due dates
        // have been loaded.
        return balles.Where(b => b.ResteDu > 0).Select(b =>
        {
            var prochaine = b.Echeances.Where(e => !e.EstPaye).OrderBy(e => e.DateEcheance).FirstOrDefault();
            return new DetteBalle
            {
                BalleId = b.Id, CodeBalle = b.CodeBalle, FournisseurId = b.FournisseurId, FournisseurNom = b.Fournisseur?.Nom ?? "",
                MontantTotal = b.MontantTotalAchat, MontantPaye = b.MontantPaye, Reste = b.ResteDu,
                ProchaineEcheance = prochaine?.DateEcheance, ProchaineEcheanceMontant = prochaine?.MontantPrevu - prochaine?.MontantPaye,
                EnRetard = prochaine?.DateEcheance.Date < DateTime.Today,
            };
        }).OrderBy(d => d.ProchaineEcheance ?? DateTime.MaxValue).ThenBy(d => d.CodeBalle).ToList();
    }

    public async Task EnregistrerPaiementAsync(int balleId, decimal montant, string note)
    {
        // The amount is validated before any context is opened.
        if (montant <= 0) throw new InvalidOperationException(Lang.Get("Finance_MontantInvalide"));
        await using var db = await _fabrique.CreateDbContextAsync();
        var balle = await db.Balles.Include(b => b.Paiements).Include(b => b.Echeances)
            .FirstOrDefaultAsync(b => b.Id == balleId) ?? throw new InvalidOperationException(Lang.Get("Finance_Introuvable"));
        if (montant > balle.ResteDu) throw new InvalidOperationException(Lang.Get("Dette_MontantTropEleve"));

        var maintenant = DateTime.Now;
        balle.Paiements.Add(new PaiementBalle { Montant = montant, Date = maintenant, Note = note });
        // Le versement solde les échéances de la plus ancienne à la plus récente.
        var reste = montant;
        foreach (var e in balle.Echeances.Where(e => !e.EstPaye).OrderBy(e => e.DateEcheance))
        {
            if (reste <= 0) break;
            // A payment of 500 against due date A (300 planned, 100 paid) and then B (400 planned)
            // puts 200 on A, which becomes paid, and 300 on B, which stays unpaid with 100 left.
            var part = Math.Min(reste, e.MontantPrevu - e.MontantPaye);
            e.MontantPaye += part;
            reste -= part;
            // A due date that is fully covered gets the same timestamp as the payment and the cash
            // entry.
            if (e.MontantPaye >= e.MontantPrevu) { e.EstPaye = true; e.DatePaiement = maintenant; }
        }
        db.MouvementsCaisse.Add(new MouvementCaisse
        {
            Date = maintenant, Sens = SensCaisse.Sortie, Montant = montant, Categorie = CategorieCaisse.PaiementFournisseur,
            BalleId = balleId, Libelle = $"{Lang.Get("Dette_LibelleCaisse")} {balle.CodeBalle}",
        });
        // The entities were loaded with tracking, so one save persists the payment, the due-date
        // changes and the cash entry together.
        await db.SaveChangesAsync();
    }
}
