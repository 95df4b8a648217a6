using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Obdatix.App.Data;
using Obdatix.App.Models;
using Obdatix.App.Resources;

namespace Obdatix.App.Services;

/// <summary>Ventes, retours : le stock passe par MouvementStock, l'argent par la caisse.</summary>
public class VenteService(IDbContextFactory<ObdatixDbContext> fabrique) : IVenteService
{
    private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");
    private readonly IDbContextFactory<ObdatixDbContext> _fabrique = fabrique;

    /// <summary>
    /// Everything runs in one transaction. An exception before the commit, such as insufficient
    /// stock, leaves nothing written.
    /// </summary>
    public async Task<Vente> EnregistrerVenteAsync(Vente vente, ModePaiementVente mode, decimal acompte)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        await using var tx = await db.Database.BeginTransactionAsync();

        // Numéro annuel : V2026-0001, V2026-0002…
        var prefixe = $"V{vente.Date.Year}-";
        var numeros = await db.Ventes.Where(v => v.Numero.StartsWith(prefixe)).Select(v => v.Numero).ToListAsync();
        // The next number is the highest existing suffix plus one. A non-numeric suffix counts as
        // 0, and an empty year starts at 0001, so V2026-0041 is followed by V2026-0042.
        var suivant = numeros.Select(n => int.TryParse(n[prefixe.Length..], out var i) ? i : 0).DefaultIfEmpty().Max() + 1;
        vente.Numero = $"{prefixe}{suivant:0000}";

        foreach (var l in vente.Lignes)
        {
            int? referenceId = l.ReferenceId;
            if (l.RouleauId is int rouleauId)
            {
                // FirstAsync throws when the roll id does not exist.
                var r = await db.Rouleaux.Include(x => x.Couleur!.Gamme!.Balle).FirstAsync(x => x.Id == rouleauId);
                if (l.QuantiteMetres > r.LongueurRestante)
                    throw new InvalidOperationException(string.Format(Lang.Get("Vente_StockInsuffisant"),
                        r.CodeRouleau, r.LongueurRestante.ToString("N2", Fr), Lang.Metre));
                // Rounding to three decimals stops double drift. A roll at zero or below is marked
                // exhausted.
                r.LongueurRestante = Math.Round(r.LongueurRestante - l.QuantiteMetres, 3);
                if (r.LongueurRestante <= 0) r.Statut = StatutRouleau.Epuise;
                // For a roll line, the reference always comes from the roll's bale, replacing any
                // ReferenceId set on the line.
                referenceId = r.Couleur!.Gamme!.Balle!.ReferenceId;
                db.MouvementsStock.Add(new MouvementStock
                {
                    RouleauId = r.Id, CouleurId = r.CouleurId, Type = TypeMouvement.Sortie,
                    QuantiteMetres = l.QuantiteMetres, Motif = string.Format(Lang.Get("Vente_Libelle"), vente.Numero)
                });
            }
            else if (l.CouleurId is int couleurId)
                referenceId = await db.Couleurs.Where(c => c.Id == couleurId).Select(c => c.Gamme!.Balle!.ReferenceId).FirstAsync();

            var reference = referenceId is int id ? await db.References.FindAsync(id) : null;
            // A line with no reference snapshots a purchase price of 0.
            l.PrixAchatIndicatifSnapshot = reference?.PrixAchatMetreIndicatif ?? 0;
            // Each line is rounded to cents, for example 2.5 m at 12.40 gives 31.00. The HT total
            // is the sum of these rounded amounts.
            l.MontantLigne = Math.Round((decimal)l.QuantiteMetres * l.PrixMetre, 2);
            l.Statut = StatutLigneVente.Active;
        }

        vente.MontantHT = vente.Lignes.Sum(l => l.MontantLigne);
        // VAT is a percentage of the total and is rounded once, so 100.00 at a rate of 19 gives
        // 19.00.
        vente.MontantTva = Math.Round(vente.MontantHT * vente.TauxTva / 100, 2);
        vente.MontantTTC = vente.MontantHT + vente.MontantTva;
        vente.Statut = StatutVente.Validee;

        var paye = vente.MontantTTC;
        // On credit only the deposit is cashed. A deposit of zero or less records no payment and
        // no cash entry.
        if (mode == ModePaiementVente.Credit)
        {
            if (vente.ClientId == null) throw new InvalidOperationException(Lang.Get("Vente_ClientRequis"));
            if (acompte > vente.MontantTTC) throw new InvalidOperationException(Lang.Get("Vente_AcompteTropEleve"));
            paye = acompte;
        }

        db.Ventes.Add(vente);
        // This first save assigns vente.Id, which the payment and cash movement need.
        await db.SaveChangesAsync();
        if (paye > 0)
        {
            db.PaiementsVente.Add(new PaiementVente { VenteId = vente.Id, Montant = paye, Date = vente.Date });
            db.MouvementsCaisse.Add(new MouvementCaisse
            {
                Date = vente.Date, Sens = SensCaisse.Entree, Montant = paye, Categorie = CategorieCaisse.EncaissementVente,
                VenteId = vente.Id, Libelle = string.Format(Lang.Get("Vente_Libelle"), vente.Numero)
            });
            await db.SaveChangesAsync();
        }
        await tx.CommitAsync();
        return vente;
    }

    public async Task<decimal?> GetDernierPrixAsync(int clientId, int couleurId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        // Returns the newest price for this client and colour, whether the line was sold by colour
        // or by roll. The highest Id breaks ties on the same date, and the result is null if the
        // colour was never sold to this client.
        return await db.LignesVente
            .Where(l => l.Vente!.ClientId == clientId && (l.CouleurId == couleurId || l.Rouleau!.CouleurId == couleurId))
            .OrderByDescending(l => l.Vente!.Date).ThenByDescending(l => l.Id)
            .Select(l => (decimal?)l.PrixMetre).FirstOrDefaultAsync();
    }

    public async Task<List<Vente>> GetVentesAsync(VenteFiltre filtre)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var q = db.Ventes.Include(v => v.Client).Include(v => v.Lignes).Include(v => v.Paiements).AsQueryable();
        if (filtre.ClientId is int clientId) q = q.Where(v => v.ClientId == clientId);
        if (filtre.ReferenceId is int refId)
            q = q.Where(v => v.Lignes.Any(l => l.ReferenceId == refId
                || (l.RouleauId != null && l.Rouleau!.Couleur!.Gamme!.Balle!.ReferenceId == refId)
                || (l.CouleurId != null && db.Couleurs.Any(c => c.Id == l.CouleurId && c.Gamme!.Balle!.ReferenceId == refId))));
        if (filtre.Du is DateTime du) q = q.Where(v => v.Date >= du.Date);
        if (filtre.Au is DateTime au)
        {
            // Au covers its whole day: the bound is the following midnight, exclusive.
            var fin = au.Date.AddDays(1);
            q = q.Where(v => v.Date < fin);
        }
        return await q.OrderByDescending(v => v.Date).ThenByDescending(v => v.Id).ToListAsync();
    }

    public async Task<Vente?> GetVenteAsync(int venteId)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        return await db.Ventes.Include(v => v.Client).Include(v => v.Lignes).Include(v => v.Paiements)
            .FirstOrDefaultAsync(v => v.Id == venteId);
    }

    public async Task RetournerLigneAsync(int ligneVenteId, double quantite, string? motif)
    {
        await using var db = await _fabrique.CreateDbContextAsync();
        var l = await db.LignesVente.Include(x => x.Vente!.Paiements).Include(x => x.Rouleau).FirstAsync(x => x.Id == ligneVenteId);
        // The quantity must be above zero and no more than what is still net on the line.
        if (quantite <= 0 || quantite > l.QuantiteNette)
            throw new InvalidOperationException(string.Format(Lang.Get("Retour_QuantiteInvalide"),
                l.QuantiteNette.ToString("N2", Fr), Lang.Metre));

        var vente = l.Vente!;
        var libelle = string.Format(Lang.Get("Retour_Libelle"), vente.Numero);
        db.Retours.Add(new Retour { LigneVenteId = l.Id, QuantiteMetres = quantite, Motif = motif });
        l.QuantiteRetournee = Math.Round(l.QuantiteRetournee + quantite, 3);
        if (l.QuantiteNette <= 0) l.Statut = StatutLigneVente.Retournee;
        // The sale is marked partially returned even when every line has been fully returned.
        vente.Statut = StatutVente.PartiellementRetournee;

        if (l.Rouleau is { } r)
        {
            r.LongueurRestante = Math.Round(r.LongueurRestante + quantite, 3);
            // Returned metres put an exhausted roll back in service.
            if (r.Statut == StatutRouleau.Epuise) r.Statut = StatutRouleau.Disponible;
            db.MouvementsStock.Add(new MouvementStock
            {
                RouleauId = r.Id, CouleurId = r.CouleurId, Type = TypeMouvement.Retour, QuantiteMetres = quantite, Motif = libelle
            });
        }

        var ht = (decimal)quantite * l.PrixMetre;
        // VAT is added to the unrounded HT and rounded once, so 1.5 m at 10.00 with 19 gives
        // 17.85.
        var valeur = Math.Round(ht + ht * vente.TauxTva / 100, 2);
        // Le retour réduit d'abord ce que la vente doit encore ; seul le surplus sort de la caisse.
        var deduit = Math.Min(valeur, Math.Max(0, vente.MontantTTC - vente.MontantPaye));
        if (deduit > 0) db.PaiementsVente.Add(new PaiementVente { VenteId = vente.Id, Montant = deduit, Note = libelle });
        // With TTC 100 and 30 already paid, a return worth 80 deducts 70 from what is owed and
        // takes 10 out of the till.
        if (valeur > deduit)
            db.MouvementsCaisse.Add(new MouvementCaisse
            {
                Sens = SensCaisse.Sortie, Montant = valeur - deduit,
                Categorie = CategorieCaisse.RemboursementRetour, VenteId = vente.Id, Libelle = libelle
            });
        await db.SaveChangesAsync();
    }
}
